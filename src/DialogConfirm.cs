/*
 * A yes/no confirmation that supports two callback styles: interface handlers that receive a call
 * id, or plain actions. Each Show clears both styles first, so only the latest caller's callbacks
 * are set.
 */
using UnityEngine;
using UnityEngine.UI;

/**
询问确定与否的对话框
**/

public class DialogConfirm : Dialog {
    #region 成员变量

    #region 控制变量

    #endregion 控制变量

    #region 配置变量
    public GameObject goText;
    #endregion 配置变量

    #region 逻辑变量

    IDialogConfirmYesHandler cby;
    IDialogConfirmNoHandler cbn;

    /// <summary>
    /// Set only by the interface overload and passed back to OnYes or OnNo.
    /// </summary>
    string cid = ""; // 标志一个回掉

    public interface IDialogConfirmYesHandler {
        void OnYes(string callId);
    }

    public interface IDialogConfirmNoHandler {
        void OnNo(string callId);
    }

    System.Action acby;
    System.Action acbn;
    #endregion 逻辑变量

    #region 静态变量

    public static DialogConfirm main;
    #endregion 静态变量

    #endregion 成员变量

    //=========================游戏事件的处理===============================================
    #region 游戏事件的处理

    public override void Start() {
        base.Start();
        main = this;
    }

    public void Show(string text, IDialogConfirmYesHandler cby = null, string callId = "", IDialogConfirmNoHandler cbn = null) {
        this.cby = null;
        this.cbn = null;
        this.acby = this.acbn = null;

        goText.GetComponent<Text>().text = text;

        this.cby = cby;
        this.cbn = cbn;
        this.cid = callId;
        Show();
    }

    public void Show(string text, System.Action acby = null, System.Action acbn = null) {
        this.cby = null;
        this.cbn = null;
        this.acby = this.acbn = null;

        goText.GetComponent<Text>().text = text;

        this.acby = acby;
        this.acbn = acbn;
        Show();
    }

    /// <summary>
    /// Hides first, so the dialog already counts as hidden when the callback runs; this lets the
    /// callback open another dialog, which Show would refuse while this one is still shown.
    /// </summary>
    public void ClickYes() {
        Hide();
        if (cby != null)
            cby.OnYes(cid);

        acby?.Invoke();
    }

    /// <summary>
    /// Same order as ClickYes: hide first, then the no handler with the call id, then the no
    /// action.
    /// </summary>
    public void ClickNo() {
        Hide();
        if (cbn != null)
            cbn.OnNo(cid);

        acbn?.Invoke();
    }
    #endregion 游戏事件的处理

}
