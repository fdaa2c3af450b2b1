/*
 * The black-market exchange dialog. Every frame it refreshes the currency counts, rebuilds the
 * item rows to match BlackMarketHelper.listData, and pushes each entry's data and the current
 * selection into its row. Rows report clicks through OnClick, which sets selectedId. Buy checks
 * that the player can afford the cost and asks DialogConfirm with this dialog as the yes handler;
 * OnYes pays the cost, stores the item, shows the gain and saves.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 黑市对话框
/// </summary>
public class DialogBlackMarket : Dialog, DialogBlackMarketItem.IDialogBlackMarketItemHandler,DialogConfirm.IDialogConfirmYesHandler {
    #region 属性

    #region 控制变量
    public static DialogBlackMarket main;
    #endregion 控制变量

    #region 静态变量

    #endregion 静态变量

    #region 配置变量
    public GameObject prefabItem;

    public GameObject goContent;

    public GameObject goSuipianNum;
    public GameObject goGoldNum;
    public GameObject goDianquanNum;

    public GameObject goButtonBuy;

    public GameObject goTextDesc;
    #endregion 配置变量

    #region 类变量
    /// <summary>
    /// An empty value means nothing is selected: the buy button is hidden and the generic
    /// description is shown.
    /// </summary>
    string selectedId = "";
    #endregion 类变量

    #endregion 属性

    #region 接口实现

    #endregion 接口实现

    #region 事件

    #endregion 事件

    #region 公共方法

    #endregion 公共方法

    #region 正常

    public override void Start() {
        base.Start();
        main = this;
        // Fills the display once at start, before the first regular Update.
        Update();
    }

    public override void Update() {
        base.Update();
        goSuipianNum.GetComponent<Text>().text = Util.FormatNumber(GameHelper.GetResNum("图纸碎片"));
        goGoldNum.GetComponent<Text>().text = Util.FormatNumber(GameData.main.money);
        goDianquanNum.GetComponent<Text>().text = Util.FormatNumber(GameData.main.moneyAdv);

        // Rows are rebuilt only when their count differs from the data: all children are cleared,
        // then prefabs are added until the counts match.
        if (goContent.transform.childCount != BlackMarketHelper.listData.Count) {
            Util.ClearTransformChildren(goContent);
            while (goContent.transform.childCount != BlackMarketHelper.listData.Count) {
                GameObject.Instantiate(prefabItem, goContent.transform);
            }
        }

        var listData = BlackMarketHelper.listData;
        for (int i = 0; i < listData.Count; ++i) {
            // Row i always mirrors listData[i]; the selection is matched by the entry id, not by
            // position.
            var target = goContent.transform.GetChild(i).GetComponent<DialogBlackMarketItem>();
            target.id = listData[i].id;
            target.itemId = listData[i].itemId;
            target.exchangeId = listData[i].itemExId;
            target.num = listData[i].itemExNum;
            target.cb = this;
            target.selected = false;
            if (!string.IsNullOrEmpty(selectedId))
                target.selected = target.id == selectedId;
        }

        goButtonBuy.SetActive(!string.IsNullOrEmpty(selectedId));

        goTextDesc.GetComponent<Text>().text = "购买的道具可以在仓库材料中使用";
        if (!string.IsNullOrEmpty(selectedId)) {
            // While an item is selected, the description shows that item's resource name and
            // description.
            var r = ResHelper.GetResData(BlackMarketHelper.GetBlackMarketDataById(selectedId).itemId);
            goTextDesc.GetComponent<Text>().text = r.name + " " + r.desc;
        }
    }

    void DialogBlackMarketItem.IDialogBlackMarketItemHandler.OnClick(string id) {
        selectedId = id;
    }

    /// <summary>
    /// Does nothing without a selection. Affordability is checked as a one-entry resource
    /// dictionary of the exchange resource and its amount; the confirmation text shows both the
    /// cost and what is received.
    /// </summary>
    public void Buy() {
        if (string.IsNullOrEmpty(selectedId)) {
            return;
        }

        BlackMarketHelper.BlackMarketData bd = BlackMarketHelper.GetBlackMarketDataById(selectedId);
        string resId = bd.itemExId;
        int resNum = bd.itemExNum;


        if (GameHelper.CanTakeRes(new Dictionary<string, int> {
            {resId, resNum }
         }) == true) {

            // 提示购买确认
            DialogConfirm.main.Show("确定要花费"+Util.FormatNumber(resNum) +"个"+ResHelper.GetResData(resId).name+ "交换"+bd.itemNum+"个"+ ResHelper.GetResData(bd.itemId).name + "么?", this);
        }
        else {
            // 提示材料不足
            DialogAlert.main.Show("您的材料不够换这个东西");
        }
    }
    /// <summary>
    /// Uses selectedId as it stands at confirmation and relies on the affordability check made in
    /// Buy; the call id is ignored. The cost is taken before the item is stored, and the game is
    /// saved last.
    /// </summary>
    void DialogConfirm.IDialogConfirmYesHandler.OnYes(string callId) {
        BlackMarketHelper.BlackMarketData bd = BlackMarketHelper.GetBlackMarketDataById(selectedId);

        string resId = bd.itemExId;
        int resNum = bd.itemExNum;
        GameHelper.TakeRes(new Dictionary<string, int> {{ resId, resNum }});

        string itemId = bd.itemId;
        int itemNum = bd.itemNum;
        GameHelper.StoreRes(itemId, itemNum);

        DialogGain.main.Show("购买", new Dictionary<string, int> {{ itemId, itemNum }});


        GameData.Save();
    }
    #endregion 事件

    #region 私有方法

    #endregion 私有方法
}
