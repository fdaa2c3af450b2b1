/*
 * One row of the black-market list. The owning dialog sets its ids, cost amount, handler and
 * selection every frame. Update draws the received item and the cost resource with their rarity
 * frames, and colours the cost by whether the player can afford it; a click forwards the row's id
 * to the handler.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DialogBlackMarketItem : MonoBehaviour, IPointerClickHandler {

    public interface IDialogBlackMarketItemHandler {
        void OnClick(string id);
    }

    #region 属性

    #region 控制变量

    public string id;

    public string itemId;
    public string exchangeId;

    public int num;

    public IDialogBlackMarketItemHandler cb;
    #endregion 控制变量

    #region 控制变量


    #endregion 控制变量

    #region 配置变量
    public Sprite[] spriteRares;

    public GameObject goRare;
    public GameObject goImage;
    public GameObject goText;

    public GameObject goResRare;
    public GameObject goResImage;
    public GameObject goTextNum;

    public GameObject goSelected;
    #endregion 配置变量

    #region 类变量
    public bool selected;
    #endregion 类变量

    #endregion 属性

    #region 正常
    void Start() {
        Update();
    }

    void Update() {
        // Draws nothing until both ids are set, so a freshly created row stays blank until its
        // owner fills it.
        if (string.IsNullOrEmpty(itemId)) {
            return;
        }

        if (string.IsNullOrEmpty(exchangeId)) {
            return;
        }

        var data = ResHelper.GetResData(itemId);
        var exchangeData = ResHelper.GetResData(exchangeId);

        // Rarity is 1-based: rare 1 uses spriteRares[0], so the array needs one sprite per rarity
        // level.
        goRare.GetComponent<Image>().sprite = spriteRares[data.rare - 1];
        goImage.GetComponent<Image>().sprite = SpriteHelper.GetSprite(data.spriteId);
        goText.GetComponent<Text>().text = data.name;

        goResRare.GetComponent<Image>().sprite = spriteRares[exchangeData.rare - 1];
        goResImage.GetComponent<Image>().sprite = SpriteHelper.GetSprite(exchangeData.spriteId);
        goTextNum.GetComponent<Text>().text = Util.FormatNumber(num);

        // The cost shows light blue when affordable and red otherwise; the outline colour is the
        // same in both cases.
        if (GameHelper.CanTakeRes(new Dictionary<string, int> {
            {exchangeId, num }
         }) == true) {
            goTextNum.GetComponent<Text>().color = new Color(0.47f, 0.56f, 1f);
            goTextNum.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 0.5f);
        }
        else {
            goTextNum.GetComponent<Text>().color = Color.red;
            goTextNum.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 0.5f);
        }

        goSelected.SetActive(selected);
    }

    /// <summary>
    /// Reports the row's entry id rather than its item id, and does nothing when no handler is set.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData) {
        if (cb != null) {
            cb.OnClick(id);
        }
    }
    #endregion 正常
}
