/*
 * Resource-building dialog that refreshes every frame. It binds six building bars to the data for
 * the keys mine, wood, cloth, leather, herb and food. It then fills six two-row forms, one per
 * building. Each form shows the production rate computed from the building level and the current
 * stock against a level-based maximum. Start calls Update so the forms are filled right away.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogMine : Dialog
{
	public GameObject goBuildingBaseBarMine;
	public GameObject goBuildingBaseBarWood;
	public GameObject goBuildingBaseBarCloth;
	public GameObject goBuildingBaseBarLeather;
	public GameObject goBuildingBaseBarHerb;
	public GameObject goBuildingBaseBarFood;
	public GameObject goFormMine;
	public GameObject goFormWood;
	public GameObject goFormCloth;
	public GameObject goFormLeather;
	public GameObject goFormHerb;
	public GameObject goFormFood;
	/// <summary>
	/// Assigned in Start, so it is null until this dialog has started.
	/// </summary>
	public static DialogMine main;

	public override void Start ()
	{
		base.Start ();
		main = this;
		Update ();
	}

	public override void Update ()
	{
		base.Update ();
		// Each bar gets its data object looked up again by key on every frame.
		goBuildingBaseBarMine.GetComponent<BuildingBaseBar> ().data = GameData.GetBuildingData ("mine");
		goBuildingBaseBarWood.GetComponent<BuildingBaseBar> ().data = GameData.GetBuildingData ("wood");
		goBuildingBaseBarCloth.GetComponent<BuildingBaseBar> ().data = GameData.GetBuildingData ("cloth");
		goBuildingBaseBarLeather.GetComponent<BuildingBaseBar> ().data = GameData.GetBuildingData ("leather");
		goBuildingBaseBarHerb.GetComponent<BuildingBaseBar> ().data = GameData.GetBuildingData ("herb");
		goBuildingBaseBarFood.GetComponent<BuildingBaseBar> ().data = GameData.GetBuildingData ("food");

		// Every form is built from two lists filled in the same order: the rate label with its
		// rate, and the stock label with its stock.
		FormContent mineForm = goFormMine.GetComponent<FormContent> ();
		List<string> listDescs0 = new List<string> ();
		listDescs0.Add ("金属产量");
		listDescs0.Add ("库存");
		List<string> listValues0 = new List<string> ();
		// The rate is a double printed with its default ToString plus "/s", e.g. 2.5 becomes
		// "2.5/s".
		double prodRate = GameHelper.GetMineEarnPerSecond (GameData.GetBuildingData ("mine").level);
		listValues0.Add (prodRate.ToString()+"/s");
		// Stock is the current resource count shown over the cap for this building level, e.g. 120
		// of 500 reads "120/500".
		int store=GameHelper.GetResNum("金属");
		listValues0.Add (store.ToString()+"/"+GameHelper.GetMineMax(GameData.GetBuildingData ("mine").level));
		mineForm.SetData (listDescs0, listValues0);

		FormContent woodForm = goFormWood.GetComponent<FormContent> ();
		List<string> listDescs1 = new List<string> ();
		listDescs1.Add ("木材产量");
		listDescs1.Add ("库存");
		List<string> listValues1 = new List<string> ();
		// prodRate and store are reused from the mine block; each block overwrites them before
		// use.
		prodRate = GameHelper.GetWoodEarnPerSecond (GameData.GetBuildingData ("wood").level);
		listValues1.Add (prodRate.ToString()+"/s");
		store=GameHelper.GetResNum("木材");
		listValues1.Add (store.ToString()+"/"+GameHelper.GetWoodMax(GameData.GetBuildingData ("wood").level));
		woodForm.SetData (listDescs1, listValues1);

		FormContent clothForm = goFormCloth.GetComponent<FormContent> ();
		List<string> listDescs2 = new List<string> ();
		listDescs2.Add ("布料产量");
		listDescs2.Add ("库存");
		List<string> listValues2 = new List<string> ();
		// Cloth follows the same pattern, with its own building key for level and its own resource
		// name for stock.
		prodRate = GameHelper.GetClothEarnPerSecond (GameData.GetBuildingData ("cloth").level);
		listValues2.Add (prodRate.ToString()+"/s");
		store=GameHelper.GetResNum("布料");
		listValues2.Add (store.ToString()+"/"+GameHelper.GetClothMax(GameData.GetBuildingData ("cloth").level));
		clothForm.SetData (listDescs2, listValues2);

		FormContent leatherForm = goFormLeather.GetComponent<FormContent> ();
		List<string> listDescs3 = new List<string> ();
		listDescs3.Add ("皮革产量");
		listDescs3.Add ("库存");
		List<string> listValues3 = new List<string> ();
		// Leather rate and cap also come from the building level, and the stock from the resource
		// count.
		prodRate = GameHelper.GetLeatherEarnPerSecond (GameData.GetBuildingData ("leather").level);
		listValues3.Add (prodRate.ToString()+"/s");
		store=GameHelper.GetResNum("皮革");
		listValues3.Add (store.ToString()+"/"+GameHelper.GetLeatherMax(GameData.GetBuildingData ("leather").level));
		leatherForm.SetData (listDescs3, listValues3);

		FormContent herbForm = goFormHerb.GetComponent<FormContent> ();
		List<string> listDescs4 = new List<string> ();
		listDescs4.Add ("药材产量");
		listDescs4.Add ("库存");
		List<string> listValues4 = new List<string> ();
		// Herb building level drives both the rate and the cap.
		prodRate = GameHelper.GetHerbEarnPerSecond (GameData.GetBuildingData ("herb").level);
		listValues4.Add (prodRate.ToString()+"/s");
		store=GameHelper.GetResNum("药材");
		listValues4.Add (store.ToString()+"/"+GameHelper.GetHerbMax(GameData.GetBuildingData ("herb").level));
		herbForm.SetData (listDescs4, listValues4);

		FormContent foodForm = goFormFood.GetComponent<FormContent> ();
		List<string> listDescs5 = new List<string> ();
		listDescs5.Add ("食物产量");
		listDescs5.Add ("库存");
		List<string> listValues5 = new List<string> ();
		// The food block is the last one; the same level lookup is repeated for the rate and for
		// the cap.
		prodRate = GameHelper.GetFoodEarnPerSecond (GameData.GetBuildingData ("food").level);
		listValues5.Add (prodRate.ToString()+"/s");
		store=GameHelper.GetResNum("食物");
		listValues5.Add (store.ToString()+"/"+GameHelper.GetFoodMax(GameData.GetBuildingData ("food").level));
		foodForm.SetData (listDescs5, listValues5);
	}

}
