/*
 * An item icon with a rarity frame, count and selection mark, all redrawn from public fields every
 * frame. Clicks are passed to cb with the item id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ItemIconNumCtrl : MonoBehaviour, IPointerClickHandler {
	public IItemIconNumCtrlHandler cb;
	public Sprite[] spriteRares;
	public GameObject goImageSelected;
	public GameObject goImageRare;
	public GameObject goImageItem;
	public GameObject goTextNum;

	public string id;
	public int rare;
	public Sprite sprite;
	public bool bSelected;
	public int num;

	void Start() {
		Update ();
	}

	void Update() {
		this.goImageSelected.SetActive (bSelected);
		// rare is 1-based and must lie within spriteRares.
		this.goImageRare.GetComponent<Image>().sprite = this.spriteRares[this.rare-1];
		this.goImageItem.GetComponent<Image> ().sprite = this.sprite;
		this.goTextNum.GetComponent<Text> ().text = Util.FormatNumber(this.num);
	}

	public void Click()
	{
		if (cb != null) {
			cb.OnClick (this.id);
		}
	}

	void IPointerClickHandler.OnPointerClick (PointerEventData eventData)
	{
		this.Click ();
	}

	public interface IItemIconNumCtrlHandler
	{
		void OnClick (string id);
	}
}
