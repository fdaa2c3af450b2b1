using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, in a save folder of its own, and runs the host's commands.
/// </summary>
public static class Play {
    public static readonly List<string> Log = new List<string>();

    static Play() {
        Debug.logged += (level, msg) => Log.Add(level + ": " + msg);
    }

    /// <summary>A fresh process's state: no objects, no game data, an empty save folder unless kept.</summary>
    public static void Boot(bool keepSave = false) {
        Engine.Reset();
        if (!keepSave) Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
        GameData.main = null;
        GameOption.main = null;
        typeof(GameMain).GetField("firstStart", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        Log.Clear();
        Commands.Start();
    }

    /// <summary>Boots and taps through the start screen into the town.</summary>
    public static void Town(bool keepSave = false) {
        Boot(keepSave);
        Run("frames 90");
        Run("tap");
        Run("frames 15");
        Assert.True("MainScene" == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, string.Join("\n", Log));
    }

    /// <summary>Into the town, turning down the tutorial that a new save offers.</summary>
    public static void TownWithoutTutorial() {
        Town();
        Run("call DialogConfirm.ClickNo");
        Run("frames 1");
    }

    /// <summary>A building at that level, with the lines that the level brings (as a collected upgrade adds them).</summary>
    public static void SetLevel(string building, int level) {
        GameData.GetBuildingData(building).level = level;
        GameData.CheckAll();
    }

    /// <summary>The four classes that the guild gives free, one of each type.</summary>
    public static readonly string[] Starters = { "见习骑士", "见习牧师", "见习剑士", "见习猎人" };

    public static string SaveFile { get { return Path.Combine(Application.persistentDataPath, "gamesave.save"); } }

    public static string SaveText() { return File.ReadAllText(SaveFile); }

    /// <summary>The game as the save file holds it.</summary>
    public static GameData Saved() { return JsonUtility.FromJson<GameData>(SaveText()); }

    /// <summary>The i-th live component of type T.</summary>
    public static T Live<T>(int i = 0) where T : Component { return (T)Commands.Find(typeof(T).Name + "#" + i); }

    /// <summary>The host name "Type#i" of the live component that the test means.</summary>
    public static string Which<T>(Func<T, bool> pick) where T : Component {
        return typeof(T).Name + "#" + Engine.Find<Component>().OfType<T>().ToList().FindIndex(c => pick(c));
    }

    /// <summary>Runs a host command; a command that fails fails the test.</summary>
    public static string Run(string command) {
        var answer = Commands.Run(command);
        Assert.False(answer.StartsWith("error"), command + " -> " + answer);
        return answer;
    }

    public static string Screen() { return Commands.Screen(); }

    /// <summary>No script threw since the boot.</summary>
    public static void NoExceptions() {
        Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
    }
}
