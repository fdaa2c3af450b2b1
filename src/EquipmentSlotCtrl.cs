/*
 * Draws one equipment slot from equipType and equipId on every frame and reports clicks to a
 * handler. Update sets the label to the slot type and picks a placeholder sprite for known types.
 * When an id is set, it swaps in the item's rarity frame, icon and name from
 * EquipmentHelper.GetEquipmentData. Start runs the same refresh once.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentSlotCtrl : MonoBehaviour
{
	public GameObject goTextEquipType;
	public GameObject goImageRare;
	public GameObject goImageEquip;
	public Sprite[] spriteRares;
	public string equipType;
	public string equipId;
	public Sprite spriteDefault;
	public EquipmentSlotCtrl.IEquipmentSlotCtrlHandler cb;

	/// <summary>
	/// Passes this slot's position among its siblings, so the handler tells slots apart by
	/// hierarchy order.
	/// </summary>
	public void Click()
	{
		if (this.cb != null)
		{
			this.cb.OnClick(base.transform.GetSiblingIndex());
		}
	}

	private void Start()
	{
		this.Update();
	}

	private void Update()
	{
		this.goTextEquipType.GetComponent<Text>().text = this.equipType;
		string str = "";
		// Types missing from this switch leave spriteDefault as it was, either the serialized
		// value or the last mapped sprite.
		switch (this.equipType)
		{
		case "单手剑":
			str = "equip/slot/slot_danshoujian";
			break;
		case "双手剑":
			str = "equip/slot/slot_shuangshoujian";
			break;
		case "魔杖":
			str = "equip/slot/slot_mozhang";
			break;
		case "匕首":
			str = "equip/slot/slot_bishou";
			break;
		case "轻型弓":
			str = "equip/slot/slot_qingxinggong";
			break;
		case "盾牌":
			str = "equip/slot/slot_dunpai";
			break;
		case "布衣":
			str = "equip/slot/slot_buyi";
			break;
		case "皮衣":
			str = "equip/slot/slot_piyi";
			break;
		case "板甲":
			str = "equip/slot/slot_banjia";
			break;
		case "布帽":
			str = "equip/slot/slot_bumao";
			break;
		case "皮帽":
			str = "equip/slot/slot_pimao";
			break;
		case "头盔":
			str = "equip/slot/slot_toukui";
			break;
		case "消耗品":
			str = "equip/slot/slot_xiaohaopin";
			break;
		case "法杖":
			str = "equip/slot/slot_shuangshoufazhang";
			break;
		case "竖琴":
			str = "equip/slot/slot_shuqin";
			break;
		case "重型弓":
			str = "equip/slot/slot_zhongxinggong";
			break;
		case "治疗首饰":
			str = "equip/slot/slot_zhiliaoshoushi";
			break;
		case "防御首饰":
			str = "equip/slot/slot_fangyushoushi";
			break;
		case "物理首饰":
			str = "equip/slot/slot_wulishoushi";
			break;
		case "魔法首饰":
			str = "equip/slot/slot_mofashoushi";
			break;
		}
		if (str != "")
		{
			this.spriteDefault = SpriteHelper.GetSprite(str);
		}
		this.goImageRare.GetComponent<Image>().sprite = this.spriteDefault;
		bool active = false;
		if (!string.IsNullOrEmpty(this.equipId))
		{
			EquipmentHelper.EquipmentData equipmentData = EquipmentHelper.GetEquipmentData(this.equipId);
			// spriteRares is indexed by rare - 1, so rare 1 uses the first sprite and the array
			// needs an entry for every rarity in use.
			this.goImageRare.GetComponent<Image>().sprite = this.spriteRares[equipmentData.rare - 1];
			active = true;
			this.goImageEquip.GetComponent<Image>().sprite = SpriteHelper.GetSprite(equipmentData.spriteId);
			this.goTextEquipType.GetComponent<Text>().text = equipmentData.name;
		}
		this.goImageEquip.SetActive(active);
	}

	public interface IEquipmentSlotCtrlHandler
	{
		void OnClick(int index);
	}
}
