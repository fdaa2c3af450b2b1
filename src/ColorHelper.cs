/*
 * Maps four effect-kind strings to colours that are set on the component, and exposes them through
 * a static instance assigned in Awake, so main is only usable after this object has awakened.
 */
using UnityEngine;


/// <summary>
/// 颜色辅助类，用于描述游戏里的一些颜色汇总
/// </summary>
public class ColorHelper : MonoBehaviour {
    #region 变量
    #region 配置变量
    //buff的颜色
    public Color colorBuff;
    //debuff的颜色
    public Color colorDebuff;
    //Hot的颜色
    public Color colorHot;
    //Dot的颜色
    public Color colorDot;
    #endregion 配置变量

    #region 类变量

    public static ColorHelper main;
    #endregion 类变量

    #endregion 变量

    #region 控制函数
    void Awake() {
        main = this;
    }

    /// <summary>
    /// Matching is exact and case-sensitive: "buff" returns colorBuff, while "Buff", an unknown
    /// string or null falls to the default case, logs an error and returns black.
    /// </summary>
    public Color GetColorByString(string strColor) {
        Color targetColor = Color.black;

        switch (strColor) {
            case "buff":
                targetColor = colorBuff;
                break;
            case "debuff":
                targetColor = colorDebuff;
                break;
            case "hot":
                targetColor = colorHot;
                break;
            case "dot":
                targetColor = colorDot;
                break;
            default:
                Debug.LogError("unknown color string:" + strColor);
                break;
        }

        return targetColor;
    }
    #endregion 控制函数

    #region 正常
    // Update is called once per frame
    void Update() {

    }







    #endregion 正常
}
