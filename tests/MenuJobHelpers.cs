// Helpers for the tests of the start menu's and the pause menu's jobs: sliders dragged by the
// mouse, a gamepad plugged in and used, the scenes a menu hands on to (an empty stand-in that
// records it was loaded) and a mission-like scene under the pause menu.
using System;
using System.IO;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

static class MenuJobHelpers
{
    public const string Mission = "MenuTestMission";

    /// The data file a platform buffer is kept in (VB the run's save, VB_Persist the progress).
    public static string SaveFile(GameBoot game, string buffer = "VB") => Path.Combine(game.DataDir, buffer + DesktopPlatform.FileExtension);

    public static SaveData ReadSave(GameBoot game, string buffer = "VB") => SaveData.Load(SaveFile(game, buffer));

    /// Registers an empty scene under a name that a menu loads next, so a test sees the load
    /// happen without building what lies beyond the menu.
    public static void StandIn(string scene) => SceneManager.Register(scene, () => new GameObject(scene + " (stand-in)"));

    public static string ActiveScene => SceneManager.GetActiveScene().name;

    /// Drags the slider whose label is shown to its left (false) or right (true) end with the
    /// mouse: press on its thumb (the value text on the label's line), move far out, let go.
    public static void Slide(GameBoot game, string label, bool right)
    {
        var shown = game.Host.Texts();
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

    /// A mission-like scene: a player, the pause menu, the demo dialog, the controller watcher and
    /// the UI camera, and no page manager (so the pause menu may open). The kept managers carry on.
    /// It is loaded as the game loads a mission, through the load screen.
    public static void LoadMission(GameBoot game)
    {
        SceneManager.Register(Mission, Inspector.Scene(() =>
        {
            PlayerPrefab.Place();
            SceneParts.PauseMenu();
            SceneParts.DemoRestartDialog();
            SceneParts.ControllerWatcher();
            SceneParts.UICamera();
        }));
        Campaign.instance.inMission = true;
        LoadScreen.instance.loadScene(Mission);
        for (int i = 0; i < 10 && LoadScreen.instance.isLoading; i++)
            game.Host.Frames(1);
        game.Host.Frames(1);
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
