/*
 * Covers the town buildings end to end: opening their dialogs, the gates that keep them shut,
 * building upgrades with their cost, cancel and finish, voucher and ad speed-ups, and the research
 * and production lines with their picking, costs, refunds and line upgrades. Each test starts a
 * town without the tutorial and unlocks buildings with Play.SetLevel. Many tests grant resources
 * with Give, then tap buildings and call dialog methods through Play.Run. They compare GameData,
 * the screen dump and Play.Saved, the state read back from the save file, to show that each change
 * was both made and persisted. A line's startTime of -1 means it is not running, and moving
 * startTime back by totalTime makes the next frame treat the job as finished.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>Town buildings: open them, upgrade them, speed up timers, research, produce (J5, J7–J16).</summary>
public class TownBuildingTests {
    /// <summary>
    /// Overwrites the six base resources with one amount, so costs can be checked as the amount
    /// minus the cost.
    /// </summary>
    static void Give(int each) {
        foreach (var r in new[] { "金属", "木材", "布料", "皮革", "药材", "食物" }) GameData.dictRes[r] = each;
    }

    /// <summary>
    /// Casts the stored amount to int so it compares directly with the integer costs in the
    /// asserts.
    /// </summary>
    static int Res(string id) { return (int)GameData.dictRes[id]; }

    // J5
    [Fact]
    public void EachBuildingOpensItsDialog() {
        Play.TownWithoutTutorial();
        // Levels plus stage 9 open every building in the dictionary below.
        foreach (var b in new[] { "lvdian", "mine", "workshop", "weapon", "shop" }) Play.SetLevel(b, 1);
        GameData.main.stageDone = 9;
        Play.Run("frames 1");
        // Reaching stage 9 raises a milestone alert on the next frame, so it is hidden before any
        // building is tapped.
        Play.Run("call DialogAlert.Hide");
        // The weapon, armor, jewelry and grocery buildings all open the shared DialogFactory.
        var dialogs = new Dictionary<string, Dialog> {
            { "juyuan", DialogJuyuan.main }, { "lvdian", DialogLvdian.main }, { "store", DialogShop.main },
            { "workshop", DialogWorkshop.main }, { "mine", DialogMine.main }, { "zhiye", DialogMajorStore.main },
            { "blackmarket", DialogBlackMarket.main }, { "weapon", DialogFactory.main }, { "armor", DialogFactory.main },
            { "jewelry", DialogFactory.main }, { "grocery", DialogFactory.main },
        };
        foreach (var d in dialogs) {
            Play.Run("tap building_" + d.Key);
            Play.Run("frames 2");
            Assert.True(d.Value.isShow, d.Key);
            // The screen dump lists each open dialog by type name on a line indented by two
            // spaces.
            Assert.Contains("\n  " + d.Value.GetType().Name, Play.Screen());
            // Returning to the town closes the dialog, so the next tap is not ignored as a tap
            // behind an open dialog.
            Play.Run("call GameMain.ClickUI town");
        }
        Play.Run("tap building_armor");
        Play.Run("frames 1");
        // The shared factory dialog shows the name of the building that opened it, here the armor
        // shop.
        Assert.Contains("goName: 防具铺", Play.Screen());
        Play.NoExceptions();
    }

    // J5: the gates that keep a building shut, a tap while a dialog is open, and the guild with nothing for sale
    [Fact]
    public void LockedBuildingsIgnoreTapsAndTheGuildWithNothingForSale() {
        Play.TownWithoutTutorial();
        // A fresh town shows the labels of the inn, the theatre and the black market only.
        Assert.Equal(3, Labels());
        Play.Run("tap building_weapon");
        Play.Run("tap building_mine");
        // Taps on locked buildings open nothing.
        Assert.True(Dialog.IsAllHide());
        Play.Run("tap building_lvdian");
        Play.Run("frames 1");
        Play.Run("tap building_blackmarket");
        // The inn dialog is open, so a tap on another building is ignored.
        Assert.False(DialogBlackMarket.main.isShow);
        Play.Run("click UpgradeButton");
        // After the confirmed inn upgrade and one frame, a fourth label appears and the mine
        // opens, while the workshop stays disabled.
        Play.Run("call DialogUpgradeConfirm.ClickYes");
        Play.Run("frames 1");
        Assert.False(GameHelper.IsBuildingEnable("workshop"));
        Assert.Equal(4, Labels());
        Play.Run("call GameMain.ClickUI town");
        Play.Run("tap building_mine");
        Assert.True(DialogMine.main.isShow);
        Play.Run("call GameMain.ClickUI town");

        Play.SetLevel("shop", 1);
        // Once every major the store offers has been bought, the guild has nothing to sell. A tap
        // then shows an alert instead of opening the dialog.
        GameData.main.listMajorBought.AddRange(GameHelper.GetMajorsInStore());
        Play.Run("tap building_zhiye");
        Play.Run("frames 1");
        Assert.False(DialogMajorStore.main.isShow);
        Assert.Contains("goText: 目前没有可以开放的职业", Play.Screen());
        Play.NoExceptions();
    }

    /// <summary>
    /// Counts the building labels as screen-dump lines that start with the two-space indent and the
    /// prefabText clone name.
    /// </summary>
    static int Labels() {
        return Play.Screen().Split('\n').Count(l => l.StartsWith("  prefabText(Clone)"));
    }

    // J7
    [Fact]
    public void UpgradeStartsTakesTheCostAndSaves() {
        Play.TownWithoutTutorial();
        Play.SetLevel("mine", 1);
        Play.SetLevel("workshop", 1);
        // Stage 1 meets the workshop's stage requirement, so only gold can block the upgrade.
        GameData.main.stageDone = 1;
        Play.Run("tap building_workshop");
        Play.Run("frames 1");
        Play.Run("click UpgradeButton");
        Play.Run("frames 1");
        var screen = Play.Screen();
        Assert.Contains("goLabel: 研究流程", screen);
        // The confirm shows the 100-gold cost, so 5000 gold drops to 4900 once confirmed.
        Assert.Contains("goTextMoney: 100", screen);
        Play.Run("call DialogUpgradeConfirm.ClickYes");
        Play.Run("frames 1");
        Assert.Equal(4900, GameData.main.money);
        Assert.True(GameData.GetBuildingData("workshop").startUpgradeTime >= 0);
        // Roughly two minutes are left, so the timer reads 00:01:5x a frame after starting.
        Assert.Contains("goTextTime: 00:01:5", Play.Screen());
        // Reads the save file back, which shows the upgrade was saved and not only held in memory.
        var saved = Play.Saved();
        Assert.Equal(4900, saved.money);
        Assert.True(saved.listBuildings.Find(b => b.id == "workshop").startUpgradeTime >= 0);
        Play.NoExceptions();
    }

    // J7: a click with too little gold or too few stages does nothing; gold gone by the confirm: 钱不够
    [Fact]
    public void UpgradeIsRefusedWithoutGoldOrStage() {
        Play.TownWithoutTutorial();
        Play.SetLevel("mine", 1);
        Play.SetLevel("workshop", 1);
        Play.Run("tap building_workshop");
        Play.Run("frames 1");
        Play.Run("click UpgradeButton");
        // At the default stage the click shows no confirm, and the panel names the stage still
        // needed.
        Assert.False(DialogUpgradeConfirm.main.isShow);
        Assert.Contains("goStageNeed: 需要通关1-2", Play.Screen());
        GameData.main.stageDone = 1;
        GameData.main.money = 50;
        Play.Run("frames 1");
        Play.Run("click UpgradeButton");
        // 50 gold is below the 100 cost, so nothing opens. At 150 the confirm opens.
        Assert.False(DialogUpgradeConfirm.main.isShow);
        GameData.main.money = 150;
        Play.Run("frames 1");
        Play.Run("click UpgradeButton");
        Assert.True(DialogUpgradeConfirm.main.isShow);
        // Gold drops below the cost after the confirm has opened. ClickYes checks again, shows
        // 钱不够, takes nothing and leaves startUpgradeTime at -1.
        GameData.main.money = 50;
        Play.Run("call DialogUpgradeConfirm.ClickYes");
        Play.Run("frames 1");
        Assert.Contains("goText: 钱不够", Play.Screen());
        Assert.Equal(50, GameData.main.money);
        Assert.Equal(-1, GameData.GetBuildingData("workshop").startUpgradeTime);
        Play.NoExceptions();
    }

    // J8
    [Fact]
    public void FinishedUpgradeRaisesTheLevelAndAddsLines() {
        Play.TownWithoutTutorial();
        Play.SetLevel("mine", 1);
        Play.Run("tap building_workshop");
        Play.Run("frames 1");
        Play.Run("click UpgradeButton");
        Play.Run("call DialogUpgradeConfirm.ClickYes");
        Play.Run("frames 1");
        // While the timer is running, the click leaves the level at 0.
        Play.Run("click UpgradeButton");
        Assert.Equal(0, GameData.GetBuildingData("workshop").level);
        // Moving the start back 60 seconds finishes the upgrade from level 0. The next click then
        // collects it.
        GameData.GetBuildingData("workshop").startUpgradeTime -= 60;
        Play.Run("frames 1");
        Play.Run("click UpgradeButton");
        Play.Run("frames 2");
        Assert.Equal(1, GameData.GetBuildingData("workshop").level);
        Assert.Equal(-1, GameData.GetBuildingData("workshop").startUpgradeTime);
        // Workshop level 1 brings its first research line.
        Assert.Single(GameData.main.listInventLines);
        Assert.Contains("goTextStatus: 空闲中", Play.Screen());
        Assert.Equal(1, Play.Saved().listBuildings.Find(b => b.id == "workshop").level);
        Assert.Single(Play.Saved().listInventLines);
        Play.NoExceptions();
    }

    // J9
    [Fact]
    public void CancelStopsTheUpgradeWithNoRefund() {
        Play.TownWithoutTutorial();
        Play.SetLevel("mine", 1);
        Play.SetLevel("workshop", 1);
        GameData.main.stageDone = 1;
        Play.Run("tap building_workshop");
        Play.Run("frames 1");
        Play.Run("click UpgradeButton");
        Play.Run("call DialogUpgradeConfirm.ClickYes");
        Play.Run("frames 1");
        Play.Run("call UpgradeButton.Cancel");
        Play.Run("frames 1");
        Assert.Contains("goText: 是否取消升级?", Play.Screen());
        // Confirming the cancel stops the timer and keeps the level. The 100 gold already paid
        // stays spent, so the balance is still 4900.
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 1");
        var bd = GameData.GetBuildingData("workshop");
        Assert.Equal(-1, bd.startUpgradeTime);
        Assert.Equal(1, bd.level);
        Assert.Equal(4900, GameData.main.money);
        Assert.Equal(-1, Play.Saved().listBuildings.Find(b => b.id == "workshop").startUpgradeTime);
        Play.NoExceptions();
    }

    /// <summary>Workshop at level 1 with its building upgrade and a 火把 research both running.</summary>
    static void TwoTimersRunning() {
        // Without Give the research could not start; 100 of each resource covers the 火把 cost.
        Play.TownWithoutTutorial();
        Play.SetLevel("mine", 1);
        Play.SetLevel("workshop", 1);
        GameData.main.stageDone = 1;
        Give(100);
        GameData.main.listInventLines[0].equitmentId = "火把";
        GameData.main.listInventLines[0].num = 1;
        Play.Run("tap building_workshop");
        Play.Run("frames 2");
        Play.Run("click UpgradeButton");
        Play.Run("call DialogUpgradeConfirm.ClickYes");
        // The building upgrade and the research are started together so that each speed-up can
        // target one timer.
        Play.Run("call WorkLineItem.StartWorkLine");
        Play.Run("frames 1");
    }

    // J10: 黑市券 for half or all of the time left; silent when short
    [Fact]
    public void VouchersCutTheTimeLeft() {
        TwoTimersRunning();
        var bd = GameData.GetBuildingData("workshop");
        var line = GameData.main.listInventLines[0];
        // With no vouchers, Click2 and Click3 do nothing: the dialog stays open and no time is
        // cut.
        GameData.main.moneyAdv = 0;
        Play.Run("call UpgradeButton.SpeedUp");
        Play.Run("frames 1");
        Play.Run("call DialogSpeedUp.Click2");
        Play.Run("call DialogSpeedUp.Click3");
        Assert.True(DialogSpeedUp.main.isShow);
        Assert.Equal(0, bd.reduceUpgradeTime);
        Play.Run("call DialogSpeedUp.Hide");

        GameData.main.moneyAdv = 20;
        Play.Run("call UpgradeButton.SpeedUp");
        Play.Run("frames 1");
        // With about two minutes left, one voucher cuts the half that remains, 00:01:00. The
        // asserts allow 59 to 61 seconds for timing.
        Assert.Contains("goText2: 使用1黑市券加速00:01:00", Play.Screen());
        Play.Run("call DialogSpeedUp.Click2");
        Assert.InRange(bd.reduceUpgradeTime, 59, 61);
        Assert.Equal(19, GameData.main.moneyAdv);
        // Both the cut and the voucher balance are checked in the save file as well as in memory.
        Assert.Equal(bd.reduceUpgradeTime, Play.Saved().listBuildings.Find(b => b.id == "workshop").reduceUpgradeTime);
        Assert.Equal(19, Play.Saved().moneyAdv);

        Play.Run("call WorkLineItem.SpeedUp");
        Play.Run("frames 1");
        // Click3 cuts all the research time left, about 60 seconds, for one voucher. The line then
        // shows 研究完成.
        Play.Run("call DialogSpeedUp.Click3");
        Play.Run("frames 1");
        Assert.InRange(line.reduceTime, 60, 62);
        Assert.Equal(18, GameData.main.moneyAdv);
        Assert.Equal(18, Play.Saved().moneyAdv);
        Assert.Contains("goTextFinish: 研究完成", Play.Screen());
        Play.NoExceptions();
    }

    // J10: an ad cuts 1200 s (theatre level 0), by either ad network; none ready: 广告还没有准备好
    [Fact]
    public void AnAdCutsTheTimeOnceOneIsReady() {
        TwoTimersRunning();
        var bd = GameData.GetBuildingData("workshop");
        Play.Run("call UpgradeButton.SpeedUp");
        Play.Run("frames 1");
        Assert.Contains("goText1: 看广告加速00:20:00", Play.Screen());
        Play.Run("call DialogSpeedUp.Click1");
        // No ad is ready and none was polled as ready, so Click1 does nothing, not even an alert.
        Assert.False(DialogAlert.main.isShow);
        // The last poll saw an ad that has gone since.
        GameMain.main.advReady = true;
        Play.Run("frames 1");
        // The stale advReady flag lets the click through, but the show finds no ad. The player
        // sees 广告还没有准备好 and no time is cut.
        Play.Run("call DialogSpeedUp.Click1");
        Play.Run("frames 1");
        Assert.Contains("goText: 广告还没有准备好", Play.Screen());
        Assert.Equal(0, bd.reduceUpgradeTime);
        Play.Run("call DialogAlert.Hide");

        // Both networks are now ready; the speed-up cuts 1200 seconds, as the dialog text says.
        Advertisement.MakeReady("rewardedVideo", ShowResult.Finished);
        Mintegral.MakeReady("YOUR_MINTEGRAL_UNIT_ID");
        Play.Run("call DialogSpeedUp.Click1");
        Play.Run("frames 1");
        Assert.Contains("goText: 加速成功", Play.Screen());
        Assert.Equal(1200, bd.reduceUpgradeTime);
        Assert.Equal(1200, Play.Saved().listBuildings.Find(b => b.id == "workshop").reduceUpgradeTime);
        Play.Run("call DialogAlert.Hide");

        // Unity Ads went first; the next poll finds the Mintegral video.
        Assert.True(GameMain.main.advReady);
        Play.Run("call WorkLineItem.SpeedUp");
        Play.Run("frames 1");
        Play.Run("call DialogSpeedUp.Click1");
        Play.Run("frames 1");
        Assert.Contains("goText: 加速成功", Play.Screen());
        // The second ad cuts the same 1200 seconds from the research line.
        Assert.Equal(1200, GameData.main.listInventLines[0].reduceTime);
        Play.NoExceptions();
    }

    /// <summary>The first row of the list that the clicked line opened.</summary>
    static string ClickFirstRow() {
        Play.Run("frames 5");
        // The eid is read before the click, so it is known after the row is picked and the list
        // may close.
        string eid = ((DialogSelectEquipmentDetailItem)Commands.Find("DialogSelectEquipmentDetailItem")).eid;
        Play.Run("click DialogSelectEquipmentDetailItem");
        Play.Run("frames 1");
        return eid;
    }

    // J11
    [Fact]
    public void ResearchPicksAnItemForAnIdleLine() {
        Play.TownWithoutTutorial();
        Play.SetLevel("mine", 1);
        Play.SetLevel("workshop", 1);
        Give(100);
        Play.Run("tap building_workshop");
        Play.Run("frames 2");
        Assert.Contains("goTextStatus: 空闲中", Play.Screen());
        Play.Run("click WorkLineItem");
        // The list for the idle line starts with 火把.
        Play.Run("frames 5");
        Assert.Contains("goTextName: 火把", Play.Screen());
        // ShowDetail adds the item's description from the equipment table to the screen.
        Play.Run("call DialogSelectEquipmentDetailItem.ShowDetail");
        Assert.Contains("goTextDesc: " + EquipmentHelper.GetEquipmentData(Play.Live<DialogSelectEquipmentDetailItem>().eid).desc, Play.Screen());
        string eid = ClickFirstRow();
        Play.Run("frames 1");
        Assert.False(DialogSelectEquipmentDetail.main.isShow);
        // Picking a row assigns that item to the line, saves it and closes the list.
        Assert.Equal(eid, GameData.main.listInventLines[0].equitmentId);
        Assert.Contains("goTextWorkContent: " + EquipmentHelper.GetEquipmentData(eid).name, Play.Screen());
        Assert.Equal(eid, Play.Saved().listInventLines[0].equitmentId);
        Play.NoExceptions();
    }

    // J12
    [Fact]
    public void ResearchTakesItsCostAndUnlocksTheItem() {
        Play.TownWithoutTutorial();
        Play.SetLevel("mine", 1);
        Play.SetLevel("workshop", 1);
        Give(100);
        var line = GameData.main.listInventLines[0];
        line.equitmentId = "火把";
        line.num = 1;
        var cost = EquipmentHelper.GetEquipmentData("火把").dictInventRes;
        Play.Run("tap building_workshop");
        Play.Run("frames 2");
        Play.Run("call WorkLineItem.StartWorkLine");
        Play.Run("frames 1");
        // Starting the research takes its gold cost and each resource in dictInventRes; each
        // resource goes from 100 to 100 minus its cost.
        Assert.Equal(5000 - GameHelper.GetInventCost("火把"), GameData.main.money);
        foreach (var r in cost) Assert.Equal(100 - r.Value, Res(r.Key));
        Assert.Contains("goTextStatus: 研究中", Play.Screen());
        Assert.True(Play.Saved().listInventLines[0].startTime >= 0);

        // Moving the start back by the whole duration makes the next frame see the research as
        // finished. The click then collects it.
        line.startTime -= line.totalTime;
        Play.Run("frames 1");
        Play.Run("click WorkLineItem");
        Play.Run("frames 2");
        Assert.Contains("goText: 可以制造火把了", Play.Screen());
        Assert.Contains("火把", GameData.main.listEquipmentInvented);
        Assert.Contains("火把", Play.Saved().listEquipmentInvented);
        // Collecting the research unlocks the item and empties the line, which returns to 空闲中.
        Assert.Equal("", line.equitmentId);
        Assert.Contains("goTextStatus: 空闲中", Play.Screen());
        Play.NoExceptions();
    }

    // J11: an item on one line leaves the list of the other
    [Fact]
    public void AnItemInResearchIsNotOfferedToTheOtherLine() {
        Play.TownWithoutTutorial();
        Play.SetLevel("mine", 1);
        // Workshop level 7 gives two research lines.
        Play.SetLevel("workshop", 7);
        Assert.Equal(2, GameData.main.listInventLines.Count);
        GameData.main.listInventLines[0].equitmentId = "火把";
        GameData.main.listInventLines[0].num = 1;
        Play.Run("tap building_workshop");
        Play.Run("frames 2");
        // The second line's list leaves out 火把, which the first line already holds.
        Play.Run("click WorkLineItem#1");
        Play.Run("frames 5");
        var screen = Play.Screen();
        Assert.Contains("goTextName: 回城卷轴", screen);
        Assert.DoesNotContain("goTextName: 火把", screen);
        Play.NoExceptions();
    }

    // J13
    [Fact]
    public void ProductionPicksAProductAndAQuantity() {
        Play.TownWithoutTutorial();
        Play.SetLevel("workshop", 1);
        Play.SetLevel("weapon", 1);
        Give(100);
        Play.Run("tap building_weapon");
        Play.Run("frames 2");
        Play.Run("click WorkLineItem");
        string eid = ClickFirstRow();
        Assert.True(DialogSelectProduceNum.main.isShow);
        Assert.Contains("goTextNum: 1", Play.Screen());
        // At most min(600 s line time / 40 s a unit, 5+2×1 jobs) = 7.
        Play.Run("call DialogSelectProduceNum.AddNum 100");
        Play.Run("frames 1");
        Assert.Contains("goTextNum: 7", Play.Screen());
        Play.Run("call DialogSelectProduceNum.AddNum -100");
        // AddNum -100 brings the count back to 1 and AddNum 2 raises it to 3. Three units at 40
        // seconds each take 120 seconds, shown as 00:02:00.
        Play.Run("call DialogSelectProduceNum.AddNum 2");
        Play.Run("frames 1");
        Assert.Contains("goTextTime: 00:02:00", Play.Screen());
        Play.Run("call DialogSelectProduceNum.Confirm");
        Play.Run("frames 2");
        var line = GameData.main.listProduceLinesWeapon[0];
        Assert.Equal(eid, line.equitmentId);
        Assert.Equal(3, line.num);
        Assert.False(DialogSelectEquipmentDetail.main.isShow);
        Assert.Contains("goTextWorkContent: " + EquipmentHelper.GetEquipmentData(eid).name + "x3", Play.Screen());
        Assert.Equal(3, Play.Saved().listProduceLinesWeapon[0].num);
        Play.NoExceptions();
    }

    // J14
    [Fact]
    public void ProductionTakesResourcesAndStoresTheItems() {
        Play.TownWithoutTutorial();
        Play.SetLevel("workshop", 1);
        Play.SetLevel("weapon", 1);
        Give(100);
        var line = GameData.main.listProduceLinesWeapon[0];
        line.equitmentId = "木剑";
        line.num = 3;
        // GetProduceRes scales the cost to three units, so each resource ends at 100 minus that
        // total.
        var cost = GameHelper.GetProduceRes("木剑", 3);
        Play.Run("tap building_weapon");
        Play.Run("frames 2");
        Play.Run("call WorkLineItem.StartWorkLine");
        Play.Run("frames 1");
        foreach (var r in cost) Assert.Equal(100 - r.Value, Res(r.Key));
        // Three units at 40 seconds each make a 120-second run.
        Assert.Equal(120, line.totalTime);
        Assert.Contains("goTextStatus: 生产中", Play.Screen());

        line.startTime -= line.totalTime;
        Play.Run("frames 1");
        Play.Run("click WorkLineItem");
        Play.Run("frames 2");
        var screen = Play.Screen();
        Assert.Contains("goTextInfo: 生产完成", screen);
        Assert.Contains("goTextName: 木剑", screen);
        // Stored equipment keys carry the item id before the first dash, so all variants of 木剑 add
        // up to the 3 made.
        Assert.Equal(3, GameData.dictEquipment.Where(e => e.Key.Split('-')[0] == "木剑").Sum(e => e.Value));
        // Each production log entry holds its count after the colon, and the counts add up to 3.
        Assert.Equal(3, GameData.main.listEquipmentProduceLogs.Sum(l => int.Parse(l.Split(':')[1])));
        Assert.Contains("木剑", Play.Saved().strEquipment);
        // The line keeps its order, ready to run again.
        Assert.Contains("goTextWorkContent: 木剑x3", screen);
        Play.NoExceptions();
    }

    // J15: half of the production cost comes back, rounded up
    [Fact]
    public void CancellingProductionReturnsHalfTheCostRoundedUp() {
        Play.TownWithoutTutorial();
        Play.SetLevel("workshop", 1);
        Play.SetLevel("grocery", 1);
        Give(100);
        var line = GameData.main.listProduceLinesGrocery[0];
        line.equitmentId = "治疗药1";
        line.num = 3;
        var cost = GameHelper.GetProduceRes("治疗药1", 3);
        // At least one cost is odd, so the rounding up of the refund is actually tested.
        Assert.Contains(cost.Values, v => v % 2 == 1);
        Play.Run("tap building_grocery");
        Play.Run("frames 2");
        Play.Run("call WorkLineItem.StartWorkLine");
        Play.Run("frames 1");
        Play.Run("call WorkLineItem.AskCancel");
        Play.Run("frames 1");
        Assert.Contains("goText: 是否要取消正在进行中的任务?", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 1");
        // The refund is half of each cost, rounded up. For a cost of 5 it is (5+1)/2 = 3, so the
        // resource ends at 100-5+3 = 98.
        foreach (var r in cost) Assert.Equal(100 - r.Value + (r.Value + 1) / 2, Res(r.Key));
        // The stopped line keeps its order, so the next AskCancel on it takes the path for an
        // order that has not started.
        Assert.Equal(-1, line.startTime);
        Assert.Equal(-1, Play.Saved().listProduceLinesGrocery[0].startTime);
        Assert.Contains("goTextWorkContent: 治疗药1x3", Play.Screen());

        // A chosen order that has not started is dropped at once, with no question.
        Play.Run("call WorkLineItem.AskCancel");
        Play.Run("frames 1");
        Assert.Equal("", line.equitmentId);
        Assert.False(DialogConfirm.main.isShow);
        Play.NoExceptions();
    }

    // J15: a research gives back half of one unit's resources, rounded up, and no gold
    [Fact]
    public void CancellingResearchReturnsHalfTheResourcesAndNoGold() {
        Play.TownWithoutTutorial();
        Play.SetLevel("mine", 1);
        Play.SetLevel("workshop", 1);
        Give(100);
        var line = GameData.main.listInventLines[0];
        line.equitmentId = "火把";
        line.num = 1;
        var cost = GameHelper.GetInventRes("火把");
        Play.Run("tap building_workshop");
        Play.Run("frames 2");
        Play.Run("call WorkLineItem.StartWorkLine");
        Play.Run("frames 1");
        Play.Run("call WorkLineItem.AskCancel");
        Play.Run("call DialogConfirm.ClickYes");
        // The refund is the same half rounded up, over the resources of a single unit.
        foreach (var r in cost) Assert.Equal(100 - r.Value + (r.Value + 1) / 2, Res(r.Key));
        // The research gold stays spent.
        Assert.Equal(5000 - GameHelper.GetInventCost("火把"), GameData.main.money);
        Assert.Equal(-1, line.startTime);
        Play.NoExceptions();
    }

    // J16
    [Fact]
    public void AProductionLineUpgradesAndIsCollected() {
        Play.TownWithoutTutorial();
        Play.SetLevel("workshop", 1);
        Play.SetLevel("weapon", 1);
        var line = GameData.main.listProduceLinesWeapon[0];
        Play.Run("tap building_weapon");
        Play.Run("frames 2");
        // The line upgrade costs 200 gold, so 5000 drops to 4800, and it raises the line's maximum
        // cycle to 00:20:00.
        Assert.Contains("goTextUpgradeMoney: 200", Play.Screen());
        Play.Run("call WorkLineItem.Upgrade");
        Play.Run("frames 1");
        var screen = Play.Screen();
        Assert.Contains("goLabel: 最大周期", screen);
        Assert.Contains("goValueNew: 00:20:00", screen);
        Play.Run("call DialogUpgradeConfirm.ClickYes");
        Play.Run("frames 1");
        Assert.Equal(4800, GameData.main.money);
        Assert.True(line.bUpgrading);
        Assert.Contains("goTextStatus: 升级中", Play.Screen());
        Assert.True(Play.Saved().listProduceLinesWeapon[0].bUpgrading);

        // The line upgrade runs on the line's own timer, so moving startTime back finishes it the
        // same way as a job.
        line.startTime -= line.totalTime;
        Play.Run("frames 1");
        Assert.Contains("goTextFinish: 升级完成", Play.Screen());
        Play.Run("click WorkLineItem");
        Play.Run("frames 2");
        Assert.Equal(2, line.level);
        Assert.False(line.bUpgrading);
        Assert.Equal(2, Play.Saved().listProduceLinesWeapon[0].level);
        Assert.Contains("goLevel: Lv.2", Play.Screen());
        Play.NoExceptions();
    }

    // J11–J16: what a line cannot pay for is refused silently
    [Fact]
    public void LinesRefuseSilentlyWhatCannotBePaid() {
        Play.TownWithoutTutorial();
        Play.SetLevel("mine", 1);
        Play.SetLevel("workshop", 1);
        Play.SetLevel("weapon", 1);
        // With 1 gold, picking the first research row leaves the list open and the line empty.
        GameData.main.money = 1;
        Play.Run("tap building_workshop");
        Play.Run("frames 2");
        Play.Run("click WorkLineItem");
        ClickFirstRow();
        Assert.True(DialogSelectEquipmentDetail.main.isShow);
        Assert.Equal("", GameData.main.listInventLines[0].equitmentId);
        Play.Run("call DialogSelectEquipmentDetail.Hide1");
        GameData.main.money = 5000;
        // Gold is restored but no resources were given, so StartWorkLine takes nothing and leaves
        // startTime at -1.
        GameData.main.listInventLines[0].equitmentId = "火把";
        Play.Run("frames 1");
        Play.Run("call WorkLineItem.StartWorkLine");
        Assert.Equal(-1, GameData.main.listInventLines[0].startTime);
        Assert.Equal(5000, GameData.main.money);
        Play.Run("call GameMain.ClickUI town");

        Play.Run("tap building_weapon");
        Play.Run("frames 2");
        Play.Run("click WorkLineItem");
        ClickFirstRow();
        // Confirming a production with no resources keeps the quantity dialog open and assigns
        // nothing.
        Play.Run("call DialogSelectProduceNum.Confirm");
        Assert.True(DialogSelectProduceNum.main.isShow);
        Assert.Equal("", GameData.main.listProduceLinesWeapon[0].equitmentId);
        Play.Run("call GameMain.ClickUI town");

        GameData.main.money = 100;
        Play.Run("tap building_weapon");
        Play.Run("frames 2");
        // 100 gold is below the 200 line-upgrade cost, so no confirm opens.
        Play.Run("call WorkLineItem.Upgrade");
        Assert.False(DialogUpgradeConfirm.main.isShow);
        Play.NoExceptions();
    }

    // J10: a farm run takes 黑市券 but never an ad
    [Fact]
    public void AFarmRunIsSpedUpWithVouchersOnly() {
        Play.TownWithoutTutorial();
        GameData.main.listMajorBought.AddRange(Play.Starters);
        GameData.main.stageDone = 0;
        // A farm run that started now and lasts an hour, on stage 0.
        var farm = new FarmStatus { stageId = 0, timeStart = GameData.main.time, timeTotal = 3600 };
        GameData.main.listFarmStatus.Add(farm);
        Play.Run("call GameMain.ClickUI stage");
        Play.Run("frames 2");
        // Even with an ad marked ready, Click1 on a farm run shows its refusal text and cuts
        // nothing.
        GameMain.main.advReady = true;
        Play.Run("call StageButton.SpeedUp");
        Play.Run("frames 1");
        Assert.Contains("goText1: 无法使用广告加速扫荡", Play.Screen());
        Play.Run("call DialogSpeedUp.Click1");
        Assert.False(DialogAlert.main.isShow);
        Assert.Equal(0, farm.timeReduce);
        // Click3 clears the whole hour for 2 vouchers, taking the balance from 20 to 18, and
        // leaves no time on the run.
        Play.Run("call DialogSpeedUp.Click3");
        Assert.InRange(farm.timeReduce, 3600, 3602);
        Assert.Equal(18, GameData.main.moneyAdv);
        Assert.True(farm.GetLeftTime() <= 0);
        Play.NoExceptions();
    }
}
