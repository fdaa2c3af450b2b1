/*
 * Compact battle view of a hero. Update redraws its portrait, attack values, current mp, mp slider
 * and skill buttons every frame, and passes the hero to the buff container. Pressing a skill
 * button starts a cast for this hero through BattleMain.main.BeginCastSkill. A click on the panel
 * itself goes to cb.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HeroSpanCtrl : MonoBehaviour, SkillButton.ISkillButtonHandler, IPointerClickHandler {
	public Hero hero;
	public IHeroSpanHandler cb;
	public GameObject goSkillContainer;
	public GameObject prefabSkillButton;
	public GameObject goImageHeroBg;
	public GameObject goImageHero;
	public GameObject goTextAtkp;
	public GameObject goTextAtkm;
	public GameObject goMpSlider;
	public GameObject goBuffContainer;
	public GameObject goTextMp;

	void Start() {
		Update ();
	}

	void Update() {
		// Without a hero or major, portrait, mp text and slider are hidden and attacks show 0.
		if (this.hero == null || this.hero.majorId == ""){
			this.goImageHeroBg.SetActive (false);
			this.goImageHero.SetActive (false);
			this.goTextAtkp.GetComponent<Text> ().text = "0";
			this.goTextAtkm.GetComponent<Text> ().text = "0";
			this.goMpSlider.SetActive (false);
			this.goTextMp.SetActive (false);
			return;
		}
		this.goImageHero.SetActive (true
		);
		this.goImageHeroBg.SetActive (true);
		this.goTextMp.SetActive (true);
		this.goTextMp.GetComponent<Text> ().text = this.hero.mp.ToString ();
		this.goTextAtkp.GetComponent<Text> ().text = this.hero.GetAtkp ().ToString ();
		this.goTextAtkm.GetComponent<Text> ().text = this.hero.GetAtkm ().ToString ();
		this.goImageHero.GetComponent<Image>().sprite = SpriteHelper.GetSprite( this.hero.GetMajorData().spriteId);
		this.goImageHeroBg.GetComponent<Image>().sprite = HeroBg.main.GetHeroBgByLevel(this.hero.GetMajorData().level);
		goBuffContainer.GetComponent<BuffContainer> ().bo = hero;
		// The slider is shown and filled from 0 to max mp only when the hero has a positive mp
		// maximum.
		if (this.hero.GetMpMax () > 0) {
			this.goMpSlider.SetActive (true);
			ActiveSliderControler slider = this.goMpSlider.GetComponent<ActiveSliderControler>();
			slider.max = this.hero.GetMpMax ();
			slider.min = 0;
			slider.value = this.hero.mp;
		}

		// Buttons are recreated only when the skill count changes, but each button's skill and
		// callback are reassigned every frame.
		if (this.goSkillContainer.transform.childCount != this.hero.listSkills.Count) {
			Util.ClearTransformChildren (this.goSkillContainer);
			while (this.goSkillContainer.transform.childCount != this.hero.listSkills.Count) {
				Instantiate (this.prefabSkillButton, this.goSkillContainer.transform);
			}
		}
		for (int i = 0; i < this.hero.listSkills.Count; i++) {
			this.goSkillContainer.transform.GetChild (i).GetComponent<SkillButton> ().skill = this.hero.listSkills [i];
			this.goSkillContainer.transform.GetChild (i).GetComponent<SkillButton> ().cb = this;
		}
	}

	void SkillButton.ISkillButtonHandler.OnClick(Skill skill)
	{
		BattleMain.main.BeginCastSkill (this.hero, skill);
	}
	public interface IHeroSpanHandler
	{
		void OnClick(Hero hero);
	}
	void IPointerClickHandler.OnPointerClick (PointerEventData eventData)
	{
		if (this.cb != null) {
			this.cb.OnClick (hero);
		}
	}
}
