/*
 * Shows an icon, rarity background and count for an id, looked up first as equipment and then as a
 * resource, redrawn every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemCtrl : MonoBehaviour {
	public Sprite[] spriteBgs;
	public GameObject goImageRare;
	public GameObject goImageItem;
	public GameObject goSpliter;
	public GameObject goTextNum;

	public string id;
	public int num;
	void Start () {
		Update ();
	}
	
	void Update () {
		goSpliter.SetActive (true);
		goTextNum.SetActive (true);
		// A negative num hides the count and its separator; otherwise the count is formatted.
		if (this.num < 0) {
			goSpliter.SetActive (false);
			goTextNum.SetActive (false);
		} else {
			goTextNum.GetComponent<Text> ().text = Util.FormatNumber (this.num);
		}

		EquipmentHelper.EquipmentData ed = EquipmentHelper.GetEquipmentData (id);
		if (ed != null) {
			// rare is 1-based, so rare 1 uses spriteBgs[0].
			goImageRare.GetComponent<Image> ().sprite = spriteBgs [ed.rare - 1];
			goImageItem.GetComponent<Image> ().sprite = SpriteHelper.GetSprite (ed.spriteId);
			return;
		}
		ResHelper.ResData rd = ResHelper.GetResData (id);
		if (rd == null) {
			Debug.LogError ("cannot find res or equipment:" + id);
			return;
		}
		goImageRare.GetComponent<Image> ().sprite = spriteBgs [rd.rare - 1];
		goImageItem.GetComponent<Image> ().sprite = SpriteHelper.GetSprite (rd.spriteId);
	}
}
