/*
 * Covers the town services around the buildings: the daily salary and its stage gate, rewarded ads
 * from either network, the one-time easter egg, SuperInit and AddMoney grants, options kept in a
 * separate file, deleting the save, the tutorial and its restart, the guide pages, and milestone
 * prompts. Each test calls GameMain, DialogOption or dialog methods through Play.Run. It then
 * checks GameData, the screen dump and the raw save text from Play.SaveText. Several tests repeat
 * an action to show that a reward is given once or a dialog is not filled twice.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>Salary, ads, easter egg, SuperInit, grant, options, guides and the tutorial (J37–J46).</summary>
public class TownServiceTests {
    /// <summary>The pages of the guide that opened, a frame later.</summary>
    static int GuidePages() {
        // The guide's pages are added as children only after a frame, so one is run before
        // counting.
        Play.Run("frames 1");
        return DialogGuide.main.goContainer.transform.childCount;
    }

    [Fact]
    public void SalaryIsPaidOnceADayAndSaved() {
        Play.TownWithoutTutorial();
        // Stage 5 with stageInfinite 19 sets the salary checked below: 12000 gold, 9 vouchers, 4
        // 小人气箱 and 1 底力券.
        GameData.main.stageDone = 5;
        GameData.main.stageInfinite = 19;
        Play.Run("frames 1");
        Assert.True(GameMain.main.goButtonSalary.activeSelf);
        long money = GameData.main.money;
        int adv = GameData.main.moneyAdv;
        Play.Run("call GameMain.GetSalary");
        Play.Run("frames 12");
        Assert.Equal(money + 12000, GameData.main.money);
        Assert.Equal(adv + 9, GameData.main.moneyAdv);
        Assert.Equal(4, GameData.dictRes["小人气箱"]);
        Assert.Equal(1, GameData.dictRes["底力券"]);
        Assert.Contains("来自混沌枢纽的签到奖励", Play.Screen());
        Assert.Contains("goTextMoney: 12000", Play.Screen());
        // The save stores today's date as lastSalaryDate in yyyy-MM-dd form, and the button hides.
        Assert.Contains("\"lastSalaryDate\":\"" + DateTime.Now.ToString("yyyy-MM-dd") + "\"", Play.SaveText());
        Assert.False(GameMain.main.goButtonSalary.activeSelf);

        Play.Run("call DialogGain.OK");
        // A second claim on the same day pays nothing.
        Play.Run("call GameMain.GetSalary");
        Assert.Equal(adv + 9, GameData.main.moneyAdv);
        Play.NoExceptions();
    }

    [Fact]
    public void NoSalaryBeforeStageFourAndItsTopUps() {
        Play.TownWithoutTutorial();
        GameData.main.stageDone = 3;
        Play.Run("frames 1");
        // Below stage 4 the button stays hidden and a direct claim pays nothing, so the vouchers
        // stay at 20.
        Assert.False(GameMain.main.goButtonSalary.activeSelf);
        Play.Run("call GameMain.GetSalary");
        Assert.Equal(20, GameData.main.moneyAdv);
        // 底力券 tops up only below 3
        GameHelper.StoreRes("底力券", 3);
        // With 3 底力券 already stored, the salary adds none; the gold at level 0 is 1000.
        Assert.False(GameHelper.GetSalary(0).ContainsKey("底力券"));
        Assert.Equal(1000, GameHelper.GetSalary(0)["金币"]);
    }

    [Fact]
    public void UnityAdFinishedGivesTwoVouchers() {
        Play.TownWithoutTutorial();
        Advertisement.MakeReady("rewardedVideo", ShowResult.Finished);
        // The ad button only shows after 601 frames with an ad ready.
        Play.Run("frames 601");
        Assert.True(GameMain.main.goButtonAdvertisement.activeSelf);
        Play.Run("call GameMain.AskAdvertisement");
        Play.Run("frames 1");
        Assert.Contains("看一段广告可以领取2黑市券,要看么?", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 2");
        // A finished ad adds 2 to the starting 20 and saves the 22.
        Assert.Equal(22, GameData.main.moneyAdv);
        Assert.Contains("\"moneyAdv\":22", Play.SaveText());
        Assert.Contains("您获得了", Play.Screen());
        Assert.False(GameMain.main.goButtonAdvertisement.activeSelf);
        Play.NoExceptions();
    }

    [Fact]
    public void AdNotReadySkippedOrMintegral() {
        Play.TownWithoutTutorial();
        Play.Run("call GameMain.AskAdvertisement");
        Play.Run("frames 1");
        Assert.Contains("goText: 广告还没有准备好", Play.Screen());
        Play.Run("call DialogAlert.Hide");

        Advertisement.MakeReady("rewardedVideo", ShowResult.Skipped);
        Play.Run("call GameMain.AskAdvertisement");
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 1");
        // A skipped ad pays nothing and opens no gain dialog.
        Assert.Equal(20, GameData.main.moneyAdv);
        Assert.DoesNotContain("DialogGain", Play.Screen());

        // With the Mintegral video ready, the same request pays the 2 vouchers.
        Mintegral.MakeReady("YOUR_MINTEGRAL_UNIT_ID");
        Play.Run("call GameMain.AskAdvertisement");
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 1");
        Assert.Equal(22, GameData.main.moneyAdv);
        Assert.Contains("您获得了", Play.Screen());
        Assert.Contains("\"moneyAdv\":22", Play.SaveText());
    }

    [Fact]
    public void EasterEggPaysOnceAndHidesItsButton() {
        Play.TownWithoutTutorial();
        Assert.True(GameMain.main.goButtonCaidan.activeSelf);
        Play.Run("call GameMain.Caidan0");
        Assert.Contains("这是个很明显的彩蛋对不对", Play.Screen());
        Play.Run("call DialogAlert.Hide");
        Play.Run("frames 1");
        Assert.Contains("哪个是官方qq群啊", Play.Screen());
        Assert.Contains("goText: 100200300", Play.Screen());
        // Answering with the item at index 2 is the correct reply to the question.
        Play.Run("call DialogSelectItem#2.Click");
        Play.Run("frames 1");
        Assert.Contains("回答正确,很期待奖励对吧", Play.Screen());
        Play.Run("call DialogAlert.Hide");
        Play.Run("frames 4");
        // The reward adds 500 to the starting 20 vouchers, and the caidan0 flag goes into the
        // save.
        Assert.Equal(520, GameData.main.moneyAdv);
        Assert.Equal(6, GameData.dictRes["中人气箱"]);
        Assert.Equal(100, GameData.dictRes["图纸碎片"]);
        Assert.Contains("caidan0:1", Play.SaveText());
        Assert.Contains("欢迎加群100200300讨论游戏哦", Play.Screen());
        Assert.False(GameMain.main.goButtonCaidan.activeSelf);
        Play.Run("call GameMain.ClickUI town");
        // Leaving and coming back to the town does not pay the egg a second time.
        Assert.Equal(520, GameData.main.moneyAdv);
        Play.NoExceptions();
    }

    [Fact]
    public void SuperInitRunsOnce() {
        Play.TownWithoutTutorial();
        Play.Run("call GameMain.SuperInit");
        Play.Run("frames 1");
        Assert.Equal(20000000, GameData.main.money);
        Assert.Equal(3500, GameData.main.moneyAdv);
        Assert.Equal(10, GameData.GetBuildingData("juyuan").level);
        Assert.Equal(36, GameData.GetBuildingData("lvdian").level);
        Assert.Equal(20, GameData.GetBuildingData("weapon").level);
        Assert.Equal(38, GameData.main.stageDone);
        Assert.Equal(35, GameData.main.stageInfinite);
        Assert.Equal(EquipmentHelper.GetAllEquipmentId().Count, GameData.main.listEquipmentInvented.Count);
        Assert.Equal(2000, GameData.dictRes["图纸碎片"]);
        Assert.All(GameData.main.listProduceLinesWeapon, l => Assert.Equal(8, l.level));
        Assert.Equal(4, GameData.main.listProduceLinesWeapon.Count);
        Assert.Contains("\"superInit\":true", Play.SaveText());
        Assert.False(GameMain.main.goButtonSuperInit.activeSelf);
        // The superInit flag blocks a second run, so the 1 gold is left as it is.
        GameData.main.money = 1;
        Play.Run("call GameMain.SuperInit");
        Assert.Equal(1, GameData.main.money);
        Play.NoExceptions();
    }

    [Fact]
    public void AddMoneyGrantsAndSaves() {
        Play.TownWithoutTutorial();
        Play.Run("call GameMain.AddMoney");
        Play.Run("frames 1");
        // AddMoney adds 1000000 gold to 5000 and 1000 vouchers to 20. The 1020 shows abbreviated
        // as 1.02K.
        Assert.Equal(1005000, GameData.main.money);
        Assert.Equal(1020, GameData.main.moneyAdv);
        Assert.Contains("\"moneyAdv\":1020", Play.SaveText());
        Assert.Contains("goTextMoneyAdv: 1.02K", Play.Screen());
    }

    [Fact]
    public void OptionsAreKeptAcrossARestart() {
        Play.TownWithoutTutorial();
        Play.Run("call GameMain.ShowOption");
        Play.Run("call DialogOption.SwitchMusic");
        Play.Run("call DialogOption.SwitchAudio");
        Play.Run("frames 1");
        Assert.Contains("音乐:关", Play.Screen());
        Assert.Contains("音效:关", Play.Screen());
        // The options live in gameoption.save, apart from the game save, and are read again on the
        // restart.
        Play.Town(keepSave: true);
        Assert.False(GameOption.main.music);
        Assert.False(GameOption.main.audio);
        Play.Run("call GameMain.ShowOption");
        Play.Run("frames 1");
        Assert.Contains("音乐:关", Play.Screen());
        Play.Run("call DialogOption.SwitchMusic");
        Play.Run("frames 1");
        Assert.Contains("音乐:开", Play.Screen());
        Assert.Contains("\"music\":true", File.ReadAllText(Path.Combine(Application.persistentDataPath, "gameoption.save")));
    }

    [Fact]
    public void DeleteSaveAsksThenResets() {
        Play.TownWithoutTutorial();
        Play.Run("call GameMain.AddMoney");
        Play.Run("call GameMain.ShowOption");
        Play.Run("call DialogOption.DeleteSave");
        Play.Run("frames 1");
        Assert.Contains("确定要删除存档么?", Play.Screen());
        Play.Run("call DialogConfirm.ClickNo");
        // Declining keeps both the file and the 1020 vouchers.
        Assert.True(File.Exists(Play.SaveFile));
        Assert.Equal(1020, GameData.main.moneyAdv);

        Play.Run("call DialogOption.DeleteSave");
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 1");
        Assert.False(File.Exists(Play.SaveFile));
        // After deletion the game is back to its fresh values and need_guide reads -1.
        Assert.Equal(5000, GameData.main.money);
        Assert.Equal(20, GameData.main.moneyAdv);
        Assert.Equal(-1, GameData.GetFlag("need_guide"));
        Assert.Contains("goTextMoneyAdv: 20", Play.Screen());
        Play.NoExceptions();
    }

    [Fact]
    public void JumpAndRestartTheTutorial() {
        Play.TownWithoutTutorial();
        Assert.Equal(0, GameData.GetFlag("need_guide"));
        Play.Run("call GameMain.ShowOption");
        Play.Run("call DialogOption.JumpGuide");
        // JumpGuide saves need_guide at 0. RestartGuide sets it to 1 and clears the guide_0 step
        // flag.
        Assert.Contains("need_guide:0", Play.SaveText());
        GameData.SetFlag("guide_0", 1);
        Play.Run("call DialogOption.RestartGuide");
        Assert.Contains("need_guide:1", Play.SaveText());
        Assert.DoesNotContain("guide_0", Play.SaveText());
        Play.Run("call DialogOption.Hide");
        // Closing the options lets the restarted tutorial show its first step.
        Play.Run("frames 1");
        Assert.Contains("(1/8)旅店", Play.Screen());
    }

    [Fact]
    public void GuideViewersShowTheirPages() {
        Play.TownWithoutTutorial();
        Play.Run("call GameMain.ShowRenqiGuide");
        Assert.Equal(5, GuidePages());
        // A second call replaces the pages instead of adding to them, so there are still 5.
        Play.Run("call GameMain.ShowRenqiGuide");
        Assert.Equal(5, GuidePages());
        Assert.Contains("prefabGuideItem(Clone)", Play.Screen());
        Play.Run("call DialogGuide.Hide");
        Play.Run("frames 1");
        Assert.DoesNotContain("DialogGuide", Play.Screen());

        // the team dialog shows its guide the first time it opens, and again from its button
        GameData.main.listMajorBought.AddRange(Play.Starters);
        Play.Run("call GameMain.ClickUI stage");
        Play.Run("frames 1");
        Play.Run("click StageButton");
        Play.Run("call DialogSelectItem.Click");
        Assert.Equal(7, GuidePages());
        Play.Run("call DialogGuide.Hide");
        Play.Run("call DialogFormTeam.ShowGuide");
        Assert.Equal(7, GuidePages());

        // the battle shows its guide on the first battle, and again from its button
        SceneTransfer.listHerosInTeam = GameHelper.GenHeros(0, DialogFormTeam.TeamType.kaihuang).GetRange(0, 4);
        SceneTransfer.stageId = 0;
        UnityEngine.SceneManagement.SceneManager.LoadScene("BattleScene");
        Play.Run("frames 2");
        Assert.Equal(9, GuidePages());
        Play.Run("call DialogGuide.Hide");
        Play.Run("call BattleMain.ShowGuide");
        Assert.Equal(9, GuidePages());
        Play.NoExceptions();
    }

    [Fact]
    public void TutorialStepsFollowTheBuildings() {
        Play.Town();
        // A new save asks whether to run the tutorial, and yes sets need_guide to 1.
        Assert.Contains("这是一个新的存档", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 1");
        Assert.Equal(1, GameData.GetFlag("need_guide"));
        Assert.Contains("(1/8)旅店", Play.Screen());
        Play.Run("call DialogAlert.Hide");
        Play.Run("frames 2");
        Assert.DoesNotContain("DialogAlert", Play.Screen());
        // Each step after the first shows once its condition is met. Steps 2 to 5 follow building
        // levels and step 6 follows buying a major. Steps 7 and 8 need only a frame each.
        string[] steps = { "(2/8)资源建筑", "(3/8)发明工坊", "(4/8)制造工坊", "(5/8)商店", "(6/8)职业工会", "(7/8)", "(8/8)" };
        string[] unlock = { "lvdian", "mine", "workshop", "weapon", "shop", null, null };
        for (int i = 0; i < steps.Length; i++) {
            if (unlock[i] != null) GameData.GetBuildingData(unlock[i]).level = 1;
            if (i == 5) GameData.main.listMajorBought.Add("见习骑士");
            Play.Run("frames 1");
            Assert.Contains(steps[i], Play.Screen());
            Play.Run("call DialogAlert.Hide");
        }
        Play.Run("frames 2");
        Assert.DoesNotContain("DialogAlert", Play.Screen());
        Play.NoExceptions();
    }

    [Fact]
    public void MilestonePromptsShowOnce() {
        Play.TownWithoutTutorial();
        GameData.main.stageDone = 4;
        Play.Run("frames 1");
        Assert.Contains("每日签到功能开放了", Play.Screen());
        Play.Run("call DialogAlert.Hide");
        Play.Run("frames 1");
        // A milestone prompt that was hidden does not show again on the next frame.
        Assert.DoesNotContain("DialogAlert", Play.Screen());
        GameData.main.stageDone = 9;
        Play.Run("frames 1");
        Assert.Contains("混沌枢纽开放了", Play.Screen());
        Play.Run("call DialogAlert.Hide");
        GameData.main.stageDone = 39;
        Play.Run("frames 1");
        Assert.Contains("测试版的关卡就到这里了", Play.Screen());
        Play.Run("call DialogAlert.Hide");
        // The show_battle_guide flag opens a two-page guide.
        GameData.SetFlag("show_battle_guide", 1);
        Assert.Equal(2, GuidePages());
    }
}
