// The objects that the game's scenes share, each made with the inspector values its components
// need: the kept-alive managers (Options, PlatformManager, LoadScreen, Campaign: a later copy of
// one removes itself), the pause menu with its pages, the immediate-mode UI camera, and the smaller
// helpers (demo restart dialog, controller watcher, developer console). Scene builders call them in
// the order the game needs: Options and PlatformManager before the Campaign, the player before the
// Campaign too (its Awake reads the player's upgrades).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

static class SceneParts
{
    public static readonly Color ButtonColor = new Color(0.9f, 0.75f, 0.2f);

    static GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// Sets a private [SerializeField] field, as the inspector does.
    public static void SetField(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    public static Options Options() => Make("Options").AddComponent<Options>();

    /// The platform manager with its desktop platform prefab.
    public static PlatformManager PlatformManager()
    {
        DesktopPlatform desktop = EngineLoop.Asset(() => Inspector.Fill(new GameObject("DesktopPlatform", typeof(DesktopPlatform)))).GetComponent<DesktopPlatform>();
        PlatformManager manager = Make("PlatformManager").AddComponent<PlatformManager>();
        manager.platforms.Add(new PlatformBinding { platform = global::PlatformManager.PlatformType.DESKTOP, platformPrefab = desktop });
        return manager;
    }

    /// A load screen; a page manager's standaloneLoadScreen makes it the kept instance.
    public static LoadScreen LoadScreen()
    {
        LoadScreen screen = Make("LoadScreen").AddComponent<LoadScreen>();
        screen.titleFont = Content.TitleFont;
        screen.hintFont = Content.BodyFont;
        screen.hints = new List<string> { "LoadScreen/Hint1", "LoadScreen/Hint2" };
        return screen;
    }

    /// The campaign with what its Awake and the menus read: traits, photos, modes and the
    /// per-difficulty and per-depth tables. Its ship and location lists stay for the scenes that
    /// use them to fill.
    public static Campaign Campaign()
    {
        Campaign campaign = Make("Campaign").AddComponent<Campaign>();
        campaign.characterTraits = Content.MakeTraits();
        campaign.photos = Content.MakePhotos();
        campaign.nonLevelLocations = new List<CampaignLocation>();
        campaign.startCharacters = new Character.CharacterData[0];
        campaign.defaultMode = Content.MakeDefaultMode();
        campaign.challengeModes = Content.MakeChallengeModes();
        // Sparks where a longer reach than the player's own (a challenge's) interacts.
        campaign.superInterractEffect = MissionPrefabs.Get("Sparks");
        // Cakewalk, Easy, Normal, Hard, Insane.
        campaign.difficultyPlayerDamageMultipliers = new[] { 0.25f, 0.5f, 1f, 1.5f, 2f };
        campaign.difficultyOxygenMultipliers = new[] { 2f, 1.5f, 1f, 0.9f, 0.8f };
        campaign.difficultyStunDurationMultipliers = new[] { 2f, 1.5f, 1f, 0.75f, 0.5f };
        campaign.difficultyAmmoCountMultipliers = new[] { 2f, 1.5f, 1f, 0.75f, 0.5f };
        campaign.difficultyAmmoChanceMultipliers = new[] { 2f, 1.5f, 1f, 0.75f, 0.5f };
        campaign.difficultyNormalFoodDropRate = new[] { 1f, 0.8f, 0.6f, 0.5f, 0.4f }.Select(c => new LootDropRates.DropRate { chance = c }).ToArray();
        campaign.harmfulNonLevelDifficultyMultipliers = new[] { 0.5f, 0.75f, 1f, 1.25f, 1.5f };
        campaign.beneficialNonLevelDifficultyMultipliers = new[] { 1.5f, 1.25f, 1f, 0.75f, 0.5f };
        campaign.harmfulEntityDifficultyMultipliers = new[] { 0.5f, 0.75f, 1f, 1.25f, 1.5f };
        campaign.beneficialEntityDifficultyMultipliers = new[] { 1.5f, 1.25f, 1f, 0.75f, 0.5f };
        // Depths 1 to 5.
        campaign.normalHackWeightByDepth = new[] { 1f, 1f, 1f, 1f, 1f };
        campaign.hardHackWeightByDepth = new[] { 0.5f, 0.5f, 0.5f, 0.5f, 0.5f };
        MapContent.Apply(campaign);
        FlowContent.Apply(campaign);
        return campaign;
    }

    /// What the start menu and the campaign flow both hold: the kept managers, a player (which the
    /// load screen keeps inactive on these pages), the pause menu and its dialogs, the console, and
    /// the UI camera with the comic gutters.
    public static FUI PageSceneParts(out LoadScreen loadScreen)
    {
        Options();
        PlatformManager();
        loadScreen = LoadScreen();
        PlayerPrefab.Place();
        Campaign();
        PauseMenu();
        DemoRestartDialog();
        ControllerWatcher();
        ConsoleCommands();
        FUI fui = UICamera();
        fui.gameObject.AddComponent<ComicGutters>();
        return fui;
    }

    /// The camera the immediate-mode UI draws on (it works in OnPreRender), tagged MainCamera.
    public static FUI UICamera()
    {
        GameObject go = Make("UICamera");
        go.tag = "MainCamera";
        go.AddComponent<Camera>();
        FUI fui = go.AddComponent<FUI>();
        fui.defaultMaterial = Material("Default"); fui.colorizeMaterial = Material("Colorize");
        fui.fullAlphaMaterial = Material("FullAlpha"); fui.additiveMaterial = Material("Additive");
        fui.default9SliceMaterial = Material("Default9Slice"); fui.colorize9SliceMaterial = Material("Colorize9Slice");
        fui.additive9SliceMaterial = Material("Additive9Slice"); fui.defaultSliderMaterial = Material("DefaultSlider");
        fui.colorizeSliderMaterial = Material("ColorizeSlider"); fui.gutterMaterial = Material("Gutter");
        fui.progressBarMaterial = Material("ProgressBar"); fui.darkenMaterial = Material("Darken");
        fui.cutoutMaterial = Material("Cutout"); fui.uncutoutMaterial = Material("Uncutout");
        fui.comicPreprocess = Material("ComicPreprocess");
        fui.plainTexture = Content.BlankTexture;
        fui.buttonSprite = fui.keyInputSprite = fui.sliderSprite = fui.sliderBar = Content.BlankSprite;
        fui.buttonLabelFont = Content.ButtonFont;
        fui.buttonLabelLargeFont = Content.LargeButtonFont;
        fui.keyInputFont = fui.sliderValueFont = fui.eventTextFont = fui.tooltipFont = Content.SmallFont;
        fui.sliderLabelFont = Content.SliderLabelFont;
        fui.buttonHeight = 70f;
        fui.minButtonWidth = 200f;
        fui.buttonDrop = new Vector2(6f, 6f);
        fui.buttonDepress = 0.5f;
        fui.defaultButtonColor = ButtonColor;
        fui.toggledButtonBrightness = 0.7f;
        fui.disabledButtonColor = Color.gray;
        fui.buttonLabelMarginLeft = 30f;
        fui.buttonLabelMarginRight = 30f;
        fui.keyInputHeight = 60f;
        fui.sliderHeight = 50f;
        fui.sliderBarInset = 8f;
        fui.sliderDrop = new Vector2(4f, 4f);
        fui.defaultSliderColor = ButtonColor;
        fui.backgroundSliderColor = Color.gray;
        fui.disabledSliderColor = Color.gray;
        fui.sliderLabelMargin = 20f;
        fui.tooltipMargin = fui.tooltipPadding = new Vector2(10f, 10f);
        // Sounds: strings are never null in the inspector; the inactive ones play nothing.
        fui.defaultButtonHoverSound = fui.defaultSliderHoverSound = "Play_UI_Hover";
        fui.defaultButtonUnhoverSound = fui.defaultSliderUnhoverSound = "";
        fui.defaultButtonPressSound = "Play_UI_Click";
        fui.defaultSliderInteractSound = "Play_UI_Slider";
        fui.defaultButtonInactiveHoverSound = fui.defaultButtonInactiveUnhoverSound = fui.defaultButtonInactivePressSound = "";
        fui.defaultSliderInactiveHoverSound = fui.defaultSliderInactiveUnhoverSound = fui.defaultSliderInactiveInteractSound = "";
        fui.positiveTraitAudio = "Play_Trait_Positive";
        fui.negativeTraitAudio = "Play_Trait_Negative";
        fui.controllerPromptsPrefab = ControllerPrompts();
        return fui;
    }

    /// The pad button glyphs drawn beside buttons bound to an input (a blank glyph a button of a
    /// plain pad, each naming the action it stands for, but the profile's tab hints, drawn by
    /// name); any pad uses the default layout.
    static ControllerPrompts ControllerPrompts()
    {
        var elements = new List<ControllerPrompts.ControllerType.Element>();
        foreach (var (button, action) in new[] { ("A", "Accept1"), ("B", "Cancel"), ("X", "Interact"), ("Y", "Reload"),
            ("Start", "Menu"), ("LB", "Scroll Left"), ("RB", "Scroll Right"), ("Left DPad Alt", ""), ("Right DPad Alt", "") })
            elements.Add(new ControllerPrompts.ControllerType.Element { elementIdentifierName = button, action = action, texture = new Texture2D(64, 64) { name = "Prompt " + button } });
        GameObject go = EngineLoop.Asset(() => new GameObject("ControllerPrompts", typeof(ControllerPrompts)));
        ControllerPrompts prompts = go.GetComponent<ControllerPrompts>();
        prompts.defaultController = new ControllerPrompts.ControllerType { name = "Gamepad", elements = elements };
        prompts.controllerTypes = new List<ControllerPrompts.ControllerType>();
        Inspector.Fill(go);
        return prompts;
    }

    static Material Material(string name) => new Material { name = name };

    /// The pause menu and its pages: the main page leads to options (audio, graphics with its
    /// keep-changes page, controller), language, difficulty, restart and quit; the controller
    /// watcher opens the controller-disconnected page.
    public static PauseMenu PauseMenu()
    {
        GameObject go = Make("PauseMenu");
        PauseMenu menu = go.AddComponent<PauseMenu>();
        menu.titleFont = Content.TitleFont;
        menu.bodyFont = Content.BodyFont;
        menu.buttonColor = ButtonColor;

        MainPauseScreen main = Page<MainPauseScreen>(go);
        OptionsScreen options = Page<OptionsScreen>(go);
        options.audioScreen = Page<AudioOptionsScreen>(go);
        GraphicsOptionsScreen graphics = Page<GraphicsOptionsScreen>(go);
        graphics.keepChangesScreen = Page<KeepChangesScreen>(go);
        options.graphicsScreen = graphics;
        ControllerOptionsScreen controller = Page<ControllerOptionsScreen>(go);
        controller.controllerLayouts = new[]
        {
            new ControllerOptionsScreen.ControllerLayoutInfo
            {
                platform = global::PlatformManager.PlatformType.DESKTOP, controllerImage = Content.BlankTexture,
                // Beside the pad's picture, each of its buttons' gameplay action (its name under Action/).
                controllerLabels = new[]
                {
                    ("Zoom", -300, -120), ("SetPrevWeapon", -300, -80), ("Map", -300, -20), ("Run", -300, 40),
                    ("Attack", 300, -120), ("SetNextWeapon", 300, -80), ("Menu", 300, -20), ("Reload", 300, 20),
                    ("Interact", 300, 60), ("Jump", 300, 100), ("Crouch", 300, 140),
                }.Select(l => new ControllerOptionsScreen.ControllerLabel { label = l.Item1, x = l.Item2, y = l.Item3, font = Content.SmallFont }).ToArray(),
            },
        };
        options.controllerScreen = controller;
        main.optionsScreen = options;
        main.languageScreen = Page<LanguageScreen>(go);
        DifficultyScreen difficulty = Page<DifficultyScreen>(go);
        // As wide as the options' sliders: the new-run page's weapon restriction names need it.
        difficulty.sliderWidth = global::OptionsScreen.defaultSliderWidth;
        main.difficultyScreen = difficulty;
        main.restartScreen = Page<RestartConfirmScreen>(go);
        main.quitScreen = Page<QuitConfirmScreen>(go);
        ControllerDisconnectScreen disconnected = Page<ControllerDisconnectScreen>(go);
        SetField(disconnected, "m_warningFont", Content.TitleFont);
        SetField(disconnected, "m_buttonColor", ButtonColor);
        main.controllerDisconnectScreen = disconnected;
        menu.mainScreen = main;
        return menu;
    }

    static T Page<T>(GameObject menu) where T : PauseMenuScreen
    {
        T page = Make(typeof(T).Name, menu.transform).AddComponent<T>();
        page.background = Content.BlankSprite;
        return page;
    }

    public static DemoRestartDialog DemoRestartDialog()
    {
        DemoRestartDialog dialog = Make("DemoRestartDialog").AddComponent<DemoRestartDialog>();
        dialog.background = Content.BlankSprite;
        dialog.width = 1000f;
        dialog.titleFont = Content.TitleFont;
        dialog.bodyFont = Content.BodyFont;
        dialog.buttonColor = ButtonColor;
        return dialog;
    }

    public static ControllerWatcher ControllerWatcher() => Make("ControllerWatcher").AddComponent<ControllerWatcher>();

    public static ConsoleCommands ConsoleCommands() => Make("ConsoleCommands").AddComponent<ConsoleCommands>();
}
