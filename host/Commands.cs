/*
 * Turns one-line text commands into simulated taps, calls and reads on a frame-stepped game,
 * answering each with one line. Run splits the line on spaces, dispatches on the first word and
 * turns any thrown exception into an "error:" answer. Press and Touch write Input.touches and step
 * one frame per touch phase. Find resolves "Type" or "Type#i" to a live component, which Call, the
 * pointer commands and Press use. Screen walks the active hierarchy to show what is on screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The typed commands that stand for a player's taps, one a line, each answered with a line.
/// </summary>
public static class Commands {
    /// <summary>
    /// Game time each stepped frame advances.
    /// </summary>
    public const float FrameTime = 1f / 30;
    static readonly Assembly game = typeof(GameMain).Assembly;

    /// <summary>Registers the scenes and loads the start scene.</summary>
    public static void Start() {
        Scenes.RegisterAll();
        SceneManager.LoadScene("OpenScene");
        Engine.Step(0);
    }

    public static void Frames(int n) {
        for (int i = 0; i < n; i++) Engine.Step(FrameTime);
    }

    /// <summary>Runs one command and gives its answer; "quit" gives null.</summary>
    public static string Run(string line) {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        try {
            switch (words[0]) {
                case "quit": return null;
                // For example, "frames 30" steps thirty frames, one second of game time.
                case "frames": Frames(int.Parse(words[1])); return "ok";
                case "tap": return Press(words.Length > 1 ? words[1] : null, 0, 0, 0);
                // The offsets are read only when both are given; "press X 5 30" keeps dx and dy at
                // 0 and holds still for five frames.
                case "press": return Press(words[1], int.Parse(words[2]), words.Length > 4 ? int.Parse(words[3]) : 0, words.Length > 4 ? int.Parse(words[4]) : 0);
                case "call": return Call(words[1], words.Skip(2).ToArray());
                case "click": ((IPointerClickHandler)Find(words[1])).OnPointerClick(new PointerEventData()); return "ok";
                case "down":
                    // A stationary touch stays in Input.touches until "up" clears it, so the game
                    // sees a finger held between the two commands.
                    Input.touches = new[] { new Touch { phase = TouchPhase.Stationary } };
                    ((IPointerDownHandler)Find(words[1])).OnPointerDown(new PointerEventData()); return "ok";
                case "up":
                    ((IPointerUpHandler)Find(words[1])).OnPointerUp(new PointerEventData());
                    Input.touches = new Touch[0]; return "ok";
                case "screen": return Screen();
                default: return "unknown command: " + words[0];
            }
        } catch (Exception e) {
            // Call invokes by reflection, which wraps the method's own exception; unwrapping
            // reports the game's error instead.
            if (e is TargetInvocationException t) e = t.InnerException;
            return "error: " + e;
        }
    }

    /// <summary>
    /// One touch that begins on the target's screen point (the screen's corner without a target), stays n frames while
    /// it moves by (dx, dy) pixels, then ends.
    /// </summary>
    static string Press(string target, int n, int dx, int dy) {
        // A name is tried first as an object name, then as a component type name for Find; a
        // missing target touches screen point (0, 0).
        Vector3 at = target == null ? Vector3.zero : Camera.main.WorldToScreenPoint((GameObject.Find(target) ?? Find(target).gameObject).transform.position);
        Touch(TouchPhase.Began, at.x, at.y);
        // Positions move linearly. With n = 4 and dx = 40, x goes +10, +20, +30, +40. With n = 0
        // only Began and Ended are sent.
        for (int i = 1; i <= n; i++) Touch(dx == 0 && dy == 0 ? TouchPhase.Stationary : TouchPhase.Moved, at.x + dx * i / (float)n, at.y + dy * i / (float)n);
        Touch(TouchPhase.Ended, at.x + dx, at.y + dy);
        // Clearing the touches keeps later frames from seeing the lifted finger.
        Input.touches = new Touch[0];
        return "ok";
    }

    static void Touch(TouchPhase phase, float x, float y) {
        Input.touches = new[] { new Touch { phase = phase, position = new Vector2(x, y) } };
        Engine.Step(FrameTime);
    }

    /// <summary>The i-th live component of a type named "Type" or "Type#i": a script, or a UI part such as a Slider.</summary>
    public static Component Find(string name) {
        var parts = name.Split('#');
        // The game's own types win over UnityEngine, then UnityEngine.UI.
        var type = game.GetType(parts[0]) ?? typeof(Engine).Assembly.GetType("UnityEngine." + parts[0]) ?? typeof(Engine).Assembly.GetType("UnityEngine.UI." + parts[0]);
        if (type == null) throw new ArgumentException("no type " + parts[0]);
        int index = parts.Length > 1 ? int.Parse(parts[1]) : 0;
        // Inactive objects are dropped before indexing, so "Slider#1" is the second active Slider.
        var live = (typeof(MonoBehaviour).IsAssignableFrom(type) ? Engine.Find<Component>() : Engine.AllRoots().SelectMany(r => r.GetComponentsInChildren<Component>()))
            .Where(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy).ToList();
        if (index >= live.Count) throw new ArgumentException("no live " + name);
        return live[index];
    }

    static string Call(string target, string[] args) {
        // The last dot separates the method, so "Type#1.Method" keeps the index with the type.
        int dot = target.LastIndexOf('.');
        var c = Find(target.Substring(0, dot));
        string method = target.Substring(dot + 1);
        // The first method GetMethods returns with that name whose required parameters fit the
        // argument count is taken.
        var m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(x => x.Name == method && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length);
        if (m == null) throw new ArgumentException("no method " + method + " taking " + args.Length + " arguments");
        var ps = m.GetParameters();
        var values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
            values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
        var result = m.Invoke(c, values);
        return m.ReturnType == typeof(void) ? "ok" : "ok: " + result;
    }

    static object Convert(string s, Type t) {
        // Enums parse by member name. Other values use the invariant culture, so "1.5" reads the
        // same in any locale.
        if (t.IsEnum) return Enum.Parse(t, s);
        return System.Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>The active objects, indented by hierarchy, with the text of each Text.</summary>
    public static string Screen() {
        var sb = new StringBuilder("scene " + SceneManager.GetActiveScene().name);
        foreach (var root in Engine.AllRoots()) Dump(root.transform, 0, sb);
        return sb.ToString();
    }

    static void Dump(Transform t, int depth, StringBuilder sb) {
        // An inactive object hides its whole subtree.
        if (!t.gameObject.activeSelf) return;
        sb.Append('\n').Append(' ', depth * 2).Append(t.gameObject.name);
        var text = t.GetComponent<Text>();
        // Escaped newlines keep each object on one output line.
        if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) sb.Append(": ").Append(text.text.Replace("\n", "\\n"));
        for (int i = 0; i < t.childCount; i++) Dump(t.GetChild(i), depth + 1, sb);
    }
}
