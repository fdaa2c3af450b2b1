using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Shows a hero's portrait and level background, or a black empty slot when no hero or major is
/// set, and reports clicks to cb with the control's sibling index. Update refreshes every frame,
/// and Start calls it once so the first frame is already correct.
/// </summary>
public class HeroImageCtrl : MonoBehaviour, IPointerClickHandler {
	public GameObject goImageBg;
	public GameObject goImageHighlight;
	public GameObject goImage;
	public IHeroImageCtrlHandler cb;
	public bool bHighlight;
	public Hero hero;

	public interface IHeroImageCtrlHandler {
		void OnClick(int index);
    }

	void IPointerClickHandler.OnPointerClick(PointerEventData eventData) {
		if (cb != null) {
			// The sibling index identifies which slot in the parent was clicked, and the sound
			// plays only when a handler is set.
			cb.OnClick(transform.GetSiblingIndex());
			SoundHelper.PlayAudio("shubiaodianji1");
        }
    }
	void Start() {
		Update();
	}
	void Update() {
		goImageHighlight.SetActive(bHighlight);
		if (hero != null && hero.majorId != "") {
			goImage.GetComponent<Image>().sprite = SpriteHelper.GetSprite(hero.GetMajorData().spriteId);
			goImage.GetComponent<Image>().color = Color.white;
			goImageBg.SetActive(true);
			goImageBg.GetComponent<Image>().sprite = HeroBg.main.GetHeroBgByLevel(hero.GetMajorData().level);
		} else {
			goImage.GetComponent<Image>().sprite = null;
			goImage.GetComponent<Image>().color = Color.black;
			goImageBg.SetActive(false);
		}
	}
}
