// The start's part of the engine player: runs the game's [RuntimeInitializeOnLoadMethod] methods,
// registers the scene builders and prefabs, loads the first scene, then steps frames and carries out
// the typed commands between them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameHost
{
    public const string FirstScene = "startmenuV2";

    readonly List<Joystick> pads = new List<Joystick>();

    public bool QuitRequested => EngineLoop.quitRequested;

    public void Boot(string firstScene = FirstScene)
    {
        RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
        InputMaps.BindKeyboardAndMouse();
        Scenes.Register();
        SceneManager.LoadScene(firstScene);
        RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
    }

    static void RunInitializers(RuntimeInitializeLoadType when)
    {
        const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        foreach (Type type in typeof(Analytics).Assembly.GetTypes())
            foreach (MethodInfo m in type.GetMethods(flags))
                if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute a && a.loadType == when)
                    m.Invoke(null, null);
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count && !QuitRequested; i++) EngineLoop.Step();
    }

    /// Holds a key, pad element ("Pad/A") or input action, and the actions its element is bound to.
    public void Hold(string name)
    {
        Input.Hold(name);
        foreach (string action in Maps.ActionsOf(name)) Input.Hold(action);
    }

    public void Release(string name)
    {
        Input.Release(name);
        foreach (string action in Maps.ActionsOf(name)) Input.Release(action);
    }

    static Player.MapHelper Maps => ReInput.players.GetPlayer(0).controllers.maps;

    /// Presses a key, pad element or input action for one frame.
    public void Press(string name)
    {
        Hold(name);
        Frames(1);
        Release(name);
    }

    /// The texts shown in the last frame, each with the screen point at its centre.
    public List<(string text, Vector2 point)> Texts() => ScreenTexts.Current();

    /// What the last frame showed on the screen: its texts, then its pictures (named in brackets),
    /// each with the screen point at its centre.
    public List<(string text, Vector2 point)> Shown() =>
        Texts().Concat(ScreenTexts.Pictures().Select(p => ("[" + p.name + "]", p.point)))
            .Where(t => t.point.x >= 0f && t.point.x <= Screen.width && t.point.y >= 0f && t.point.y <= Screen.height).ToList();

    /// Puts the mouse on a screen point and runs a frame; a mouse already there is moved off it
    /// for a frame first (the UI follows the mouse as it moves).
    public void Point(float x, float y)
    {
        var at = new Vector3(x, y, 0f);
        if (Input.mousePosition == at)
        {
            Input.mousePosition = at + Vector3.right;
            Frames(1);
        }
        Input.mousePosition = at;
        Frames(1);
    }

    /// Points at a screen point, then presses the left button for one frame.
    public void Click(float x, float y)
    {
        Point(x, y);
        Press("Mouse0");
    }

    /// Clicks the topmost text of that name on the screen, or else the topmost picture; false when
    /// neither is shown.
    public bool Click(string text)
    {
        var shown = Shown();
        int i = -1;
        foreach (StringComparison match in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            foreach (string name in new[] { text, "[" + text + "]" })
                if (i < 0) i = shown.FindLastIndex(t => string.Equals(t.text, name, match));
        if (i < 0) return false;
        Click(shown[i].point.x, shown[i].point.y);
        return true;
    }

    static bool IsPoint(string argument, out float x, out float y)
    {
        string[] parts = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        x = y = 0f;
        return parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
    }

    /// Plugs in a pad (and binds it) or unplugs the last one plugged in.
    void Pad(string argument)
    {
        if (argument == "connect") pads.Add(InputMaps.PlugPad());
        else if (argument == "disconnect" && pads.Count > 0)
        {
            ReInput.controllers.Disconnect(pads[pads.Count - 1]);
            pads.RemoveAt(pads.Count - 1);
        }
        else Console.WriteLine(argument == "disconnect" ? "pad: no pad connected" : "pad: connect or disconnect");
    }

    /// Carries out one typed command; false once the game should stop.
    public bool Run(string line)
    {
        line = line.Trim();
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
        switch (command)
        {
            case "": break;
            case "quit": return false;
            case "wait": Frames(int.TryParse(argument, out int n) ? n : 1); break;
            case "key": Press(argument); break;
            case "hold": Hold(argument); break;
            case "release": Release(argument); break;
            case "pad": Pad(argument); break;
            case "mouse":
                if (IsPoint(argument, out float mx, out float my)) Point(mx, my);
                else Console.WriteLine("mouse: X Y");
                break;
            case "screen":
                var shown = Shown();
                if (shown.Count == 0) Console.WriteLine("screen: nothing shown");
                foreach (var (text, point) in shown)
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,5:0} {1,5:0}  {2}", point.x, point.y, text));
                break;
            case "click":
                if (IsPoint(argument, out float cx, out float cy)) Click(cx, cy);
                else if (!Click(argument)) Console.WriteLine("click: no text or picture \"" + argument + "\" on the screen");
                break;
            case "console": DevConsole.Console.ExecuteCommand(argument); break;
            default: Console.WriteLine("unknown command: " + command); break;
        }
        return !QuitRequested;
    }
}
