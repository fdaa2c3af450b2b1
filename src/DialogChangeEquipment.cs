/*
 * The equipment-swap dialog. Show stores the handler, fills the origin slot with the current
 * equipment, hides DialogFormTeam, opens without the fly-in and spawns candidate rows in a
 * coroutine. Picking a row or unequipping notifies the handler before Hide1 closes the dialog.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class DialogChangeEquipment : Dialog, DialogSelectEquipmentDetailItem.IDialogSelectEquipmentDetailItemHandler {

    #region 接口

    public interface IDialogChangeEquipmentHandler {
        /// <summary>
        /// 选择了某个装备
        /// </summary>
        /// <param name="eid"></param>
        void Select(string eid);

        /// <summary>
        /// 卸下了装备
        /// </summary>
        void UnEquip();
    }

    #endregion 接口

    #region 变量

    #region 静态变量
    public static DialogChangeEquipment main;
    #endregion 静态变量

    #region 配置变量
    public GameObject prefabEquipmentDetailItem;

    public GameObject goContainer;

    public GameObject goEquipOrigin;
    public Color colorOrigin;
    #endregion 配置变量

    #region 类变量

    IDialogChangeEquipmentHandler cb;
    #endregion 类变量
    #endregion 变量

    #region 正常
    public override void Start() {
        main = this;
        base.Start();
        Update();
    }

    /// <summary>
    /// Spawns one row per frame and lifts the frame-rate cap (-1 means the platform default) while
    /// spawning, then sets it to 30. Only the first three rows show details: count 0, 1 and 2 are
    /// detailed, later rows are compact.
    /// </summary>
    IEnumerator ShowItems(List<string> listEquips) {
        Application.targetFrameRate = -1;
        int count = 0;

        Util.ClearTransformChildren(goContainer);

        foreach (string aEid in listEquips) {
            var target = GameObject.Instantiate(prefabEquipmentDetailItem, goContainer.transform).GetComponent<DialogSelectEquipmentDetailItem>();

            //显示信息
            target.eid = aEid;

            target.showInventInfo = target.showProduceInfo = false;
            target.cb = this;
            target.showLeft = true;

            if (count < 3) {
                target.bShowDetail = true;
            }
            else {
                target.bShowDetail = false;
            }
            ++count;

            // The container layout is refreshed after each row so it grows as rows arrive.
            StartCoroutine(GameHelper.UpdateLayout(goContainer.GetComponent<RectTransform>()));

            yield return null;
        }

        StartCoroutine(GameHelper.UpdateLayout(goContainer.GetComponent<RectTransform>()));

        Application.targetFrameRate = 30;
    }

    /// <summary>
    /// 显示支持的装备
    /// </summary>
    /// <param name="listEquips"></param>
    /// <param name="eidOrigin"></param>
    /// <param name="cb"></param>
    public void Show(List<string> listEquips, string eidOrigin = "", IDialogChangeEquipmentHandler cb = null) {
        // The handler may be null; selecting or unequipping then just closes the dialog.
        this.cb = cb;

        var detail = goEquipOrigin.GetComponent<DialogSelectEquipmentDetailItem>();
        detail.eid = eidOrigin;
        detail.showInventInfo = detail.showProduceInfo = false;

        goEquipOrigin.GetComponent<Image>().color = colorOrigin;

        // Goes through the override below, which hides DialogFormTeam before the base Show;
        // passing false skips the fly-in.
        Show(false);

        StartCoroutine(ShowItems(listEquips));
    }

    /// <summary>
    /// The handler is notified before Hide1 closes the dialog.
    /// </summary>
    void DialogSelectEquipmentDetailItem.IDialogSelectEquipmentDetailItemHandler.OnSelect(string equipmentId) {
        if (cb != null) {
            cb.Select(equipmentId);
        }

        Hide1();
    }

    public void UnEquip() {
        if (cb != null) {
            cb.UnEquip();
        }

        Hide1();
    }

    /// <summary>
    /// Stops pending spawning, restores the frame rate and DialogFormTeam. Plain Hide, as called by HideAllDialogs,
    /// does neither.
    /// </summary>
    public void Hide1() {
        base.Hide();
        StopAllCoroutines();
        Application.targetFrameRate = 30;
        DialogFormTeam.main.gameObject.SetActive(true);
    }

    /// <summary>
    /// DialogFormTeam is hidden before the base Show runs; Hide1 is what makes it active again.
    /// </summary>
    public override bool Show(bool fly = true) {
        DialogFormTeam.main.gameObject.SetActive(false);
        return base.Show(fly);
    }
    #endregion 正常
}
