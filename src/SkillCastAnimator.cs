/*
 * Plays a one-shot cast banner. ShowAnimator sets the skill's sprite and places the image 400
 * units below its rest position. Update then raises it while it fades in and grows, and afterwards
 * fades it out while it keeps growing. The single instance is reached through main, which Start
 * sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillCastAnimator : MonoBehaviour {

	void Start () {
		main = this;
		this.gameObject.SetActive(false);
		oPos = transform.position;
	}
	public static SkillCastAnimator main;

	int phase = 0;
	public Vector3 oPos;

	float alpha = 0;
	float scale = 0.5f;
	void Update () {
		GetComponent<Image>().color = new Color(1f, 1f, 1f, alpha);
		transform.localScale = new Vector3(scale, scale, 1f);
		if(phase == 0){
			// Rising at 800 per second covers the 400 units in about half a second; alpha is full
			// after about a third of a second.
			if(transform.position.y < oPos.y){
				transform.position += new Vector3(0, 800 * Time.deltaTime, 0);
				alpha += 3 * Time.deltaTime;
				alpha = Mathf.Min(1, alpha);
				scale += 1.5f * Time.deltaTime;
				scale = Mathf.Min(1, scale);
			}else{
				phase = 1;
				return;
			}
		}
		// Alpha falls at 2 per second, so the fade takes half a second while scale keeps growing
		// unclamped. In phase 2 nothing changes, and the object stays active but invisible.
		if(phase == 1){
			alpha -= 2 * Time.deltaTime;
			alpha = Mathf.Max(0, alpha);
			scale += 2 * Time.deltaTime;
			if(alpha <= 0){
				phase = 2;
			}
			return;
		}
	}

	public void ShowAnimator(string skillId){
		GetComponent<Image>().sprite = SpriteHelper.GetSprite(SkillHelper.GetSkillData(skillId).spriteId);
		this.gameObject.SetActive(true);
		this.phase = 0;
		this.alpha = 0;
		this.scale = 0.5f;
		transform.position = oPos - new Vector3(0,400,0);
		GetComponent<Image>().color = new Color(1f, 1f, 1f, alpha);
		transform.localScale = new Vector3(scale, scale, 1f);
	}
}
