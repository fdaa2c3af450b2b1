/*
 * Shows the workshop's building bar and four research values derived from its level, and hands the
 * invent-line list to a WorkLineGroup; Update repeats all of this every frame from GameData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogWorkshop : Dialog
{
    public static DialogWorkshop main = null;
    public GameObject goBuildingBaseBar;
    public GameObject goForm;
    public GameObject goInventLines;

    public override void Start()
    {
        base.Start();
        main = this;
        this.Update();
    }

    public override void Update()
    {
        base.Update();
        goBuildingBaseBar.GetComponent<BuildingBaseBar>().data = GameData.GetBuildingData("workshop");
        // Labels and values are matched by position, so both lists must stay in the same order;
        // each value is computed from the current workshop level.
        goForm.GetComponent<FormContent>().SetData
            (
            new List<string>() { "研究流程", "研究效率", "灵感产生", "灵感上限" },
            new List<string>()
            {
                GameHelper.GetInventLineNum(GameData.GetBuildingData("workshop").level).ToString(),
                GameHelper.GetInventPointPerSecond(GameData.GetBuildingData("workshop").level).ToString() + "/s",
                GameHelper.GetInventIdeaGeneralHours(GameData.GetBuildingData("workshop").level).ToString()+"时1个",
                GameHelper.GetInventIdeaMax(GameData.GetBuildingData("workshop").level).ToString(),
            }
        );
        goInventLines.GetComponent<WorkLineGroup>().listWorkLines = GameData.main.listInventLines;
    }


}
