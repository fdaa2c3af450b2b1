/*
 * Drives the battle scene end to end through the Play harness, checking game state and the screen
 * text that Play.Screen returns. Every test first calls Battle, which seeds Random with 7, builds
 * a four-hero team and loads the scene. The tests then tap floor blocks, press skill buttons or
 * call dialog methods by name, and every test ends with Play.NoExceptions. The helpers Free,
 * ClearFloor, ReachExit and WalkToAMonster choose tiles on the current stage's map, and Block
 * turns a tile into a tap target from the block's index among FloorBlock objects. All steps read
 * and write the shared statics GameData.main, Team.main, BattleMain.main, Stage.currentStage and
 * SceneTransfer, so where a test sets a value, before or after Battle, decides what the scene
 * sees.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The battle: start, tiles, skills, turns, loot, floors, win, defeat, retreat, endless mode, info (J48–J60).</summary>
public class BattleTests {
    /// <summary>Departs as DialogFormTeam.DoGo does: a tank, a healer, a melee and a ranged hero, then the battle scene.</summary>
    static void Battle(int stageId, Action<List<Hero>> before = null) {
        Play.Town();
        // Seeding comes after Play.Town and before the team and scene are generated, so heroes,
        // maps and rolls repeat from run to run; the exact counts that J48 checks rely on this.
        UnityEngine.Random.InitState(7);
        GameData.main.listMajorBought.AddRange(Play.Starters);
        // The first four generated heroes form the team, and GetRange throws if fewer than four
        // are generated.
        var team = GameHelper.GenHeros(stageId, DialogFormTeam.TeamType.kaihuang).GetRange(0, 4);
        // The callback runs after the team exists but before SceneTransfer and the scene read it.
        // J58 uses it to put a return scroll in a hero's last equipment slot, and J48 uses it to
        // set the endless record.
        before?.Invoke(team);
        SceneTransfer.listHerosInTeam = team;
        SceneTransfer.stageId = stageId;
        SceneTransfer.fameChange = 0;
        SceneManager.LoadScene("BattleScene");
        // 300 frames let the scene finish building the stage before anything is asserted.
        Play.Run("frames 300");
        // The guide and the alert are dismissed only if the start showed them, so later taps reach
        // the board.
        if (DialogGuide.main.isShow) Play.Run("call DialogGuide.Hide");
        if (DialogAlert.main.isShow) Play.Run("call DialogAlert.Hide");
    }

    /// <summary>
    /// The map is read afresh on each call, because Stage.currentStage changes when a new floor
    /// loads (J54).
    /// </summary>
    static List<MapData.MapUnit> Map() { return Stage.currentStage.mapData.listData; }

    /// <summary>The host's name of the tile's floor block, in the order the blocks were made.</summary>
    static string Block(MapData.MapUnit mu) { return "FloorBlock#" + Engine.Find<FloorBlock>().FindIndex(b => b.mapUnit == mu); }

    static void Tap(MapData.MapUnit mu) {
        Play.Run("tap " + Block(mu));
        // The 40 frames let the turn that the tap starts play out before the caller asserts.
        Play.Run("frames 40");
    }

    /// <summary>An empty, unwatched tile next to the explored ground.</summary>
    static MapData.MapUnit Free() {
        // In these tests, fogState 0 is unexplored, 1 borders explored ground and 2 is opened. A
        // watched tile cannot be opened (J49). First throws if no such tile exists.
        return Stage.currentStage.mapData.GetMapUnitMelee().First(m => m.fogState == 1 && !m.watch && m.monster == null && m.interaction == null);
    }

    /// <summary>Taps monsters in reach, else empty tiles, until no monster is left; monsters fall to one hit.</summary>
    static void ClearFloor() {
        // The loop runs at most 300 passes and stops as soon as no tile holds a monster. Each pass
        // sets every monster's hp to 1 again, so one hit kills.
        for (int i = 0; i < 300 && Map().Any(m => m.monster != null); i++) {
            foreach (var m in Map()) if (m.monster != null) m.monster.hp = 1;
            var melee = Stage.currentStage.mapData.GetMapUnitMelee();
            // The fallback order is a monster in reach, then an empty unwatched tile to widen
            // reach, then any unwatched tile whose interaction is not the exit. Every tile that
            // reaches the third test has an interaction, because the second test found none
            // without one, so the exit is never triggered.
            Tap(melee.FirstOrDefault(m => m.monster != null) ?? melee.FirstOrDefault(m => m.fogState == 1 && !m.watch && m.interaction == null)
                ?? melee.First(m => m.fogState == 1 && !m.watch && m.interaction.interactionId != "出口"));
        }
    }

    /// <summary>
    /// First throws if the map has no exit.
    /// </summary>
    static MapData.MapUnit Exit() { return Map().First(m => m.interaction?.interactionId == "出口"); }

    /// <summary>Opens the empty tiles nearest to the exit until it is in reach.</summary>
    static MapData.MapUnit ReachExit() {
        var exit = Exit();
        // The loop runs at most 100 taps. Each tap picks the empty unwatched bordering tile
        // nearest the exit by Manhattan distance. With the exit at (5,5), the tiles (2,5) and
        // (4,3) both score 3, and the stable OrderBy keeps whichever comes first in the melee
        // list.
        for (int i = 0; i < 100 && !Stage.currentStage.mapData.GetMapUnitMelee().Contains(exit); i++)
            Tap(Stage.currentStage.mapData.GetMapUnitMelee().Where(m => m.fogState == 1 && !m.watch && m.monster == null && m.interaction == null)
                .OrderBy(m => Math.Abs(m.x - exit.x) + Math.Abs(m.y - exit.y)).First());
        return exit;
    }

    [Fact]
    public void J48_DepartureBuildsTheTeamAndTheFloorsOfTheStage() {
        Battle(4);
        Assert.Same(SceneTransfer.listHerosInTeam, Team.main.listHeros);
        Assert.Equal(Team.main.GetHpMax(), Team.main.hp);
        Assert.Equal(100, Team.main.food);
        // Stage 4 is expected to hold two floors, "4" and "4_2".
        Assert.Equal(new[] { "4", "4_2" }, BattleMain.main.listStageDatas.Select(s => s.id));
        // At the start exactly one tile is opened.
        Assert.Equal(1, Map().Count(m => m.fogState == 2));
        Assert.Equal(1, GameData.GetFlag("show_battle_guide"));
        var screen = Play.Screen();
        Assert.Contains("goTextFloor: 第1/2层", screen);
        Assert.Contains("goTextElite: 1个精英", screen);
        Assert.Contains("goTextMonster: 2个杂兵", screen);
        Assert.Contains("goTextSlideHp: 生命(100%)", screen);
        Play.NoExceptions();
    }

    [Fact]
    public void J48_EndlessModeStartsFiveFloorsBelowTheRecordOnARandomFloor() {
        // The record is set in the callback, so the scene reads 12. The test expects floorIndex 8,
        // shown as floor 9, and every monster at level 9.
        Battle(9999, team => GameData.main.stageInfinite = 12);
        Assert.True(BattleMain.main.isInfiniteStage);
        Assert.Equal(8, BattleMain.main.floorIndex);
        Assert.Contains("goTextFloor: 第9层", Play.Screen());
        var md = Stage.currentStage.mapData;
        // The endless floor is generated at random, so only ranges of width and height are
        // checked.
        Assert.InRange(md.width, 6, 9);
        Assert.InRange(md.height, 6, 12);
        Assert.Equal(1, Map().Count(m => m.interaction?.interactionId == "出口"));
        Assert.All(Map().Where(m => m.monster != null), m => Assert.Equal(9, m.monster.level));
        Assert.Equal(1, Stage.currentStage.bossCount);
        Play.NoExceptions();
    }

    [Fact]
    public void J49_TapsOpenTilesNextToExploredGroundAndAttackMonstersInReach() {
        Battle(0);
        var far = Map().First(m => m.fogState == 0 && m.monster == null);
        // A far tile (fogState 0) and the already opened tile are both tapped, and the asserts
        // after them show that neither changes fog or costs food.
        Tap(far);
        Tap(Map().First(m => m.fogState == 2));
        Assert.Equal(0, far.fogState);
        Assert.Equal(100, Team.main.food);

        var tile = Free();
        // Opening a bordering tile sets it to 2, lifts all its neighbours out of fogState 0 and
        // spends food.
        Tap(tile);
        Assert.Equal(2, tile.fogState);
        Assert.All(Stage.currentStage.mapData.GetNeighborMapUnits(tile), m => Assert.NotEqual(0, m.fogState));
        Assert.True(Team.main.food < 100);

        WalkToAMonster();
        var mu = Stage.currentStage.mapData.GetMapUnitMelee().First(m => m.monster != null);
        var monster = mu.monster;
        int hp = monster.hp;
        Assert.Contains("goHp: " + hp, Play.Screen());
        var watched = Map().First(m => m.watch && m.fogState == 1 && m.monster == null);
        // A tile that a monster watches stays at fogState 1 when tapped.
        Tap(watched);
        Assert.Equal(1, watched.fogState);
        Tap(mu);
        // The hit may kill the monster, which clears mu.monster, so either outcome passes.
        Assert.True(monster.hp < hp || mu.monster == null);
        Play.NoExceptions();
    }

    static void WalkToAMonster() {
        for (int i = 0; i < 100 && !Stage.currentStage.mapData.GetMapUnitMelee().Any(m => m.monster != null); i++) Tap(Free());
    }

    [Fact]
    public void J49_TrapsHurtCampsRefillAndABoxOpensOnlyWithNothingUnknownBesideIt() {
        Battle(0);
        var trap = Free();
        // The interaction is put on the tile after the scene has been built, so it replaces an
        // empty tile's nothing.
        trap.interaction = new Interaction { interactionId = "陷阱" };
        Tap(trap);
        Assert.Equal(Interaction.InteractionState.afterinter, trap.interaction.interactionState);
        Assert.Contains("prefabFlyText(Clone): -2", Play.Screen());
        Assert.True(Team.main.san <= 95);

        var camp = Free();
        camp.interaction = new Interaction { interactionId = "废弃的营地" };
        // Setting hp to 1 first makes the camp's refill to GetHpMax visible.
        Team.main.hp = 1;
        Tap(camp);
        Assert.Equal(100, Team.main.san);
        Assert.Equal(Team.main.GetHpMax(), Team.main.hp);

        // The box tile must have an unexplored empty neighbour, so that a monster can be hidden
        // next to it.
        var box = Stage.currentStage.mapData.GetMapUnitMelee().First(m => m.fogState == 1 && !m.watch && m.monster == null && m.interaction == null
            && Stage.currentStage.mapData.GetNeighborMapUnits(m).Any(n => n.fogState == 0 && n.monster == null && n.interaction == null));
        box.interaction = new Interaction { interactionId = "普通的箱子" };
        var beside = Stage.currentStage.mapData.GetNeighborMapUnits(box).First(n => n.fogState == 0 && n.monster == null && n.interaction == null);
        beside.monster = new Monster { monsterId = "骷髅弓手", level = 1 };
        beside.monster.MakeFull();
        // With an unknown monster beside the box, the test expects the box to stay closed and give
        // no loot.
        Tap(box);
        Assert.Equal(Interaction.InteractionState.beforeinter, box.interaction.interactionState);
        Assert.Empty(SceneTransfer.dictItemsTakeBack);
        beside.monster = null;
        // Math.Max(1, n.fogState) raises each fogState 0 neighbour to 1 and leaves 1 and 2 as they
        // are, so nothing unknown stays beside the box.
        foreach (var n in Stage.currentStage.mapData.GetNeighborMapUnits(box)) n.fogState = Math.Max(1, n.fogState);
        Tap(box);
        Assert.Equal(Interaction.InteractionState.afterinter, box.interaction.interactionState);
        Assert.NotEmpty(SceneTransfer.dictItemsTakeBack);
        Play.NoExceptions();
    }

    [Fact]
    public void J50_HoldingATileShowsTheMonsterOrTheInteractionAndADragPans() {
        Battle(0);
        WalkToAMonster();
        var mu = Stage.currentStage.mapData.GetMapUnitMelee().First(m => m.monster != null);
        // "press" holds the block for the given number of frames. 40 frames open the monster
        // detail, while 10 frames (350) do not.
        Play.Run("press " + Block(mu) + " 40");
        Assert.Contains("goTextName: " + mu.monster.GetMonsterData().name, Play.Screen());
        Assert.Contains("goTextLevel: Lv.1", Play.Screen());
        Play.Run("call DialogMonsterDetail.Hide");
        Play.Run("press " + Block(mu) + " 10");
        Assert.False(DialogMonsterDetail.main.isShow);
        Play.Run("frames 40");

        var trap = Free();
        trap.interaction = new Interaction { interactionId = "陷阱" };
        Play.Run("press " + Block(trap) + " 40");
        // Holding a trap opens no interaction dialog. Holding the closed exit (359) does open one.
        Assert.False(DialogInteractionDialog.main.isShow);
        var exit = ReachExit();
        Play.Run("press " + Block(exit) + " 40");
        Assert.Contains("goTextDetail: 消灭足够的敌人后出口才会打开", Play.Screen());
        Play.Run("call DialogInteractionDialog.Hide");

        float x = Camera.main.transform.position.x;
        // The press lasts 5 frames and drags -100 px on x. The test expects the camera to move +1
        // unit, to 3 decimals, with no dialog, so 100 px pans 1 unit against the drag.
        Play.Run("press " + Block(exit) + " 5 -100 0");
        Assert.Equal(x + 1, Camera.main.transform.position.x, 3);
        Assert.False(DialogInteractionDialog.main.isShow);
        Play.NoExceptions();
    }

    static string Button(string skill) {
        // A skill that no button holds gives "SkillButton#-1".
        return "SkillButton#" + Engine.Find<SkillButton>().FindIndex(b => b.skill.skillId == skill);
    }

    [Fact]
    public void J51_ASkillWithNoTargetCastsOnTheSecondPressAndHealsTheTeam() {
        Battle(0);
        var healer = Team.main.listHeros.First(h => h.Is(MajorHelper.MajorType.healer));
        Team.main.hp = 10;
        // The first click only shows a hint and leaves hp at 10. The second click casts.
        Play.Run("click " + Button("治疗术-1"));
        Assert.Contains("goText: 再次点击释放", Play.Screen());
        Assert.Equal(10, Team.main.hp);
        Play.Run("click " + Button("治疗术-1"));
        var skill = healer.listSkills[0];
        // The cast sets a cooldown of 2 and spends 4 mp.
        Assert.Equal(2, skill.leftCoolDown);
        Assert.Equal(healer.GetMpMax() - 4, healer.mp);
        int heal = 2 * healer.GetAtkm();
        // Either the plain heal or 1.5 times it is accepted. With atkm 10 the heal is 20, so hp is
        // 30 or 40.
        Assert.Contains(Team.main.hp, new[] { 10 + heal, 10 + (int)(heal * 1.5f) });
        Play.Run("frames 30");
        // After the cast, with the skill cooling down, another click shows no cast hint.
        Play.Run("click " + Button("治疗术-1"));
        Assert.False(CastSkillHint.main.gameObject.activeSelf);
        Play.NoExceptions();
    }

    [Fact]
    public void J51_AMeleeSkillAsksForATargetInReach() {
        Battle(0);
        WalkToAMonster();
        var mu = Stage.currentStage.mapData.GetMapUnitMelee().First(m => m.monster != null);
        var monster = mu.monster;
        var melee = Team.main.listHeros.First(h => h.Is(MajorHelper.MajorType.melee));
        // mp 3 is too little, since the cast spends 4 (414 expects 0 after it). leftCastTimes 0
        // also blocks the skill, and -1 lets it ask for a target.
        melee.mp = 3;
        Play.Run("click " + Button("重劈-1"));
        Assert.False(BattleMain.main.bSelectingTarget);
        melee.mp = 4;
        melee.listSkills[0].leftCastTimes = 0;
        Play.Run("click " + Button("重劈-1"));
        Assert.False(BattleMain.main.bSelectingTarget);
        melee.listSkills[0].leftCastTimes = -1;
        Play.Run("click " + Button("重劈-1"));
        Assert.Contains("goText: 请选择目标", Play.Screen());
        // The tile in reach is masked while a target is being chosen.
        Assert.True(mu.gameObject.GetComponent<FloorBlock>().showMask);
        int hp = monster.hp;
        Play.Run("tap " + Block(mu));
        Assert.Equal(0, melee.mp);
        Assert.Equal(2, melee.listSkills[0].leftCoolDown);
        // With atkp 8, value is (int)(1.25*8) = 10. With defp 5, share is 5/(5+5) = 0.5, so damage
        // of 5, or 10 with the share doubled, is accepted, with a floor of 1.
        int value = (int)(1.25f * melee.GetAtkp());
        float share = value / 2f / (value / 2f + monster.GetDefp());
        Assert.Contains(hp - monster.hp, new[] { Math.Max((int)(value * share), 1), Math.Max((int)(value * (2 * share)), 1) });
        Assert.False(BattleMain.main.bSelectingTarget);
        Play.NoExceptions();
    }

    [Fact]
    public void J52_TheTurnTicksBuffsLetsRangedMonstersShootAndDrainsFoodAndLight() {
        Battle(0);
        Team.main.AddBuff(new Buff { wordId = "中毒-20", lastTurns = 2 });
        // Every monster is removed, then one archer is placed on an unexplored tile raised to
        // fogState 1, so the only attack that turn comes from range.
        foreach (var m in Map()) m.monster = null;
        var archer = Map().First(m => m.fogState == 0 && m.monster == null && m.interaction == null);
        archer.monster = new Monster { monsterId = "骷髅弓手", level = 1 };
        archer.monster.MakeFull();
        archer.fogState = 1;
        int hp = Team.main.hp;
        Tap(Free());
        var screen = Play.Screen();
        Assert.Contains("prefabFlyText(Clone): -20", screen);
        // The turn also heals 2% of max hp, at least 1. With max hp 200 that is 4, so hp must end
        // below hp - 20 + 4 unless the archer missed.
        int heal = Math.Max(1, (int)(Team.main.GetHpMax() * 0.02f));
        Assert.True(Team.main.hp < hp - 20 + heal || screen.Contains("prefabFlyText(Clone): miss"));
        // One turn uses one of the poison's two turns, and the second tap (441) ends the buff.
        Assert.Equal(1, Team.main.listBuffs.Single().lastTurns);
        // Food and light each drop by the stage's per-turn cost, compared to 3 decimals.
        Assert.Equal(100 - Stage.currentStage.GetStageData().foodCostPerTurn, Team.main.food, 3);
        Assert.Equal(100 - Stage.currentStage.GetStageData().lightCostPerTurn, Team.main.light, 3);
        Tap(Free());
        Assert.Empty(Team.main.listBuffs);
        Play.NoExceptions();
    }

    [Fact]
    public void J52_FoodBelowZeroHurtsTheTeamByTheDeficit() {
        Battle(0);
        foreach (var m in Map()) m.monster = null;
        // With no monsters on the map, the only damage that turn is the 5 of the food deficit.
        Team.main.food = -5;
        int hp = Team.main.hp;
        Tap(Free());
        Assert.Equal(hp - 5, Team.main.hp);
        Assert.Equal(100 - Stage.currentStage.GetStageData().lightCostPerTurn, Team.main.light, 3);
        Play.NoExceptions();
    }

    [Fact]
    public void J53_KillsPayGoldAndTheLastOneSpawnsChestsAndOpensTheExit() {
        Battle(0);
        // Chests are counted before clearing, so only the new ones are measured.
        int boxes = Map().Count(m => m.interaction?.interactionId.Contains("箱") == true);
        ClearFloor();
        // The floor's kills are expected to pay 20 gold in all.
        Assert.Equal(2 * 10, SceneTransfer.moneyTakeBack);
        Assert.InRange(Map().Count(m => m.interaction?.interactionId.Contains("箱") == true) - boxes, 1, 3);
        Assert.Equal(Interaction.InteractionState.afterinter, Exit().interaction.interactionState);
        Assert.Contains("goTextTitle: 出口已开启", Play.Screen());
        // After 200 frames the loot list is expected to have no children left.
        Play.Run("frames 200");
        Assert.Equal(0, LootList.main.transform.childCount);
        Play.NoExceptions();
    }

    [Fact]
    public void J54_TheOpenExitLeadsToTheNextFloorAndOnTheLastAsksToFinish() {
        Battle(4);
        ClearFloor();
        Tap(ReachExit());
        Assert.Contains("goText: 要进入下一层么", Play.Screen());
        // After the confirmation, 300 frames let the second floor build before the asserts.
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 300");
        Assert.Equal(1, BattleMain.main.floorIndex);
        Assert.Equal("4_2", Stage.currentStage.stageId);
        Assert.Contains("goTextFloor: 第2/2层", Play.Screen());
        Assert.Contains("goTextBoss: 1个首领", Play.Screen());
        ClearFloor();
        Tap(ReachExit());
        Assert.Contains("goText: 要结束冒险么", Play.Screen());
        Play.NoExceptions();
    }

    [Fact]
    public void J55_WinningStoresTheLootMarksTheStageClearedAndSaves() {
        Battle(0);
        ClearFloor();
        // The loot is copied before the win, so it can be compared with stored resources
        // afterwards.
        var loot = new Dictionary<string, int>(SceneTransfer.dictItemsTakeBack);
        long money = GameData.main.money;
        Tap(ReachExit());
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 60");
        Assert.Contains("goTextInfo: 获胜", Play.Screen());
        // stageDone 0 marks stage 0 as cleared; a wipe (J57) leaves it at -1.
        Assert.Equal(0, GameData.main.stageDone);
        Play.Run("call DialogGain.OK");
        Play.Run("frames 10");
        Assert.Contains("goTextInfo: 额外通关奖励", Play.Screen());
        // The money rises by exactly the 20 gold of the kills.
        Assert.Equal(money + 20, GameData.main.money);
        Assert.All(loot.Where(l => GameHelper.IsBaseRes(l.Key)), l => Assert.Equal(l.Value, GameHelper.GetResNum(l.Key)));
        Assert.Equal(6, GameData.dictEquipment.Values.Sum());
        Play.Run("call DialogGain.OK");
        Play.Run("frames 2");
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        // Play.Saved reads the saved game, so these checks prove the win was written out.
        Assert.Equal(0, Play.Saved().stageDone);
        Assert.Equal(money + 20, Play.Saved().money);
        Play.NoExceptions();
    }

    /// <summary>Poison enough to floor the team at the end of the next turn.</summary>
    static void KnockOut() {
        // With hp 1 and 99 poison lasting one turn, the tap's turn floors the team.
        Team.main.hp = 1;
        Team.main.AddBuff(new Buff { wordId = "中毒-99", lastTurns = 1 });
        Tap(Free());
    }

    [Fact]
    public void J56_NearDeathCostsSanityAndOffersToGoOn() {
        Battle(0);
        KnockOut();
        Assert.InRange(Team.main.san, 55, 60);
        // hp comes back to 10% of max hp, truncated: a max of 215 gives 21.
        Assert.Equal((int)(Team.main.GetHpMax() * 0.1f), Team.main.hp);
        Assert.Contains(Team.main.listBuffs, b => b.wordId == "濒死" && b.lastTurns == 180);
        var screen = Play.Screen();
        Assert.Contains("TextWarning: 再...坚持一下", screen);
        // The second count reads 20, matching moneyAdv, which using the ticket lowers to 19 (535).
        Assert.Contains("textButtonDili: 使用底力券(1/0)", screen);
        Assert.Contains("textButtonDianquan: 使用黑市券(1/20)", screen);

        Play.Run("call DialogGameover.ClickDianquan");
        Assert.Equal(19, GameData.main.moneyAdv);
        Assert.False(DialogGameover.main.isShow);
        Assert.Equal("BattleScene", SceneManager.GetActiveScene().name);
        Play.NoExceptions();
    }

    [Fact]
    public void J56_EachWayOnChecksItsPrice() {
        Battle(0);
        // Show(true) opens the game-over dialog directly, without a knockout.
        DialogGameover.main.Show(true);
        Play.Run("call DialogGameover.ClickGuanggao");
        Assert.Contains("goText: 广告还未准备好", Play.Screen());
        Play.Run("call DialogAlert.Hide");
        Advertisement.MakeReady("rewardedVideo", ShowResult.Skipped);
        // 310 frames let BattleMain notice that the ad is ready. Even a skipped ad closes the
        // dialog and clears advReady.
        Play.Run("frames 310");
        Assert.True(BattleMain.main.advReady);
        Play.Run("call DialogGameover.ClickGuanggao");
        Assert.False(DialogGameover.main.isShow);
        Assert.False(BattleMain.main.advReady);

        DialogGameover.main.Show(true);
        // ClickDili does nothing without the ticket; with one stored, it spends the ticket and
        // closes the dialog.
        Play.Run("call DialogGameover.ClickDili");
        Assert.True(DialogGameover.main.isShow);
        GameHelper.StoreRes("底力券", 1);
        Play.Run("call DialogGameover.ClickDili");
        Assert.False(DialogGameover.main.isShow);
        Assert.Equal(0, GameHelper.GetResNum("底力券"));

        DialogGameover.main.Show(true);
        // With moneyAdv at 0 the paid option is refused, and GiveUp then leads to the wipe screen.
        GameData.main.moneyAdv = 0;
        Play.Run("call DialogGameover.ClickDianquan");
        Assert.Contains("goText: 钱不够", Play.Screen());
        Assert.True(DialogGameover.main.isShow);
        Play.Run("call DialogAlert.Hide");
        Play.Run("call DialogGameover.GiveUp");
        Assert.Contains("goTextInfo: 团灭", Play.Screen());
        Play.NoExceptions();
    }

    [Fact]
    public void J57_AWipeHalvesTheLootAndGoesBackToTown() {
        Battle(0);
        SceneTransfer.dictItemsTakeBack["金属"] = 9;
        // Truncating halves give 9 -> 4 metal and 101 -> 50 money.
        SceneTransfer.moneyTakeBack = 101;
        long money = GameData.main.money;
        // With sanity at 30, the same knockout that gave J56 its near-death offer is expected to
        // end in a wipe.
        Team.main.san = 30;
        KnockOut();
        Assert.Equal(4, SceneTransfer.dictItemsTakeBack["金属"]);
        var screen = Play.Screen();
        Assert.Contains("goTextInfo: 团灭", screen);
        Assert.Contains("goTextMoney: 50", screen);
        Play.Run("call DialogGain.OK");
        Play.Run("frames 2");
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.Equal(money + 50, GameData.main.money);
        Assert.Equal(4, GameHelper.GetResNum("金属"));
        // -1 in the save shows that the stage was not marked cleared.
        Assert.Equal(-1, Play.Saved().stageDone);
        Assert.Equal(money + 50, Play.Saved().money);
        Play.NoExceptions();
    }

    [Fact]
    public void J57_ACounterAttackWipeHalvesTheLootWithItsKillAndChangesFameOnce() {
        Battle(0);
        // With fameChange 50 and fame 50, a saved fame of 75 shows that the change was applied
        // only once.
        SceneTransfer.fameChange = 50;
        GameData.main.fame = 50;
        SceneTransfer.moneyTakeBack = 100;
        long money = GameData.main.money;
        WalkToAMonster();
        var mu = Stage.currentStage.mapData.GetMapUnitMelee().First(m => m.monster != null);
        mu.monster.hp = 1;
        mu.monster.AddBuff(new Buff { wordId = "命中-99", lastTurns = 9 });
        mu.monster.AddBuff(new Buff { wordId = "笨拙-99", lastTurns = 9 });
        // The gold is computed before the tap, while the monster still exists.
        int gold = GameHelper.GetMonsterDropMoney(mu.monster.level, mu.monster.isElite, mu.monster.isBoss);
        Team.main.hp = 1;
        // The near-death buff is already on, so the next fall is expected to end the run.
        Team.main.AddBuff(new Buff { wordId = "濒死", lastTurns = 99 });
        Tap(mu);
        Play.Run("frames 60");
        // The kill's gold is halved with the rest: gold 10 gives (100 + 10) / 2 = 55.
        Assert.Contains("goTextMoney: " + (100 + gold) / 2, Play.Screen());
        Play.Run("call DialogGain.OK");
        Play.Run("frames 2");
        Assert.Equal(money + (100 + gold) / 2, Play.Saved().money);
        Assert.Equal(75, Play.Saved().fame);
        Play.NoExceptions();
    }

    [Fact]
    public void J58_RetreatIsRefusedUnderWatchAndOtherwiseCostsHalfTheLoot() {
        Battle(0);
        SceneTransfer.moneyTakeBack = 100;
        // With no monster watching, retreat asks for confirmation, and No declines it.
        Play.Run("call BattleMain.ForceBackTown");
        Assert.Contains("goText: 现在回城只能得到一小部分战利 确定么", Play.Screen());
        Play.Run("call DialogConfirm.ClickNo");
        WalkToAMonster();
        // Next to a monster, retreat is refused with a warning and no dialog.
        Play.Run("call BattleMain.ForceBackTown");
        Assert.Contains("TextWarning: 无法在怪物的监视下直接回城", Play.Screen());
        Assert.False(DialogConfirm.main.isShow);
        // With every monster removed, retreat goes through, and the 100 money is halved to 50.
        foreach (var m in Map()) m.monster = null;
        Play.Run("call BattleMain.ForceBackTown");
        Play.Run("call DialogConfirm.ClickYes");
        Assert.Contains("goTextInfo: 团灭", Play.Screen());
        Assert.Equal(50, SceneTransfer.moneyTakeBack);
        Play.NoExceptions();
    }

    [Fact]
    public void J58_AReturnScrollTakesAllTheLootHomeAndRefundsTheFame() {
        Battle(0, team => team[0].listEquipments[team[0].listEquipments.Count - 1] = "回城卷轴");
        SceneTransfer.fameChange = 25;
        SceneTransfer.moneyTakeBack = 100;
        long money = GameData.main.money;
        float fame = GameData.main.fame;
        WalkToAMonster();
        // With a monster in reach, the scroll still offers retreat. It keeps all 100 money and
        // refunds the 25 fame of fameChange.
        Play.Run("call BattleMain.ForceBackTown");
        Assert.Contains("goText: 使用回城卷轴么？", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 1");
        Assert.Contains("goTextInfo: 撤退", Play.Screen());
        Assert.Contains("goTextMoney: 100", Play.Screen());
        Assert.Equal(fame + 25, GameData.main.fame);
        Play.Run("call DialogGain.OK");
        Play.Run("frames 2");
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.Equal(money + 100, Play.Saved().money);
        Play.NoExceptions();
    }

    [Fact]
    public void J59_LeavingEndlessModePaysEachFloorPastTheRecordAndRaisesIt() {
        Battle(9999);
        ClearFloor();
        Tap(ReachExit());
        Play.Run("call DialogConfirm.ClickYes");
        // 400 frames let the next endless floor build, and an alert may appear there.
        Play.Run("frames 400");
        if (DialogAlert.main.isShow) Play.Run("call DialogAlert.Hide");
        Assert.Equal(1, BattleMain.main.floorIndex);
        ClearFloor();
        Play.Run("call BattleMain.ForceBackTown");
        Assert.Contains("goText: 现在回城么", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        Assert.Contains("goTextInfo: 每日签到奖励已提升", Play.Screen());
        // Two of that item are expected, and stageInfinite is expected at 0 both in memory and in
        // the save (683).
        Assert.Equal(2, SceneTransfer.dictItemsTakeBack["小人气箱"]);
        Assert.Equal(0, GameData.main.stageInfinite);
        // Two gain dialogs follow each other, so OK is called twice.
        Play.Run("call DialogGain.OK");
        Play.Run("call DialogGain.OK");
        Play.Run("frames 2");
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.Equal(2, GameHelper.GetResNum("小人气箱"));
        Assert.Equal(0, Play.Saved().stageInfinite);
        Play.NoExceptions();
    }

    [Fact]
    public void J60_HeroCardsAndTheTeamBuffsOpenTheirDetails() {
        Battle(3);
        var hero = Team.main.listHeros[1];
        // HeroSpanCtrl#1 is the card of the second hero, listHeros[1].
        Play.Run("click HeroSpanCtrl#1");
        Play.Run("frames 1");
        Assert.Contains("goHeroName: " + hero.name, Play.Screen());
        Assert.Contains("goTextMajorName: " + hero.GetMajorData().name, Play.Screen());
        Play.Run("call DialogHeroDetail.Hide");
        Play.Run("call TeamContainer.ShowTeamBuff");
        Play.Run("frames 1");
        Assert.Contains("goTextTitle: 恢复I", Play.Screen());
        Play.Run("call DialogTeamDetail.Hide");
        // One frame after hp drops to 1, the low-hp warning is expected.
        Team.main.hp = 1;
        Play.Run("frames 1");
        Assert.Contains("goTextWarning: 冒险者们感觉到体力难支", Play.Screen());
        Play.NoExceptions();
    }

    [Fact]
    public void J60_TeamBuffsAreIgnoredWithoutStageWordsOrBuffs() {
        Battle(0);
        // On stage 0, with no buffs, the team buff dialog stays closed. Adding poison (711) makes
        // it open.
        Play.Run("call TeamContainer.ShowTeamBuff");
        Assert.False(DialogTeamDetail.main.isShow);
        Team.main.AddBuff(new Buff { wordId = "中毒-2", lastTurns = 3 });
        Play.Run("call TeamContainer.ShowTeamBuff");
        Play.Run("frames 1");
        Assert.Contains("goTextTitle: 中毒II", Play.Screen());
        Play.NoExceptions();
    }
}
