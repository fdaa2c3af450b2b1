/*
 * Base class for modal dialogs. Each instance adds itself to a static list in Start and starts
 * hidden. Show activates the dialog, takes an input block from ControlManager, puts a dimming mask
 * behind it and refreshes its layout. Hide and SilentHide release the block, deactivate the dialog
 * and destroy the mask. Update keeps the dialog centred and, for a fly-in, grows its scale. The
 * static helpers query or hide every registered dialog.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 提供了一个对话框的基类
/// </summary>
public class Dialog : MonoBehaviour {
    #region 变量
    #region 类变量

    GameObject mask;
    /// <summary>
    /// Shared by all subclasses. Entries are added only in Start, and only Init removes them, by
    /// clearing the whole list.
    /// </summary>
    protected static List<Dialog> listDialogs = new List<Dialog>();
    /// <summary>
    /// 表示这个窗口是否被显示出来了
    /// </summary>
    public bool isShow;
    bool fly = false; // 是否是飞出来的
    #endregion 类变量
    #endregion 变量

    #region 控制函数

    public static void Init() {
        listDialogs.Clear();
    }

    /// <summary>
    /// 设置UI
    /// </summary>
    public virtual void SetUI() {
        if (gameObject.activeSelf == true) {
            StartCoroutine(GameHelper.UpdateLayout(gameObject.GetComponent<RectTransform>()));
        }

        // 设置各个ScrollRect
        for (int i = 0; i < transform.childCount; ++i) {
            ScrollRect sr = transform.GetChild(i).GetComponent<ScrollRect>();

            if (sr != null) // 限制在子一级的内容下
                sr.verticalNormalizedPosition = 1;
        }

    }

    /// <summary>
    /// 是否全部都是隐藏的
    /// </summary>
    /// <returns></returns>
    public static bool IsAllHide() {
        foreach (Dialog d in listDialogs) {
            if (d.isShow == true)
                return false;
        }

        return true;
    }

    /// <summary>
    /// 隐藏所有对话框
    /// </summary>
    public static void HideAllDialogs() {
        // Calls the virtual Hide, so subclass overrides run for each dialog; dialogs that are
        // already hidden return early.
        foreach (Dialog d in listDialogs) {
            d.Hide();
        }
    }

    // Use this for initialization
    public virtual void Start() {
        // Unity runs Start only on active objects, so a dialog registers only if it is active when
        // the scene starts; it then hides itself at once.
        gameObject.SetActive(false);
        listDialogs.Add(this);
    }

    // Update is called once per frame
    public virtual void Update() {
        if (fly) {
            GetComponent<RectTransform>().position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);

            float s = GetComponent<RectTransform>().localScale.x;
            // Scale grows by 5 per second, so a fly-in starting at 0.5 reaches full size in 0.1 s
            // and then stays at 1.
            s = Mathf.Min(1, s + Time.deltaTime / 0.2f);

            GetComponent<RectTransform>().localScale = new Vector3(s, s, 1);
        } else {
            GetComponent<RectTransform>().position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }


    }

    /// <summary>
    /// 显示这个对话框
    /// </summary>
    /// <param name="fly"></param>
    /// <returns></returns>
    public virtual bool Show(bool fly = true) {
        // Returning false here keeps a second Show from taking a second input block; callers such
        // as DialogAlert check this result.
        if (isShow) // 已经处于显示状态，不应该在显示
        {
            return false;
        }

        this.fly = fly;
        isShow = true;

        // Balanced by exactly one Release in Hide or SilentHide, both of which return early unless
        // the dialog is shown.
        ControlManager.Apply();

        gameObject.SetActive(true);
        ShowMask();
        SetUI();

        if (fly) {
            // The fly-in starting scale is set after SetUI, and Update then grows it back to 1.
            GetComponent<RectTransform>().localScale = new Vector3(0.5f, 0.5f, 1);
        }

        SoundHelper.PlayAudio("shubiaodianji");

        return true;
    }

    /// <summary>
    /// 隐藏这个对话框
    /// </summary>
    public virtual void Hide() {
        if (!isShow) return;
        isShow = false;

        ControlManager.Release();

        HideMask();

        SoundHelper.PlayAudio("shubiaodianji");
    }

    /// <summary>
    /// 隐藏这个对话框
    /// </summary>
    public virtual void SilentHide() {
        if (!isShow) return;
        isShow = false;

        ControlManager.Release();

        HideMask();
    }

    /// <summary>
    /// Creates a fresh mask on each Show, a half-transparent black image that catches raycasts and
    /// so blocks clicks beneath. Its size is the screen size divided by the scale of the object
    /// named "Canvas", which must exist, with 200 units less height in MainScene. Moving the mask
    /// and then the dialog to the last sibling places the dialog above the mask.
    /// </summary>
    void ShowMask() {
        mask = new GameObject();
        var image = mask.AddComponent<Image>();
        image.raycastTarget = true;
        image.color = new Color(0, 0, 0, 0.5f);
        mask.transform.SetParent(transform.parent);
        mask.transform.localScale = Vector3.one;
        float scale = GameObject.Find("Canvas").transform.localScale.x;
        if (SceneManager.GetActiveScene().name == "MainScene") {
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width / scale * 1, Screen.height / scale * 1 - 200);
        }
        else {
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width / scale * 1, Screen.height / scale * 1);
        }
        
        mask.GetComponent<RectTransform>().position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        mask.transform.SetAsLastSibling();
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// Deactivates the dialog and destroys the mask that Show created.
    /// </summary>
    void HideMask() {
        if (gameObject != null) {
            gameObject.SetActive(false);
        }
        Destroy(mask);
    }


    /// <summary>
    /// Does the same as HideMask, but only after waiting one frame.
    /// </summary>
    IEnumerator HideMaskC() {
        // 在下一帧隐藏窗口和遮罩
        yield return null;

        if (gameObject != null) {
            gameObject.SetActive(false);
        }
        Destroy(mask);
    }
    #endregion 控制函数
}
