/*
 * Shows one skill as a battle button. Each frame, Update redraws the icon, rarity frame, selection
 * pulse, block overlay, and the cooldown and charge labels from the bound skill. A click hands the
 * skill to cb only when the owner can pay and act. With no skill bound, the button destroys its
 * own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkillButton : MonoBehaviour, IPointerClickHandler {

	public interface ISkillButtonHandler{
		void OnClick(Skill skill);
	}
	public Skill skill;
	public ISkillButtonHandler cb;

	public GameObject goTextCd;
	public GameObject goTextTimes;
	public GameObject goBlock;
	public GameObject goSelected;
	public GameObject goImage;

	public Sprite[] spriteRares;

	// Use this for initialization
	void Start () {
		Update ();
	}
	float hlScale = 1;
	int hlDir = 1;
	// Update is called once per frame
	void Update () {
		if (skill == null) {
			GameObject.Destroy (this.gameObject);
			return;
		}
		GetComponent<Image> ().sprite = SpriteHelper.GetSprite (skill.GetSkillData ().spriteId);
		goImage.GetComponent<Image> ().sprite = SpriteHelper.GetSprite (skill.GetSkillData ().spriteId);

		// With equipment data, the background becomes the rarity frame (rare 1 picks
		// spriteRares[0]) and goImage shows the skill icon on top; without it, goImage is fully
		// transparent.
		EquipmentHelper.EquipmentData ed = EquipmentHelper.GetEquipmentData (skill.equipId);
		if (ed != null) {
			goImage.GetComponent<Image> ().color = new Color (1, 1, 1, 1);
			GetComponent<Image> ().sprite = spriteRares [(ed.rare - 1)];
		} else {
			goImage.GetComponent<Image> ().color = new Color (1, 1, 1, 0);
		}
		goSelected.SetActive (BattleMain.main.skillHolding == skill);
		goBlock.SetActive (false);
		if (!skill.CanCast ()) {
			goBlock.SetActive (true);
		}

		// The scale applied here is last frame's value. It then moves 1.0 per second between 0.8
		// and 1.2: for example, 1.19 plus 0.02 gives 1.21, which clamps to 1.2 and reverses
		// direction.
		goSelected.transform.localScale = new Vector3 (hlScale, hlScale, 1); 
		hlScale += hlDir * 1.0f * Time.deltaTime;
		if (hlScale > 1.2f) {
			hlScale = 1.2f;
			hlDir = -1;
		} else if (hlScale < 0.8f) {
			hlScale = 0.8f;
			hlDir = 1;
		}
		goTextCd.SetActive (false);
		if (skill.leftCoolDown > 0) {
			goTextCd.SetActive (true);
			goTextCd.GetComponent<Text> ().text = "" + skill.leftCoolDown;
		}
		goTextTimes.SetActive (true);
		if (skill.GetSkillData ().castTimes == -1) {
			goTextTimes.SetActive (false);
		}
		goTextTimes.GetComponent<Text> ().text = "" + skill.leftCastTimes;
	}

	#region IPointerClickHandler implementation
	public void OnPointerClick (PointerEventData eventData)
	{
		// bPressing is cleared on every click, whether or not the cast goes through.
		BattleMain.main.bPressing = false;
		if (skill.leftCastTimes != 0 
			&& skill.leftCoolDown <= 0 
			&& skill.GetOwner ().mp >= skill.GetSkillData ().costMp 
			&& skill.GetOwner ().IsControlable () 
			&& cb != null) {
			cb.OnClick (skill);
		}
	}
	#endregion
}
