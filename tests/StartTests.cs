/*
 * Drives the game through the Play harness, from boot to the town. The tests cover table loading
 * with its sprite fallback, the tap gate on the opening scene, a fresh save and its reload, ids
 * with and without level suffixes, town time, and ClickUI. Each test boots or builds a town, then
 * advances frames or issues commands through Play.Run. It checks GameData, the active scene or the
 * screen dump, and ends with Play.NoExceptions so that a logged exception fails it.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests {
    [Fact]
    public void BootLoadsTheTablesAndFallsBackOnMissingArt() {
        Play.Boot();
        // Ninety frames are enough for the tables to load. The resource 金属 has no sprite, so the
        // lookup falls back to the sprite named cancel_icon and logs the load error.
        Play.Run("frames 90");
        var sprite = SpriteHelper.GetSprite(ResHelper.GetResData("金属").spriteId);
        Assert.Equal("cancel_icon", sprite.name);
        Assert.Contains(Play.Log, l => l.StartsWith("Error: load sprite failed, id:"));
        Play.NoExceptions();
    }

    [Fact]
    public void TapIsIgnoredUntilIntroAndLoadingAreDone() {
        Play.Boot();
        // A tap two frames in lands while the intro and loading are still running, so five more
        // frames later the opening scene is still active.
        Play.Run("frames 2");
        Play.Run("tap");
        Play.Run("frames 5");
        Assert.Equal("OpenScene", SceneManager.GetActiveScene().name);
        // After ninety frames the same tap is accepted, and fifteen frames later the main scene
        // has loaded.
        Play.Run("frames 90");
        Play.Run("tap");
        Play.Run("frames 15");
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Play.NoExceptions();
    }

    [Fact]
    public void NewTownStartsFreshAndASecondRunFindsTheSave() {
        Play.Town();
        // A fresh town starts with 5000 gold, 20 黑市券, 14 buildings, 9 invented items and no 金属.
        Assert.Equal(5000, GameData.main.money);
        Assert.Equal(20, GameData.main.moneyAdv);
        Assert.Equal(14, GameData.main.listBuildings.Count);
        Assert.Equal(9, GameData.main.listEquipmentInvented.Count);
        Assert.Equal(0, GameHelper.GetResNum("金属"));
        GameData.main.money = 777;
        // The two 图纸* entries for the first two invented items are set to 0 and 3. After the
        // reload the game reports 3 图纸碎片, the sum of those two entries.
        GameData.dictRes["图纸*" + GameData.main.listEquipmentInvented[0]] = 0;
        GameData.dictRes["图纸*" + GameData.main.listEquipmentInvented[1]] = 3;
        GameData.Save();
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "gamesave.save")));
        // keepSave restarts the town on the file just written, so the 777 gold must come back from
        // disk and not from a new game.
        Play.Town(keepSave: true);
        Assert.Equal(777, GameData.main.money);
        Assert.Equal(3, GameHelper.GetResNum("图纸碎片"));
        Play.NoExceptions();
    }

    [Fact]
    public void BaseWordAndSkillIdsTakeTheirLevelOneValues() {
        Play.Town();
        Assert.Equal("每回合受到1点伤害", WordHelper.GetWordData("中毒").desc);
        // The bare id 中毒 gives the level-one text with 1 damage, and the suffix -2 gives the
        // level-two text with 2 damage.
        Assert.Equal("每回合受到2点伤害", WordHelper.GetWordData("中毒-2").desc);
        var skill = SkillHelper.GetSkillData("重劈");
        Assert.Equal("对近处的敌人造成1.25倍物理伤害", skill.desc);
        // The base id 重劈 resolves to its level-one cooldown 2, cast times -1 and MP cost 4.
        Assert.Equal(new[] { 2, -1, 4 }, new[] { skill.coolDown, skill.castTimes, skill.costMp });
        // A plain number string with no level list returns the same value, 1.5, at level 3.
        Assert.Equal(1.5f, Util.GetRealValueF("1.5", 3));
        Play.NoExceptions();
    }

    [Fact]
    public void TownTimeRunsTheInnAndTheResourceBuildings() {
        Play.Town();
        // Closes the opening confirm so it does not block the frame updates that follow.
        Play.Run("call DialogConfirm.ClickNo");
        GameData.GetBuildingData("lvdian").level = 5;
        GameData.GetBuildingData("mine").level = 1;
        long money = GameData.main.money;
        // Moving the clock back 100 seconds makes the next frame account for 100 seconds of town
        // time. With the inn at level 5 that comes to 100 or 101 gold, the range allowing for
        // rounding.
        GameData.main.time -= 100;
        Play.Run("frames 1");
        Assert.InRange(GameData.main.money - money, 100, 101);
        Assert.True(GameHelper.GetResNum("金属") > 0);
        // The resource label shows the stored 金属 truncated to a whole number.
        Assert.Contains("goJinshu: " + (int)GameHelper.GetResNum("金属"), Play.Screen());
        // A gap of an hour is treated as offline time, and the frame reports the gain in a popup.
        GameData.main.time -= 3600;
        Play.Run("frames 1");
        Assert.Contains("离线期间获得", Play.Screen());
        Play.NoExceptions();
    }

    [Fact]
    public void ClickUIOpensViewsAndClosesDialogs() {
        Play.Town();
        Play.Run("call DialogConfirm.ClickNo");
        Play.Run("call GameMain.ClickUI out");
        // The camera moves over 60 frames. It is compared at three decimal places because it eases
        // toward its target.
        Play.Run("frames 60");
        Assert.Equal(-10, Camera.main.transform.position.y, 3);
        Play.Run("call GameMain.ClickUI quest");
        Assert.True(DialogQuest.main.isShow);
        // Opening the storage view closes the quest view, so at most one of these dialogs is shown
        // at a time.
        Play.Run("call GameMain.ClickUI storage");
        Assert.False(DialogQuest.main.isShow);
        Assert.True(DialogStorage.main.isShow);
        // An unknown view name still hides every dialog.
        Play.Run("call GameMain.ClickUI nothing");
        Assert.True(Dialog.IsAllHide());
        Play.Run("call GameMain.ClickUI town");
        Play.Run("frames 60");
        Assert.Equal(0, Camera.main.transform.position.y, 3);
        Play.NoExceptions();
    }
}
