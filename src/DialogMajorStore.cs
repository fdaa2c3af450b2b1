/*
 * Store dialog that lists the classes for sale as DialogMajorItem cards and registers itself as
 * their click handler. A click reads the class level and computes three costs; if any is zero the
 * class is unlocked at once. Otherwise a DialogSelect lets the player pick a currency, OnSelect
 * checks the balance and opens a DialogConfirm, and OnYes deducts the cost and records the
 * purchase. The callbacks share tempId, the three costs and selectedIndex, so they depend on
 * running in that order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogMajorStore : Dialog, DialogMajorItem.IDialogMajorItemClick,DialogSelect.IDialogSelectHandler,DialogConfirm.IDialogConfirmYesHandler
{
	public static DialogMajorStore main;
	public GameObject goContainer;
	public GameObject prefabMajor;

	public override void Start ()
	{
		base.Start ();
		main = this;
	}

	public override void Update ()
	{
		base.Update ();
		List<string> listMajours = GameHelper.GetMajorsInStore ();

		// Cards are recreated only when the count changes; the loop below rebinds ids by position
		// every frame, so cards follow the order of listMajours.
		if (goContainer.transform.childCount != listMajours.Count) {
			Util.ClearTransformChildren (goContainer);
			foreach (string id in listMajours) {
				DialogMajorItem dialogMajorItem = GameObject.Instantiate<GameObject> (prefabMajor,goContainer.transform).GetComponent<DialogMajorItem>();
				dialogMajorItem.majorId = id;
				dialogMajorItem.cb = this;

			}
		}
		for (int i = 0; i < goContainer.transform.childCount; i++) {
			DialogMajorItem dialogMajorItem = goContainer.transform.GetChild (i).GetComponent<DialogMajorItem> ();
			dialogMajorItem.majorId = listMajours[i];

		}

		// Starts a fresh layout coroutine on the container every frame.
		StartCoroutine (GameHelper.UpdateLayout (goContainer.GetComponent<RectTransform> ()));
	}


	void DialogMajorItem.IDialogMajorItemClick.OnClick (string id)
	{
		MajorHelper.MajorData majorData = MajorHelper.GetMajorData (id);
		int level = majorData.level;
		cost0 = GameHelper.GetMajorBoughtCost (level, 0);
		cost1 = GameHelper.GetMajorBoughtCost (level, 1);
		cost2 = GameHelper.GetMajorBoughtCost (level, 2);
		// A zero cost in any currency makes the unlock free, with nothing deducted.
		if (cost0 == 0 || cost1 == 0 || cost2 == 0) {
			DialogAlert.main.Show ("解锁成功");
			GameData.main.listMajorBought.Add (id);
			GameData.Save ();
			return;
		}
		// Kept for OnYes, which runs later from the confirm dialog.
		tempId = id;
		// The option order gives index 0 to gold and index 1 to coupons, matching the branches in
		// OnSelect; "unlock_major" is the id that routes the choice back.
		DialogSelect.main.Show (new List<string> () { "花费"+Util.FormatNumber(cost0)+"金币解锁 "+majorData.name, "花费"+Util.FormatNumber(cost1)+"黑市券解锁 " +majorData.name},"","unlock_major",this);
	}

	/// <summary>
	/// Stays -1 until an option is picked; OnYes uses it to decide which balance to charge.
	/// </summary>
	private int selectedIndex = -1;
	void DialogSelect.IDialogSelectHandler.OnSelect (int index, string id)
	{
		SoundHelper.PlayAudio ("shubiaodianji");
		this.selectedIndex = index;
		switch (id) {
		case "unlock_major":
			// 金币
			if (index == 0) {
				// The balance is checked here, before the confirm; OnYes deducts without checking
				// again.
				if (GameData.main.money < cost0) {
					DialogAlert.main.Show ("金币不够");
					return;
				}
				DialogConfirm.main.Show ("解锁将花费" + cost0 + "金币，确定么?", this, "unlock_major");
			}
			// 黑市券
			if (index == 1) {
				if (GameData.main.moneyAdv < cost1) {
					DialogAlert.main.Show ("黑市券不够");
					return;
				}
				DialogConfirm.main.Show ("解锁将花费" + cost1 + "黑市券,确定么?", this, "unlock_major");
			}
			// 证书
			if (index == 2) {
				if (!GameHelper.CanTakeRes ( new Dictionary<string,int>(){{"证书",cost2}})) {
					DialogAlert.main.Show ("证书不够");
					return;
				}
				DialogConfirm.main.Show ("解锁将花费" + cost2 + "证书，确定么?", this, "unlock_major");
			}
			break;
		}
	}

	void DialogConfirm.IDialogConfirmYesHandler.OnYes (string callId)
	{
		switch (callId) {
		case "unlock_major":
			// Only the balance matching the remembered choice is reduced, then the stored id is
			// marked bought and saved.
			if (selectedIndex == 0) {
				GameData.main.money -= cost0;
			}
			if (selectedIndex == 1) {
				GameData.main.moneyAdv -= cost1;
			}
			if (selectedIndex == 2) {

				GameHelper.TakeRes ("证书" , cost2);
			}
			GameData.main.listMajorBought.Add (tempId);
			GameData.Save ();
			break;
		}
	}

	/// <summary>
	/// Written in OnClick and read by OnSelect and OnYes.
	/// </summary>
	private string tempId;
	private int cost0;
	private int cost1;
	private int cost2;
}
