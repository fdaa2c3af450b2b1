/*
 * The factory dialog for one EquipmentHelper.StoreType. Show records the type and opens the
 * dialog. Every frame, Update reads that type's building data, number of production lines and
 * production rate at the building's current level, and feeds them to the building bar, the form
 * and the work-line group.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


/**
工厂的对话框
**/
public class DialogFactory : Dialog {

    #region 变量

    #region 控制变量


    #endregion 控制变量

    #region 类变量
    /// <summary>
    /// Holds the enum's default value until Show sets it, so the Update call in Start uses that
    /// default.
    /// </summary>
    EquipmentHelper.StoreType storeType;
    #endregion 类变量

    #region 配置变量

    /// <summary>
    /// 单例模式
    /// </summary>
    public static DialogFactory main;

    public GameObject goBuildingBaseBar;

    public GameObject goForm;

    public GameObject goProduceLines;
    #endregion 配置变量

    #region 静态变量


    #endregion 静态变量
    #endregion 变量

    #region 接口实现

    #endregion 接口实现

    #region 接口

    #endregion 接口

    #region 控制函数
    public override void Start() {
        base.Start();
        main = this;
        Update();
    }


    /// <summary>
    /// 每帧更新函数，用于设置显示内容上
    /// </summary>
    public override void Update() {
        base.Update();

        goBuildingBaseBar.GetComponent<BuildingBaseBar>().data = GameHelper.GetBuildingDataByStoreType(storeType);

        // Labels and values pair up by index, giving the line count first and then the rate per
        // second with a "/s" suffix.
        goForm.GetComponent<FormContent>().SetData(new List<string> {
            "生产线",
            "生产效率"
        }, new List<string> {
            GameHelper.GetProduceLineNum(storeType, GameHelper.GetBuildingDataByStoreType(storeType).level).ToString(),
            GameHelper.GetProducePointPerSecond(storeType, GameHelper.GetBuildingDataByStoreType(storeType).level).ToString()+"/s"
        });

        goProduceLines.GetComponent<WorkLineGroup>().listWorkLines = GameHelper.GetListWorkLinesByStoreType(storeType);
    }


    #endregion 控制函数

    #region 公开方法
    /// <summary>
    /// 显示对话框
    /// </summary>
    public void Show(EquipmentHelper.StoreType st) {
        storeType = st;
        // Calls the base Show with its default fly-in.
        base.Show();
    }
    #endregion 公开方法
}
