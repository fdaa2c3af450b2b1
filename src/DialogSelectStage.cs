/*
 * Stage picker with a main-line view, split into groups of ten stages, and a special view. SetUI
 * returns to the main view and opens the group that follows GameData.main.stageDone.
 * SelectBigStage highlights one of six group buttons and assigns ten stage ids to the container
 * buttons. SwitchPage toggles to a view holding a single stage. Update refreshes the team count,
 * switch label and visibility, and the fame bar every frame. Show opens only when CanShow finds
 * four distinct major types.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogSelectStage : Dialog
{
	public Color colorButtonNormal;
	public Color colorButtonHighlight;

	public GameObject goButtons;
	public GameObject goContainer;

	public GameObject goSliderFame;
    public GameObject goTextFarmTeamNum;

	public Color[] colorStages;

	public GameObject prefabStageButton;

	public static DialogSelectStage main;
    public GameObject goButtonSwitch;
    public GameObject goButtonSwitchText;
    public GameObject goTextFame;
    /// <summary>
    /// 0 is the main-line view and 1 is the special view; Update and SwitchPage both branch on this
    /// value.
    /// </summary>
    int cPage = 0;

    public void SwitchPage()
    {
        // Toggles between 0 and 1; going back to 0 goes through SetUI, which rebuilds the ten
        // main-line buttons.
        cPage = 1 - cPage;
        if (cPage == 0)
        {
            SetUI();
            return;
        }
        Util.ClearTransformChildren(goContainer.transform);
        // The special view holds one button with stageId 9999.
        Instantiate(prefabStageButton, goContainer.transform).GetComponent<StageButton>().stageId = 9999;
    }

	public override void Start()
	{
		base.Start();
		main = this;
	}

	public override void Update()
	{
		base.Update();
        goTextFarmTeamNum.GetComponent<Text>().text = "扫荡队伍:" + GameHelper.GetFarmTeamNum() +"/"+ GameHelper.GetFarmTeamNumMax();
        if (cPage == 0)
        {
            goButtonSwitchText.GetComponent<Text>().text = "特殊";
            goButtons.SetActive(true);
        }
        else
        {
            goButtons.SetActive(false);
            goButtonSwitchText.GetComponent<Text>().text = "主线";
        }
        // The switch button stays hidden until stageDone reaches 9.
        if (GameData.main.stageDone < 9)
        {
            goButtonSwitch.SetActive(false);
        }
        else
        {
            goButtonSwitch.SetActive(true);
        }
	    goSliderFame.GetComponent<ActiveSliderControler>().InitValue(GameData.main.fame, 0, GameHelper.GetFameMax());
	    goTextFame.GetComponent<Text>().text = $"人气({Util.FormatPercent(GameData.main.fame / GameHelper.GetFameMax())})";
	}
	
	public override void SetUI()
	{
		base.SetUI();
        cPage = 0;
	    // The group is (stageDone + 1) / 10, capped at 3; for example, stageDone 24 gives 2, and
	    // 45 gives 4, which is capped to 3.
	    SelectBigStage(Mathf.Min(((GameData.main.stageDone + 1) / 10), 3));
	    goSliderFame.GetComponent<ActiveSliderControler>().InitValue(GameData.main.fame, 0, GameHelper.GetFameMax());
	}

	public void SelectBigStage(int x)
	{
        // Any x above 3 steps down one at a time until it reaches 3; for example, 5 goes to 4,
        // then to 3.
        if (x > 3)
        {
            SelectBigStage(x - 1);
            return;
        }
		// Only six button children are recolored, so goButtons needs at least six children.
		for (int i = 0; i < 6; ++i)
		{
			goButtons.transform.GetChild(i).GetComponent<Image>().color = i == x ? colorButtonHighlight : colorButtonNormal;
		}

		// The container is rebuilt only when it does not hold exactly ten children; the ids become
		// x * 10 + i, so x = 2 gives 20 to 29.
		if (goContainer.transform.childCount != 10)
		{
			Util.ClearTransformChildren(goContainer.transform);
			while (goContainer.transform.childCount != 10)
			{
				Instantiate(prefabStageButton, goContainer.transform);
			}
		}
		for (int i = 0; i < goContainer.transform.childCount; ++i)
		{
			goContainer.transform.GetChild(i).GetComponent<StageButton>().stageId = x * 10 + i;
		}
		SoundHelper.PlayAudio("shubiaodianji");
	}

    bool CanShow()
    {
        List<MajorHelper.MajorType> types = new List<MajorHelper.MajorType>();
        foreach (var id in GameHelper.GetAvailableMajorIdByType(""))
        {
            var md = MajorHelper.GetMajorData(id);
            if (types.IndexOf(md.majorType) == -1)
            {
                types.Add(md.majorType);
            }
            // Returns true as soon as four distinct major types have been collected; it returns
            // false if the available majors run out first.
            if (types.Count == 4)
            {
                return true;
            }
        }
        return false;
    }
    public override bool Show(bool fly = true)
    {
        // The alert replaces the dialog, and false tells the caller that nothing opened.
        if (!CanShow())
        {
            DialogAlert.main.Show("请在职业公会解锁足够种类的职业再开始冒险（坦克 治疗 近战 远程各1种）");
            return false;
        }
        return base.Show(fly);
    }
}
