/*
 * A hint panel for a skill being cast. Show fills the prompt, an optional icon, the description
 * and the mp cost. Close hides the panel and clears BattleMain's target-selection state. Start
 * sets main and hides the panel, so main is null until the object has started.
 */
using UnityEngine;
using UnityEngine.UI;

public class CastSkillHint : MonoBehaviour {
    public static CastSkillHint main;

    public GameObject goText, goImage, goTextDesc, goCostMp;
    #region 正常
    void Start() {
        main = this;

        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update() {

    }




    public void Show(bool hasTarget, string spriteId, string desc, int costMp) {
        gameObject.SetActive(true);

        goText.GetComponent<Text>().text = hasTarget ? "请选择目标" : "再次点击释放";

        // The icon stays hidden unless a sprite id is given.
        goImage.SetActive(false);
        if (spriteId != null) {
            goImage.SetActive(true);
            goImage.GetComponent<Image>().sprite = SpriteHelper.GetSprite(spriteId);
        }

        goTextDesc.GetComponent<Text>().text = desc;
        goCostMp.GetComponent<Text>().text = costMp.ToString() + " mp";
    }

    public void Close() {
        BattleMain.main.bSelectingTarget = false;
        BattleMain.main.skillHolding = null;

        gameObject.SetActive(false);

    }

    #endregion 正常

}
