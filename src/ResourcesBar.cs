/*
 * Refreshes the bar every frame with formatted counts of money, moneyAdv and six resource types,
 * and colors each resource count with colorFull once it reaches its maximum. Start calls Update,
 * so the values show before the first frame. Nothing is written while GameData.main is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourcesBar : MonoBehaviour {
    public GameObject goMoney, goJinshu, goMucai, goBuliao, goPige, goYaocai, goShiwu, goMoneyAdv;
    public Color colorDefault, colorFull;
	// Use this for initialization
	void Start () {
        Update();
	}
	
	// Update is called once per frame
	void Update () {
        if (GameData.main != null)
        {
            goMoney.GetComponent<Text>().text = Util.FormatNumber(GameData.main.money);
            goMoneyAdv.GetComponent<Text>().text = Util.FormatNumber(GameData.main.moneyAdv);
            goJinshu.GetComponent<Text>().text = Util.FormatNumber(GameHelper.GetResNum("金属"));
            goMucai.GetComponent<Text>().text = Util.FormatNumber(GameHelper.GetResNum("木材"));
            goBuliao.GetComponent<Text>().text = Util.FormatNumber(GameHelper.GetResNum("布料"));
            goPige.GetComponent<Text>().text = Util.FormatNumber(GameHelper.GetResNum("皮革"));
            goYaocai.GetComponent<Text>().text = Util.FormatNumber(GameHelper.GetResNum("药材"));
            goShiwu.GetComponent<Text>().text = Util.FormatNumber(GameHelper.GetResNum("食物"));

            // A count at or above GameHelper.GetResMax switches to colorFull, so 500 of a maximum
            // of 500 shows as full and 499 does not; the two money fields keep their color.
            goJinshu.GetComponent<Text>().color = GameHelper.GetResNum("金属") >= GameHelper.GetResMax("金属") ? colorFull : colorDefault;
            goMucai.GetComponent<Text>().color = GameHelper.GetResNum("木材") >= GameHelper.GetResMax("木材") ? colorFull : colorDefault;
            goBuliao.GetComponent<Text>().color = GameHelper.GetResNum("布料") >= GameHelper.GetResMax("布料") ? colorFull : colorDefault;
            goPige.GetComponent<Text>().color = GameHelper.GetResNum("皮革") >= GameHelper.GetResMax("皮革") ? colorFull : colorDefault;
            goYaocai.GetComponent<Text>().color = GameHelper.GetResNum("药材") >= GameHelper.GetResMax("药材") ? colorFull : colorDefault;
            goShiwu.GetComponent<Text>().color = GameHelper.GetResNum("食物") >= GameHelper.GetResMax("食物") ? colorFull : colorDefault;
        }
    }
}
