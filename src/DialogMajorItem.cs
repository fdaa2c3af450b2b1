/*
 * A clickable card that shows one character class. Every frame it looks up the data for majorId
 * and writes the level background, portrait, name, stats, description and equipment slots into its
 * UI. It also rebuilds or rebinds its skill and word icons. Start runs the same refresh so the
 * card is filled at once. A click passes the bound id to the callback that the owner assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DialogMajorItem : MonoBehaviour,IPointerClickHandler {
	/// <summary>
	/// Set by the owner after instantiating the card and may be changed later; Update reads it
	/// again each frame, so changing it re-targets the card.
	/// </summary>
	public string majorId;
	/// <summary>
	/// Left null, clicks are ignored.
	/// </summary>
	public IDialogMajorItemClick cb;

	public GameObject goImageBg;
	public GameObject goImageMajor;
	public GameObject goTextName;
	public GameObject goTextAtkp;
	public GameObject goTextAtkm;
	public GameObject goTextDefp;
	public GameObject goTextDefm;
	public GameObject goTextHp;
	public GameObject goTextMp;
	public GameObject goTextDesc;
	public GameObject goSkillContainer;
	public GameObject goWordContainer;
	public GameObject prefabSkill;
	public GameObject prefabWord;

	void Update()
	{
		MajorHelper.MajorData majorData= MajorHelper.GetMajorData (majorId);
		goImageBg.GetComponent<Image> ().sprite = HeroBg.main.GetHeroBgByLevel (majorData.level);
		goImageMajor.GetComponent<Image> ().sprite = SpriteHelper.GetSprite (majorData.spriteId);
		goTextName.GetComponent<Text> ().text = majorData.name;
		goTextAtkp.GetComponent<Text> ().text = majorData.strAtkp;
		goTextAtkm.GetComponent<Text> ().text = majorData.strAtkm;
		goTextDefp.GetComponent<Text> ().text = majorData.strDefp;
		goTextDefm.GetComponent<Text> ().text = majorData.strDefm;
		goTextHp.GetComponent<Text> ().text = majorData.strHp;
		goTextMp.GetComponent<Text> ().text = majorData.strMp;

		string desc = majorData.desc;
		// The equip label is appended directly after the description, then each slot with a
		// leading space, e.g. slots ["a","b"] give desc + label + " a b".
		desc += "可以装备:";
		foreach (string slot in majorData.listEquipmentSlots) {
			desc += (" " + slot);
		}
		goTextDesc.GetComponent<Text> ().text = desc;

		// Skill icons are rebuilt only when the count differs; skill ids are reassigned every frame,
		// so a card bound to another class shows its skills.
		if (majorData.listSkills.Count != goSkillContainer.transform.childCount) {
			Util.ClearTransformChildren (goSkillContainer.transform);
			foreach (string skillId in majorData.listSkills) {
				GameObject go = GameObject.Instantiate<GameObject> (prefabSkill, goSkillContainer.transform);
				go.GetComponent<SkillCtrl> ().skillId = skillId;
			}
		}
		// After the rebuild above, child count equals list count, so GetChild(i) is in range for
		// every i here.
		for (int i = 0; i < majorData.listSkills.Count; i++) {
			goSkillContainer.transform.GetChild (i).GetComponent<SkillCtrl> ().skillId = majorData.listSkills [i];
		}
		// Same for the words.
		if (majorData.listWords.Count != goWordContainer.transform.childCount) {
			Util.ClearTransformChildren (goWordContainer.transform);
			foreach (string word in majorData.listWords) {
				GameObject go = GameObject.Instantiate<GameObject> (prefabWord, goWordContainer.transform);
				go.GetComponent<WordCtrl> ().word = word;
			}
		}
		for (int i = 0; i < majorData.listWords.Count; i++) {
			goWordContainer.transform.GetChild (i).GetComponent<WordCtrl> ().word = majorData.listWords [i];
		}
	}
	void Start ()
	{
		// Fills the card before its first frame instead of waiting for the first Update.
		Update ();
	}
	#region pointer handler

	void IPointerClickHandler.OnPointerClick (PointerEventData eventData)
	{
		if (cb != null) {
			cb.OnClick (majorId);
		}
	}
	#endregion

	/// <summary>
	/// Implemented by the dialog that owns the cards; it receives the clicked card's majorId.
	/// </summary>
	public interface IDialogMajorItemClick
	{
		void OnClick(string id);
	}
}
