/*
 * Fills a skill detail panel from the data for skillId, polling skillId every frame and redrawing
 * only when it changes. Empty or unknown ids leave the panel as it was.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillCtrl : MonoBehaviour {

	public string skillId;
	public GameObject goImage;
	public GameObject goTextName;
	public GameObject goTextTarget;
	public GameObject goTextCooldown;
	public GameObject goTextCastTimes;
	public GameObject goTextCostMp;
	public GameObject goTextDesc;

	// Use this for initialization
	void Start () {
		Refresh ();
	}

	string preSkillId = "";
	// Update is called once per frame
	void Update () {
		// preSkillId starts empty, so an empty skillId never triggers a redraw here; Start covers
		// the first draw.
		if(skillId != preSkillId){
			Refresh ();
		}
		preSkillId = skillId;
	}

	void Refresh(){
		SkillHelper.SkillData sd = SkillHelper.GetSkillData (skillId);
		if (string.IsNullOrEmpty (skillId) || sd == null) {
			return;
		}
		goImage.GetComponent<Image> ().sprite = SpriteHelper.GetSprite (sd.spriteId);
		goTextName.GetComponent<Text> ().text = sd.name;
		goTextTarget.GetComponent<Text> ().text = SkillHelper.GetSkillTargetName (sd.skillTarget);
		// Zero or negative cooldown and cast counts show as blank, so a -1 cast count shows
		// nothing, while the mp cost always shows.
		goTextCooldown.GetComponent<Text> ().text = sd.coolDown <= 0 ? "" : "冷却" + sd.coolDown;
		goTextCastTimes.GetComponent<Text> ().text = sd.castTimes <= 0 ? "" : "" + sd.castTimes + "次";
		goTextCostMp.GetComponent<Text> ().text = sd.costMp + "mp";
		goTextDesc.GetComponent<Text> ().text = sd.desc;
	}
}
