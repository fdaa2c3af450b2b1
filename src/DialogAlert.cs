using UnityEngine;
using UnityEngine.UI;
/**
简短对话框，显示了一些简短的文字，类似于alert
**/
public class DialogAlert : Dialog {

    #region 变量

    #region 控制变量

    public static DialogAlert main;

    public GameObject goText;
    IDialogAlertOK cb; // 点确认时的回掉
    string id="";
    #endregion 控制变量

    #endregion 变量

    #region 接口

    public interface IDialogAlertOK {
        void OnOK(string id);
    }

    #endregion 接口

    #region 正常
    public override void Start() {
        base.Start();
        main = this;
    }

    public void Show(string text, IDialogAlertOK cb = null,string id = "") {
        goText.GetComponent<Text>().text = text;
        // The text is replaced even when already shown, but then the earlier cb and id are kept.
        if (!Show()) {
            return;
        }

        this.cb = cb;
        this.id = id;
    }

    public override void Hide() {
        // OnOK fires on any hide, including HideAllDialogs. It is cleared and the alert hidden
        // before it fires, so it fires once and may show a follow-up alert.
        IDialogAlertOK ok = cb;
        string okId = id;
        cb = null;
        id = "";
        base.Hide();
        if (ok != null)
            ok.OnOK(okId);
    }

    #endregion 正常
}
