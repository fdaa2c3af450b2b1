/*
 * Turns a world object into a tappable building with a floating name label and a status icon on
 * the UI canvas. Update creates both UI objects on demand and pins them to the object's screen
 * position. It also turns a single-finger tap that starts and ends on this collider into
 * GameMain's building click, and picks the icon from GetState. The GetState overloads score work
 * lines and building data; the parameterless one combines scores per building id, with the highest
 * winning.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteClicker : MonoBehaviour {

	public string id;
	/// <summary>
	/// Set when a touch begins on this collider and cleared when any touch ends, so only a press
	/// and release on the same building count as a click.
	/// </summary>
	public bool pressme = false;

	public GameObject prefabText;
	public string buildingName = "建筑";
	GameObject goText;
	GameObject goFinish;

	// Use this for initialization
	void Start () {
		Update ();
	}
	
	// Update is called once per frame
	void Update () {

		if (goText == null) {
			goText = GameObject.Instantiate (prefabText, GameObject.Find ("Canvas").transform);
			goText.GetComponent<Text> ().text = buildingName;
		}
		// The label sits 0.4 world units below the object.
		goText.transform.position = Camera.main.WorldToScreenPoint (transform.position + new Vector3 (0, -0.4f, 0));

		if (goFinish == null) {
			GameObject go = new GameObject ();
			go.transform.SetParent (GameObject.Find ("Canvas").transform);
			go.AddComponent<Image> ();
			go.GetComponent<Image> ().color = new Color (1, 1, 1, 0.85f);
			go.GetComponent<Image> ().sprite = SpriteHelper.GetSprite ("quest");
			// The icon ignores raycasts, so it never blocks input. Its size follows the canvas
			// scale, giving 80 units at scale 1.
			go.GetComponent<Image> ().raycastTarget = false;
			go.SetActive (false);
			float s = GameObject.Find ("Canvas").transform.localScale.x;
			go.GetComponent<RectTransform> ().sizeDelta = new Vector2 (80 * s, 80 * s);
			goFinish = go;
		}
		goFinish.transform.position = Camera.main.WorldToScreenPoint (transform.position);


		// Only single touches are handled, and only while no dialog is shown. A Began ray that
		// hits nothing leaves pressme unchanged.
		if ((Input.touchCount == 1) && (Input.touches[0].phase == TouchPhase.Began) && Dialog.IsAllHide()) {
			RaycastHit hit;
			if (Physics.Raycast (Camera.main.ScreenPointToRay ((Vector3)Input.GetTouch (0).position), out hit)) {
				if (hit.collider.gameObject == this.gameObject) {
					pressme = true;
				} else {
					pressme = false;
				}
			}
		} else if ((Input.touchCount == 1) && (Input.touches[0].phase == TouchPhase.Ended) && Dialog.IsAllHide ()) {
			RaycastHit hit;
			if (Physics.Raycast (Camera.main.ScreenPointToRay ((Vector3)Input.GetTouch (0).position), out hit)) {
				if (hit.collider.gameObject == this.gameObject && pressme) {
					if (GameHelper.IsBuildingEnable (id)) {
						GameMain.main.ClickBuilding (id);
					}
				}
			}
			pressme = false;
		}



		goFinish.SetActive (false);
		int state = GetState ();
		if(state > 0){
			goFinish.SetActive (true);
		}
		// State 4 and state 3 show the two quest icons, 1 a timer and 2 an upgrade arrow; 0 keeps
		// the icon hidden.
		switch (state) {
		case 4:
			goFinish.GetComponent<Image> ().sprite = SpriteHelper.GetSprite ("quest1");
			break;
		case 3:
			goFinish.GetComponent<Image> ().sprite = SpriteHelper.GetSprite ("quest");
			break;
		case 1:
			goFinish.GetComponent<Image> ().sprite = SpriteHelper.GetSprite ("time");
			break;
		case 2:
			goFinish.GetComponent<Image> ().sprite = SpriteHelper.GetSprite ("arrowup1");
			break;
		}
		goText.SetActive (GameHelper.IsBuildingEnable (id));
	}

	/// <summary>
	/// Returns 3 if any started line has run past its time, else 1 if any is still running, else 0.
	/// A finished line outranks a running one anywhere in the list. A line with GetLeftTime exactly
	/// 0 counts as neither.
	/// </summary>
	int GetState(List<WorkLine> list){
		foreach(WorkLine wl in list){
			if(wl.startTime > 0 && wl.GetLeftTime() < 0){
				return 3;
			}
		}
		foreach(WorkLine wl in list){
			if(wl.startTime > 0 && wl.GetLeftTime() > 0){
				return 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// Scores a finished upgrade as 3, an available upgrade as 2 and a running upgrade as 1, else
	/// 0. An upgrade is available only below max level, with startUpgradeTime negative, the
	/// required stage reached and enough money.
	/// </summary>
	int GetState(BuildingData bd){
		if (bd.startUpgradeTime > 0 && bd.GetLeftTime() < 0) {
			return 3;
		}
		bool canUpgrade = true;
		if (bd.level >= GameHelper.GetBuildingMaxLevel (bd.id)) {
			canUpgrade = false;
		}
		if (bd.startUpgradeTime >= 0) {
			canUpgrade = false;
		}
		if (GameData.main.stageDone < GameHelper.GetBuildingUpgradeNeedStage (bd.id, bd.level)) {
			canUpgrade = false;
		}
		if (GameHelper.GetBuildingUpgradeCost (bd.id, bd.level) > GameData.main.money) {
			canUpgrade = false;
		}
		if (canUpgrade) {
			return 2;
		}
		// A left time of exactly 0 counts as still running here, unlike the finished check above.
		if(bd.startUpgradeTime > 0 && bd.GetLeftTime() >= 0){
			return 1;
		}
		return 0;
	}

	int GetState(){
		if (!GameHelper.IsBuildingEnable (id)) {
			return 0;
		}
		switch (id) {
		case "juyuan":
			return GetState (GameData.GetBuildingData (id));
		case "lvdian":
			return GetState (GameData.GetBuildingData (id));
		case "weapon":
			// Taking the max shows the higher score. For example, an upgradeable building (2) with
			// a finished production line (3) shows 3.
			return Mathf.Max (GetState (GameData.GetBuildingData (id)), GetState (GameData.main.listProduceLinesWeapon));
		case "armor":
			return Mathf.Max (GetState (GameData.GetBuildingData (id)), GetState (GameData.main.listProduceLinesArmor));
		case "jewelry":
			return Mathf.Max (GetState (GameData.GetBuildingData (id)), GetState (GameData.main.listProduceLinesJewelry));
		case "grocery":
			return Mathf.Max (GetState (GameData.GetBuildingData (id)), GetState (GameData.main.listProduceLinesGrocery));
		case "workshop":
			return Mathf.Max (GetState (GameData.GetBuildingData (id)), GetState (GameData.main.listInventLines));
		case "mine":
			// One icon covers six resource buildings; the leading 0 keeps the result at least 0.
			return Mathf.Max (0,
				GetState (GameData.GetBuildingData ("mine")),
				GetState (GameData.GetBuildingData ("wood")),
				GetState (GameData.GetBuildingData ("cloth")),
				GetState (GameData.GetBuildingData ("leather")),
				GetState (GameData.GetBuildingData ("herb")),
				GetState (GameData.GetBuildingData ("food"))
			);
		case "zhiye":
			if (GameHelper.GetMajorsInStore ().Count > 0) {
				return 4;
			}
			break;
		case "store":
			// State 4 shows while fewer items are on sale than the shop level's rack count;
			// otherwise the shop building's own state is used.
			if (GameData.main.listShopSell.Count < GameHelper.GetShopSellRackNum (GameData.GetBuildingData ("shop").level)) {
				return 4;
			}
			return GetState (GameData.GetBuildingData ("shop"));
		}
		return 0;
	}
}
