// Helpers for the tests of the start menu's and the pause menu's jobs: sliders dragged by the
// mouse, a gamepad plugged in and used, and the first mission reached from the menu as a new run
// reaches it, under the pause menu.
using System;
using System.IO;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

static class MenuJobHelpers
{
    /// The data file a platform buffer is kept in (VB the run's save, VB_Persist the progress).
    public static string SaveFile(GameBoot game, string buffer = "VB") => Path.Combine(game.DataDir, buffer + DesktopPlatform.FileExtension);

    public static SaveData ReadSave(GameBoot game, string buffer = "VB") => SaveData.Load(SaveFile(game, buffer));

    public static string ActiveScene => SceneManager.GetActiveScene().name;

    /// Drags the slider whose label is shown to its left (false) or right (true) end with the
    /// mouse: press on its thumb (the value text on the label's line), move far out, let go.
    public static void Slide(GameBoot game, string label, bool right)
    {
        var shown = game.Host.Shown();
        var (_, at) = shown.Last(t => t.text == label);
        var (_, thumb) = shown.Last(t => t.text != label && Math.Abs(t.point.y - at.y) < 15f && t.point.x > at.x);
        Input.mousePosition = new Vector3(thumb.x, thumb.y, 0f);
        game.Host.Frames(1);
        Input.Hold("Mouse0");
        game.Host.Frames(1);
        Input.mousePosition = new Vector3(thumb.x + (right ? 3000f : -3000f), thumb.y, 0f);
        game.Host.Frames(1);
        Input.Release("Mouse0");
        game.Host.Frames(2);
    }

    /// The value a slider shows beside its label.
    public static string SliderValue(GameBoot game, string label)
    {
        var shown = game.Host.Texts();
        var (_, at) = shown.Last(t => t.text == label);
        return shown.Last(t => t.text != label && Math.Abs(t.point.y - at.y) < 15f && t.point.x > at.x).text;
    }

    /// Clicks a shown text and fails the test when it isn't there.
    public static void Click(GameBoot game, string text)
    {
        if (!StartMenuHelpers.Click(game, text))
            throw new InvalidOperationException("No \"" + text + "\" on the screen: " + string.Join(" | ", game.Host.Texts().Select(t => t.text)));
    }

    /// Starts a new run from the start menu as a player does (New Game, Next, the intro comic) and
    /// runs frames until the first mission, the cold open, is in play (past the load screen's Continue).
    public static void LoadMission(GameBoot game)
    {
        Click(game, "New Game");
        Click(game, "Next");
        for (int i = 0; i < 600 && !StartMenuHelpers.Shows(game, "Continue"); i++) game.Host.Frames(1);
        Click(game, "Continue");
        for (int i = 0; i < 10 && (Time.timeScale == 0f || LoadScreen.instance.showLoadScreen); i++) game.Host.Frames(1);
    }

    /// Plugs a pad in by the start's command and clicks its stick, so it is the controller used last.
    public static Joystick Pad(GameBoot game)
    {
        game.Host.Run("pad connect");
        game.Host.Press("Pad/Left Stick Click");
        game.Host.Frames(1);
        return (Joystick)ReInput.players.GetPlayer(0).controllers.GetLastActiveController(ControllerType.Joystick);
    }
}
