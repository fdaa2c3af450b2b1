using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Stage select, forming a team, departing and farm runs (J27–J36).</summary>
public class TeamTests {
    /// <summary>The town with one free class of each type bought and stages up to stageDone cleared.</summary>
    static void Town(int stageDone = -1) {
        // Skips the tutorial so no guide dialogs cover the taps; stageDone -1 means no stage
        // cleared.
        Play.TownWithoutTutorial();
        GameData.main.listMajorBought.AddRange(Play.Starters);
        GameData.main.stageDone = stageDone;
    }

    /// <summary>Opens stage select, taps a stage card and one of its run types.</summary>
    static void Pick(int card, int option) {
        Play.Run("call GameMain.ClickUI stage");
        Play.Run("frames 1");
        Play.Run("click StageButton#" + card);
        Play.Run("call DialogSelectItem#" + option + ".Click");
        // The guide shows only on the first pick; hiding it keeps later calls from landing on it.
        if (DialogGuide.main.isShow) Play.Run("call DialogGuide.Hide");
        Play.Run("frames 1");
    }

    /// <summary>Pays, waits until at least four heroes came, and ends recruiting.</summary>
    static void Recruit() {
        Play.Run("call DialogFormTeam.FormTeam");
        // 620 frames bring at least four heroes; recruiting goes on until it is stopped.
        Play.Run("frames 620");
        Play.Run("call DialogFormTeam.StopCallMember");
    }

    static void PickFour() {
        // Each clicked card takes the next free team slot, so the four cards fill slots 0 to 3 in
        // order.
        for (int i = 0; i < 4; i++) Play.Run("click HeroInfoCtrl#" + i);
        Play.Run("frames 1");
    }

    /// <summary>Taps the consumable slot of a card; gives the slot's index.</summary>
    static int TapConsumableSlot(HeroInfoCtrl card) {
        // The slot's place in the class's slot list is also the index of its control under
        // goEquipContainer; the two orders must match.
        int slot = card.hero.GetMajorData().listEquipmentSlots.IndexOf("消耗品");
        var ctrl = card.goEquipContainer.transform.GetChild(slot).GetComponent<EquipmentSlotCtrl>();
        Play.Run("call " + Play.Which<EquipmentSlotCtrl>(s => s == ctrl) + ".Click");
        Play.Run("frames 2");
        return slot;
    }

    /// <summary>Taps the row of that item in the gear list.</summary>
    static void Choose(string eid) {
        // Rows without a callback are listed but cannot be picked, so only a row with cb set is
        // clicked.
        Play.Run("click " + Play.Which<DialogSelectEquipmentDetailItem>(d => d.eid == eid && d.cb != null));
    }

    [Fact]
    public void StageSelectOpensOnlyWithAnUnlockedClassOfEachType() {
        Play.Town();
        Play.Run("call DialogConfirm.ClickNo");
        // These four do not cover all four types the alert names; 见习猎人 completes the set below.
        GameData.main.listMajorBought.AddRange(new[] { "见习骑士", "见习牧师", "见习剑士", "法师" });
        Play.Run("call GameMain.ClickUI stage");
        Assert.Contains("请在职业公会解锁足够种类的职业再开始冒险（坦克 治疗 近战 远程各1种）", Play.Screen());
        Assert.False(DialogSelectStage.main.isShow);

        Play.Run("call DialogAlert.Hide");
        GameData.main.listMajorBought.Add("见习猎人");
        Play.Run("call GameMain.ClickUI stage");
        Play.Run("frames 1");
        var screen = Play.Screen();
        Assert.Contains("goTextStageNameDetail: 幽静草原 1", screen);
        Assert.Contains("goTextTime: 开荒", screen);
        Assert.Contains("扫荡队伍:0/1", screen);
        // At this progress the switch to the special page is hidden.
        Assert.False(DialogSelectStage.main.goButtonSwitch.activeSelf);
        Play.NoExceptions();
    }

