/*
 * Panel for the juyuan building: every frame it feeds the building data into the base bar and
 * fills a one-row form with the ad speed-up time derived from the building level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogJuyuan : Dialog
{
    public static DialogJuyuan main;
    public GameObject svContent;//聚愿的右侧文本容器
    public GameObject goBuildingBaseBar;//聚愿的基本信息条

    public GameObject goForm;//聚愿具体设定

    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
        main = this;
        // Called once here so the panel is filled before its first regular frame.
        Update();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
        goBuildingBaseBar.GetComponent<BuildingBaseBar>().data = GameData.GetBuildingData("juyuan");

        // Each frame rebuilds the row with the speed-up time formatted by Util.Time2String.
        goForm.GetComponent<FormContent>().SetData(
            new List<string>() {
                "广告加速"
            },
            new List<string>() {
                Util.Time2String(GameHelper.GetAdvertisementSpeedUpTime(GameData.GetBuildingData("juyuan").level))
            }
        );
    }

}
