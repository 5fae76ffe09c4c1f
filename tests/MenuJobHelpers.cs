// Helpers for the tests of the start menu's and the pause menu's jobs: sliders dragged by the
// mouse, a gamepad plugged in and used, the scenes a menu hands on to (an empty stand-in that
// records it was loaded), a mission-like scene under the pause menu, and the older uGUI start menu.
using System;
using System.IO;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class MenuJobHelpers
{
    public const string Mission = "MenuTestMission";
    public const string LegacyMenu = "MenuTestLegacyStartMenu";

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

    /// The older start menu as its scene would hold it: uGUI panels of buttons wired to StartMenu's
    /// handlers (start, confirm, difficulty) and the intro comic. It comes after the first scene,
    /// whose kept managers it uses.
    public static StartMenu LoadLegacyMenu(GameBoot game)
    {
        StartMenu menu = null;
        SceneManager.Register(LegacyMenu, Inspector.Scene(() =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            menu = new GameObject("StartMenu").AddComponent<StartMenu>();

            menu.startPanel = Panel(canvas, "StartPanel", true);
            Button newGame = LegacyButton(menu.startPanel, "New Game", 200f, menu.onNewGame);
            menu.continueButton = LegacyButton(menu.startPanel, "Continue", 280f, null).gameObject;
            LegacyButton(menu.startPanel, "Depth 2", 0f, menu.devLoad1);
            LegacyButton(menu.startPanel, "Depth 3", -80f, menu.devLoad2);
            LegacyButton(menu.startPanel, "Depth 4", -160f, menu.devLoad3);
            LegacyButton(menu.startPanel, "Depth 5", -240f, menu.devLoad4);

            menu.confirmPanel = Panel(canvas, "ConfirmPanel", false);
            menu.confirmNewGameText = LegacyText(menu.confirmPanel, "Overwrite the saved game?", 200f).gameObject;
            menu.confirmDevLoadText = LegacyText(menu.confirmPanel, "Overwrite the saved game with a developer save?", 200f).gameObject;
            Button confirm = LegacyButton(menu.confirmPanel, "Confirm", 0f, menu.onConfirm);
            LegacyButton(menu.confirmPanel, "Back", -80f, menu.onCancel);

            menu.difficultyPanel = Panel(canvas, "DifficultyPanel", false);
            Button normal = null;
            float y = 160f;
            foreach (var (name, handler) in new (string, Action)[] { ("Cakewalk", menu.onDifficultyCakewalk), ("Easy", menu.onDifficultyEasy),
                ("Normal", menu.onDifficultyNormal), ("Hard", menu.onDifficultyHard), ("Insane", menu.onDifficultyInsane) })
            {
                Button b = LegacyButton(menu.difficultyPanel, name, y, handler);
                if (name == "Normal") normal = b;
                y -= 80f;
            }
            menu.defaultButtons = new System.Collections.Generic.List<Button> { newGame, confirm, normal };

            menu.introComic = new GameObject("IntroComic");
            var comic = new GameObject("Comic");
            comic.transform.SetParent(menu.introComic.transform, false);
            comic.AddComponent<Animation>().clip = new AnimationClip { name = "Intro", length = 2f };
            comic.AddComponent<CutsceneAnimation>().startsNewGame = true;
            menu.introComic.SetActive(false);
        }));
        StartMenuHelpers.Load(game, LegacyMenu);
        return menu;
    }

    static GameObject Panel(GameObject canvas, string name, bool active)
    {
        var panel = new GameObject(name, typeof(RectTransform));
        panel.transform.SetParent(canvas.transform, false);
        panel.SetActive(active);
        return panel;
    }

    static Text LegacyText(GameObject parent, string text, float y)
    {
        var go = new GameObject(text, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        var rect = go.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(800f, 60f);
        rect.anchoredPosition = new Vector2(0f, y);
        Text label = go.AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button LegacyButton(GameObject parent, string text, float y, Action onClick)
    {
        var go = new GameObject(text + " Button", typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        var rect = go.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(300f, 60f);
        rect.anchoredPosition = new Vector2(0f, y);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(() => onClick());
        Text label = LegacyText(go, text, 0f);
        label.GetComponent<RectTransform>().sizeDelta = new Vector2(300f, 60f);
        return button;
    }
}