    [Fact]
    public void ChaptersStopAtTheFourthAndTheSpecialPageHoldsTheEndlessStage() {
        Town(9);
        Play.Run("call GameMain.ClickUI stage");
        // The page opens on the next stage to clear: stageDone 9 gives stage 10.
        Assert.Equal(10, Play.Live<StageButton>().stageId);
        // There is no fifth chapter; the pick stops at the fourth, whose first stage is 30.
        Play.Run("call DialogSelectStage.SelectBigStage 5");
        Assert.Equal(30, Play.Live<StageButton>().stageId);
        Play.Run("call DialogSelectStage.SwitchPage");
        Play.Run("frames 1");
        // 9999 is the endless stage on the special page.
        Assert.Equal(9999, Play.Live<StageButton>().stageId);
        Assert.Contains("goTextStageNameDetail: 混沌枢纽", Play.Screen());
        Assert.Contains("goButtonSwitchText: 主线", Play.Screen());
        Play.Run("click StageButton");
        Play.Run("frames 1");
        Assert.Contains("goText: 挑战混沌枢纽", Play.Screen());
        Play.NoExceptions();
    }

    [Fact]
    public void StageCardOffersTheRunTypesOfItsProgress() {
        Town(0);
        Play.Run("call GameMain.ClickUI stage");
        Play.Run("frames 1");
        // Stage 2 lies past the next stage to clear, so its card does not open.
        Play.Run("click StageButton#2");
        Assert.False(DialogSelect.main.isShow);
        Play.Run("click StageButton#1");
        Play.Run("frames 1");
        Assert.Contains("goText: 组建开荒队", Play.Screen());
        // Buying a clear with vouchers needs full fame.
        Assert.DoesNotContain("招募代打", Play.Screen());
        Play.Run("call DialogSelect.Hide");
        GameData.main.fame = GameHelper.GetFameMax();
        Play.Run("click StageButton#1");
        Play.Run("frames 1");
        Assert.Contains("goText: 招募代打(12黑市券)", Play.Screen());
        Play.Run("call DialogSelect.Hide");
        // Any running farm fills the single farm team slot, even on another stage, so stage 0
        // loses its 扫荡 option.
        GameData.main.listFarmStatus.Add(new FarmStatus { stageId = 5, timeStart = GameData.main.time, timeTotal = 3600 });
        Play.Run("click StageButton#0");
        Play.Run("frames 1");
        Assert.DoesNotContain("goText: 扫荡", Play.Screen());
        Play.Run("call DialogSelect.Hide");
        GameData.main.listFarmStatus.Clear();
        Play.Run("click StageButton#0");
        Play.Run("frames 1");
        Assert.Contains("goText: 组建便当队", Play.Screen());
        Assert.Contains("goText: 扫荡", Play.Screen());

        // The first team formed shows the guide once and records that in guide_formteam.
        Play.Run("call DialogSelectItem#0.Click");
        Play.Run("frames 1");
        Assert.True(DialogGuide.main.isShow);
        Assert.Equal(1, GameData.GetFlag("guide_formteam"));
        Assert.Contains("goTextTeamName: \"幽静草原 1\"便当小队", Play.Screen());
        Assert.False(DialogSelectStage.main.gameObject.activeSelf);
        Play.NoExceptions();
    }

