/*
 * Panel for the lvdian building: every frame it feeds the building data into the base bar and
 * fills a two-row form with the income per second and the hero level cap, both derived from the
 * building level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogLvdian : Dialog
{
    public static DialogLvdian main;
    public GameObject svContent;
    public GameObject goBuildingBaseBar;

    public GameObject goForm;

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
        goBuildingBaseBar.GetComponent<BuildingBaseBar>().data = GameData.GetBuildingData("lvdian");

        // The labels and values are paired by position, so both lists must keep the same order.
        goForm.GetComponent<FormContent>().SetData(
            new List<string>() {
                "收入",
                "冒险者等级"
            },
            new List<string>() {
                GameHelper.GetLvdianEarnPerSecond(GameData.GetBuildingData("lvdian").level)+"/s",
                GameHelper.GetHeroLevelMax(GameData.GetBuildingData("lvdian").level)+""
            }
        );
    }

}
