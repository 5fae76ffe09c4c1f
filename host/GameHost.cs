// The start's part of the engine player: runs the game's [RuntimeInitializeOnLoadMethod] methods,
// registers the scene builders and prefabs, loads the first scene, then steps frames and carries out
// the typed commands between them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameHost
{
    public const string FirstScene = "startmenuV2";

    public bool QuitRequested => EngineLoop.quitRequested;

    public void Boot(string firstScene = FirstScene)
    {
        RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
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

    /// Presses a key or input action for one frame.
    public void Press(string name)
    {
        Input.Hold(name);
        Frames(1);
        Input.Release(name);
    }

    /// The texts shown in the last frame, each with the screen point at its centre.
    public List<(string text, Vector2 point)> Texts() => ScreenTexts.Current();

    /// Puts the mouse on a text shown in the last frame (the topmost of that name), lets a frame
    /// see it there, then presses the left button for one frame; false when no such text is shown.
    public bool Click(string text)
    {
        var shown = Texts();
        int i = shown.FindLastIndex(t => t.text == text);
        if (i < 0) i = shown.FindLastIndex(t => string.Equals(t.text, text, StringComparison.OrdinalIgnoreCase));
        if (i < 0) return false;
        Input.mousePosition = new Vector3(shown[i].point.x, shown[i].point.y, 0f);
        Frames(1);
        Press("Mouse0");
        return true;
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
            case "hold": Input.Hold(argument); break;
            case "release": Input.Release(argument); break;
            case "screen":
                var shown = Texts();
                if (shown.Count == 0) Console.WriteLine("screen: no text");
                foreach (var (text, point) in shown)
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,5:0} {1,5:0}  {2}", point.x, point.y, text));
                break;
            case "click":
                if (!Click(argument)) Console.WriteLine("click: no text \"" + argument + "\" on the screen");
                break;
            case "console": DevConsole.Console.ExecuteCommand(argument); break;
            default: Console.WriteLine("unknown command: " + command); break;
        }
        return !QuitRequested;
    }
}
