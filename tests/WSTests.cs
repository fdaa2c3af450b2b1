/*
 * Starts a Node server script as a child process for each test, reads its first output line to
 * learn its URL and publishes that in WS_SERVER_URL. The tests then drive the game through Play
 * commands and wait on log lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The WSTest scene against the server stand-in, started on a free port of this machine.</summary>
public class WSTests : IDisposable {
    readonly Process server;

    public WSTests() {
        // The script path is quoted so that spaces in it survive, and 0 is passed as the script's
        // argument.
        server = Process.Start(new ProcessStartInfo("node", "\"" + ServerScript() + "\" 0") { RedirectStandardOutput = true });
        string line = server.StandardOutput.ReadLine();
        // Draining the rest of the redirected output keeps the pipe from filling and stalling the
        // server.
        server.StandardOutput.ReadToEndAsync();
        // Keeps the text from the first "http" onward; a line without it makes IndexOf return -1
        // and Substring throw.
        Environment.SetEnvironmentVariable("WS_SERVER_URL", line.Substring(line.IndexOf("http")));
    }

    public void Dispose() {
        server.Kill();
        server.WaitForExit();
    }

    /// <summary>
    /// CallerFilePath fills in this source file's path at compile time, so the script is found
    /// beside the sources.
    /// </summary>
    static string ServerScript([CallerFilePath] string here = "") {
        return Path.Combine(Path.GetDirectoryName(here), "..", "stubs", "server", "server.js");
    }

    /// <summary>Presses a button, then runs frames in real time until the log holds the text.</summary>
    static void Await(string command, string text) {
        Play.Log.Clear();
        Play.Run(command);
        // At most 300 tries with 33 ms sleeps, roughly ten seconds of real time.
        for (int i = 0; i < 300; i++) {
            if (Play.Log.Exists(l => l.Contains(text))) return;
            Play.Run("frames 1");
            Thread.Sleep(33);
        }
        Assert.Fail("no log line with " + text + "\n" + string.Join("\n", Play.Log));
    }

    [Fact]
    public void WSTestLoadsItsScene() {
        Play.Town();
        Play.Run("call GameMain.WSTest");
        Play.Run("frames 1");
        Assert.Equal("WSTest", SceneManager.GetActiveScene().name);
        Assert.Contains("WSMain", Play.Screen());
    }

    [Fact]
    public void TestButtonsSendEventsAndLogTheAcks() {
        Play.Town();
        Play.Run("call GameMain.WSTest");
        Play.Run("frames 2");
        Await("call WSMain.TestGetall", "Error: {\"result\":\"wrong_token\"");
        Assert.DoesNotContain(Play.Log, l => l.Contains("server_result:"));
        Await("call WSMain.TestRegister", "Log: register_successed");
        Await("call WSMain.TestRegister", "register_fail:userid_exist");
        Await("call WSMain.TestLogin", "server_result:");
        Await("call WSMain.TestSellEquip", "server_result:ok");
        Await("call WSMain.TestGetall", "sell_equip$木剑$1");
        // Await cleared the log, so only the last getall's lines are checked here.
        Assert.DoesNotContain(Play.Log, l => l.Contains("wrong_token"));
    }
}