    [Fact]
    public void VouchersClearTheNextStage() {
        Town();
        GameData.main.fame = GameHelper.GetFameMax();
        Pick(0, 1);
        Assert.Contains("是否花费12黑市券自动开荒此关\\n这样不会获得战利品", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        // stageDone goes from -1 to 0, 12 vouchers leave 20 - 12 = 8, and the whole fame is spent.
        Assert.Equal(0, GameData.main.stageDone);
        Assert.Equal(8, GameData.main.moneyAdv);
        Assert.Equal(0, GameData.main.fame);
        Play.NoExceptions();
    }

    [Fact]
    public void TheTenthStageOfAChapterCostsThreefoldAndShortVouchersAreRefused() {
        Town(8);
        GameData.main.fame = GameHelper.GetFameMax();
        Pick(9, 1);
        // 72 vouchers is more than the 20 held, so yes is refused and nothing changes.
        Assert.Contains("是否花费72黑市券", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        Assert.Contains("goText: 黑市券不够", Play.Screen());
        Assert.Equal(8, GameData.main.stageDone);
        Assert.Equal(20, GameData.main.moneyAdv);
        Play.NoExceptions();
    }

    [Fact]
    public void RecruitingPaysSavesAndBringsHeroesOverTime() {
        Town(4);
        Pick(5, 0);
        Assert.Contains("goButtonFormTeamText: 550", Play.Screen());
        Play.Run("call DialogFormTeam.FormTeam");
        // 5000 - 550 = 4450, written to the save before any hero arrives.
        Assert.Equal(4450, GameData.main.money);
        Assert.Equal(4450, Play.Saved().money);
        Play.Run("frames 620");
        Assert.True(Engine.Find<HeroInfoCtrl>().Count >= 4);
        Assert.Contains("goTextLevel: Lv.1", Play.Screen());
        // Go stays hidden while heroes are still coming.
        Assert.False(DialogFormTeam.main.goButtonGo.activeSelf);
        Play.Run("call DialogFormTeam.StopCallMember");
        Play.Run("frames 1");
        Assert.True(DialogFormTeam.main.goButtonGo.activeSelf);
        Play.NoExceptions();
    }

    [Fact]
    public void ShortOfMoneyRecruitingAndReplacingAreRefused() {
        Town(4);
        GameData.main.money = 100;
        Pick(5, 0);
        // 100 is short of the 550 fee: no charge and no heroes, even after 200 frames.
        Play.Run("call DialogFormTeam.FormTeam");
        Assert.Contains("goText: 钱不够", Play.Screen());
        Play.Run("call DialogAlert.Hide");
        Play.Run("frames 200");
        Assert.Empty(Engine.Find<HeroInfoCtrl>());
        Assert.Equal(100, GameData.main.money);

        // 560 - 550 leaves 10, short of the 30 this replace costs.
        GameData.main.money = 560;
        Recruit();
        var hero = Play.Live<HeroInfoCtrl>().hero;
        Play.Run("call HeroInfoCtrl#0.Refresh");
        Assert.Contains("替换冒险者需要花费30金币", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        Assert.Contains("goText: 没有足够的金钱", Play.Screen());
        Play.Run("frames 1");
        Assert.Same(hero, Play.Live<HeroInfoCtrl>().hero);
        Assert.Equal(10, GameData.main.money);
        Play.NoExceptions();
    }

    [Fact]
    public void LongPressThenReplaceBringsANewHeroAndFreesItsSlot() {
        Town();
        Pick(0, 0);
        Recruit();
        // A click alone puts the card's hero in image slot 0.
        Play.Run("click HeroInfoCtrl#1");
        Play.Run("frames 1");
        var card = Play.Live<HeroInfoCtrl>(1);
        var hero = card.hero;
        Assert.Same(hero, Play.Live<HeroImageCtrl>(0).hero);
        // While the press is held the buttons stay hidden; 40 frames make it a long press, and the
        // click after it shows them.
        Play.Run("down HeroInfoCtrl#1");
        Assert.False(card.goButtons.activeSelf);
        Play.Run("frames 40");
        Play.Run("up HeroInfoCtrl#1");
        Play.Run("click HeroInfoCtrl#1");
        Assert.True(card.goButtons.activeSelf);
        Play.Run("call HeroInfoCtrl#1.Refresh");
        Assert.Contains("替换冒险者需要花费5金币", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 1");
        // The new hero is not in the team, so slot 0 is freed.
        Assert.NotSame(hero, card.hero);
        Assert.Null(Play.Live<HeroImageCtrl>(0).hero);
        // Recruiting for stage 0 costs nothing, so only the replace fee comes off: 5000 - 5 =
        // 4995.
        Assert.Equal(4995, GameData.main.money);
        Play.Run("call HeroInfoCtrl#1.Refresh");
        // The fee rises with each replace: 5, then 20.
        Assert.Contains("替换冒险者需要花费20金币", Play.Screen());
        Play.NoExceptions();
    }

    [Fact]
    public void HeroCardsFillSwapAndLeaveTeamSlots() {
        Town();
        Pick(0, 0);
        Recruit();
        PickFour();
        var heroes = Enumerable.Range(0, 4).Select(i => Play.Live<HeroInfoCtrl>(i).hero).ToList();
        Assert.Equal(heroes, Enumerable.Range(0, 4).Select(i => Play.Live<HeroImageCtrl>(i).hero));
        // Tapping a filled image slot and then a card swaps the two heroes between slots 0 and 3.
        Play.Run("click HeroImageCtrl#0");
        Play.Run("click HeroInfoCtrl#3");
        Play.Run("frames 1");
        Assert.Same(heroes[3], Play.Live<HeroImageCtrl>(0).hero);
        Assert.Same(heroes[0], Play.Live<HeroImageCtrl>(3).hero);
        // Clicking a card whose hero is in the team takes that hero out.
        Play.Run("click HeroInfoCtrl#3");
        Play.Run("frames 1");
        Assert.Null(Play.Live<HeroImageCtrl>(0).hero);
        // Two taps on the same image slot empty it.
        Play.Run("click HeroImageCtrl#3");
        Play.Run("click HeroImageCtrl#3");
        Play.Run("frames 1");
        Assert.Null(Play.Live<HeroImageCtrl>(3).hero);
        // With empty slots Go is refused silently: no confirm and no scene change.
        Play.Run("call DialogFormTeam.Go");
        Assert.False(DialogConfirm.main.isShow);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Play.NoExceptions();
    }

    [Fact]
    public void GearIsTakenFromStorageAndPutBack() {
        Town();
        GameHelper.StoreEquipment("治疗药1", 1);
        Pick(0, 0);
        Recruit();
        PickFour();
        var card = Play.Live<HeroInfoCtrl>();
        // Equipping takes the one stored 治疗药1, leaving 0; unequipping sets the slot to "" and
        // returns it to storage.
        int slot = TapConsumableSlot(card);
        Assert.Contains("goTextName: 治疗药1", Play.Screen());
        Choose("治疗药1");
        Play.Run("frames 1");
        Assert.Equal("治疗药1", card.hero.listEquipments[slot]);
        Assert.Equal(0, GameData.dictEquipment["治疗药1"]);
        Assert.True(DialogFormTeam.main.gameObject.activeSelf);
        Assert.Contains("goTextEquipType: 治疗药1", Play.Screen());

        TapConsumableSlot(card);
        Play.Run("call DialogChangeEquipment.UnEquip");
        Assert.Equal("", card.hero.listEquipments[slot]);
        Assert.Equal(1, GameData.dictEquipment["治疗药1"]);
        Play.NoExceptions();
    }

    [Fact]
    public void AFirstClearTeamPaysFameAndLoadsTheBattleWithTheTeam() {
        Town();
        GameData.main.fame = 30;
        Pick(0, 0);
        Recruit();
        PickFour();
        var team = Enumerable.Range(0, 4).Select(i => Play.Live<HeroImageCtrl>(i).hero).ToList();
        Play.Run("call DialogFormTeam.Go");
        // Heroes without full gear bring up this warning; yes departs anyway.
        Assert.Contains("goText: 发现没穿全装备的冒险者 仍然要出发么?", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        // 30 - 25 = 5 fame, saved at once; the 25 goes on to the battle as fameChange.
        Assert.Equal(5, GameData.main.fame);
        Assert.Equal(5, Play.Saved().fame);
        Play.Run("frames 1");
        Assert.Equal("BattleScene", SceneManager.GetActiveScene().name);
        // The team reaches the battle in slot order.
        Assert.Equal(team, SceneTransfer.listHerosInTeam);
        Assert.Equal(0, SceneTransfer.stageId);
        Assert.Equal(25, SceneTransfer.fameChange);
        Play.NoExceptions();
    }

    [Fact]
    public void AFarmTeamStartsARunInsteadOfABattle() {
        Town(0);
        GameData.main.fame = 30;
        Pick(0, 1);
        Play.Run("call DialogFormTeam.FormTeam");
        Play.Run("frames 310");
        PickFour();
        Play.Run("call DialogFormTeam.Go");
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 1");
        // A farm team stays in town, spends no fame and starts a 3600 s run.
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        var run = Assert.Single(GameData.main.listFarmStatus);
        Assert.Equal(0, run.stageId);
        Assert.Equal(3600, run.timeTotal);
        Assert.Single(Play.Saved().listFarmStatus);
        Assert.Equal(30, GameData.main.fame);
        Assert.Contains("goTextStageStatus: 扫荡中", Play.Screen());
        Assert.Contains("扫荡队伍:1/1", Play.Screen());
        Play.NoExceptions();
    }

    [Fact]
    public void AbandoningUndoesGearAndRefundsHalfOnlyOnTheEndlessStage() {
        Town(4);
        Pick(5, 0);
        Play.Run("call DialogFormTeam.FormTeam");
        // Disbanding on an ordinary stage returns nothing: the 550 stays paid.
        Play.Run("call DialogFormTeam.AskHide");
        Assert.Contains("正在组建的队伍将解散，确认返回么？", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        Assert.Equal(4450, GameData.main.money);
        Assert.DoesNotContain("返还了", Play.Screen());
        Assert.True(DialogSelectStage.main.gameObject.activeSelf);

        // stageDone 9 opens the special page and its endless stage.
        GameData.main.stageDone = 9;
        GameHelper.StoreEquipment("治疗药1", 1);
        Play.Run("call DialogSelectStage.SwitchPage");
        Play.Run("frames 1");
        Play.Run("click StageButton");
        Play.Run("call DialogSelectItem.Click");
        Recruit();
        // The endless team's fee is 4000: 4450 - 4000 = 450.
        Assert.Equal(450, GameData.main.money);
        PickFour();
        TapConsumableSlot(Play.Live<HeroInfoCtrl>());
        Choose("治疗药1");
        Assert.Equal(0, GameData.dictEquipment["治疗药1"]);
        Play.Run("call DialogFormTeam.AskHide");
        Play.Run("call DialogConfirm.ClickYes");
        // Disbanding here puts the gear back in storage and returns half the fee: 450 + 2000 =
        // 2450.
        Assert.Equal(1, GameData.dictEquipment["治疗药1"]);
        Assert.Equal(2450, GameData.main.money);
        Assert.Contains("goText: 返还了2K招募费", Play.Screen());
        Play.NoExceptions();
    }

    [Fact]
    public void AFinishedFarmRunPaysItsLootOnTapAndAStrongTeamBringsMore() {
        Town(0);
        GameData.main.listFarmStatus.Add(new FarmStatus { stageId = 0, timeStart = GameData.main.time, timeTotal = 3600 });
        Play.Run("call GameMain.ClickUI stage");
        Play.Run("frames 1");
        Play.Run("click StageButton#0");
        // An unfinished run ignores a tap on its card.
        Assert.False(DialogSelect.main.isShow);
        Assert.False(DialogGain.main.isShow);

        // 3601 s back puts the run one second past its 3600 s.
        GameData.main.listFarmStatus[0].timeStart -= 3601;
        Play.Run("frames 1");
        Assert.Contains("goTextTime: 扫荡完成", Play.Screen());
        double before = GameData.dictRes.Values.Sum();
        // The same seed both times makes the drops equal, so dropOffset 3 accounts for the whole
        // difference.
        UnityEngine.Random.InitState(7);
        Play.Run("click StageButton#0");
        Assert.Contains("goTextInfo: 扫荡完成，但是冒险者分走了一些战利品", Play.Screen());
        Assert.Empty(GameData.main.listFarmStatus);
        double gain = GameData.dictRes.Values.Sum() - before;
        Assert.True(gain > 0);

        Play.Run("call DialogGain.OK");
        GameData.main.listFarmStatus.Add(new FarmStatus { stageId = 0, timeStart = GameData.main.time - 3601, timeTotal = 3600, dropOffset = 3 });
        Play.Run("frames 1");
        before = GameData.dictRes.Values.Sum();
        UnityEngine.Random.InitState(7);
        Play.Run("click StageButton#0");
        Assert.Equal(gain + 3, GameData.dictRes.Values.Sum() - before);

        Play.Run("call DialogGain.OK");
        // With every resource at rare 3 the tap must still return within ten seconds.
        foreach (var id in ResHelper.GetAllDictDataKeys()) ResHelper.GetResData(id).rare = 3;
        GameData.main.listFarmStatus.Add(new FarmStatus { stageId = 0, timeStart = GameData.main.time - 3601, timeTotal = 3600, dropOffset = 3 });
        Play.Run("frames 1");
        Assert.True(System.Threading.Tasks.Task.Run(() => Play.Run("click StageButton#0")).Wait(10000));
        Assert.Empty(GameData.main.listFarmStatus);
        Play.NoExceptions();
    }
}
