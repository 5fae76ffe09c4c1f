// The older uGUI screens, each a scene of its own: the start menu `startmenu`, the star map
// `campaignmap`, the new clone with the goods it keeps `character`, the debrief `debrief`, the
// workbench with its parts locker `workbench`, the loadout with the run's counters `loadout` and
// the victory label `victory`. The start menu holds the kept managers as startmenuV2 does; the
// others are pages, whose Campaign, player and load screen come from the scenes before them (the
// player's HUD switched off, as in the start menu): each has its own event system (one that stands
// aside for an event system already there), the UI camera and a canvas, and on the page object the
// screen with a PageManager after it (scaling the canvas and telling the screen when it is
// navigated to, arrived at and left). Buttons are wired to the screen's handlers.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class LegacyScenes
{
    public static void Register()
    {
        Add("startmenu", StartMenu);
        Add("campaignmap", CampaignMap);
        Add("character", Character);
        Add("debrief", Debrief);
        Add("workbench", Workbench);
        Add("loadout", Loadout);
        Add("victory", () => Page<Text>("Victory").gameObject.AddComponent<Victory>());
    }

    static void Add(string name, System.Action builder) => SceneManager.Register(name, Inspector.Scene(builder));

    /// The kept player's HUD goes off: a page has no level for it (and the player runs on after
    /// the older respawn and debrief screens show it again).
    static void HudOff()
    {
        if (PlayerPersistence.instance != null) ShipHUD.SwitchFor(PlayerPersistence.instance, false);
    }

    /// A UI object under parent, its centre at (x, y) from the parent's centre.
    static GameObject Rect(GameObject parent, string name, float x, float y, float width, float height, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        var rect = go.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(width, height);
        rect.anchoredPosition = new Vector2(x, y);
        go.SetActive(active);
        return go;
    }

    /// A UI object stretched over a share of its parent (anchors from min to max).
    static GameObject Stretch(GameObject parent, string name, Vector2 min, Vector2 max)
    {
        GameObject go = Rect(parent, name, 0f, 0f, 0f, 0f);
        var rect = go.GetComponent<RectTransform>();
        rect.anchorMin = min;
        rect.anchorMax = max;
        return go;
    }

    static Text Label(GameObject parent, string name, float x, float y, string text = "", float width = 500f)
    {
        Text label = Rect(parent, name, x, y, width, 50f).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static TextMeshProUGUI Tmp(GameObject parent, string name, float x, float y, float width = 400f) =>
        Rect(parent, name, x, y, width, 50f).AddComponent<TextMeshProUGUI>();

    /// A button with its label; a click calls onClick.
    static Button Button(GameObject parent, string text, float x, float y, UnityAction onClick)
    {
        GameObject go = Rect(parent, text + " Button", x, y, 300f, 60f);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        Label(go, "Label", 0f, 0f, text, 300f);
        return button;
    }

    static Image Picture(GameObject parent, string name, float x, float y, float size, bool active = true)
    {
        Image image = Rect(parent, name, x, y, size, size, active).AddComponent<Image>();
        image.sprite = Content.BlankSprite;
        return image;
    }

    /// A page: its event system, the UI camera, a canvas, and the page object over the canvas with the
    /// screen T and then the page manager.
    static T Page<T>(string name) where T : Component
    {
        HudOff();
        new GameObject("EventSystem").AddComponent<AdditiveLevelEventSystem>();
        FUI fui = SceneParts.UICamera();
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
        GameObject page = Stretch(canvas, name, Vector2.zero, Vector2.one);
        T screen = page.AddComponent<T>();
        PageManager pages = page.AddComponent<PageManager>();
        pages.pageName = name;
        pages.sceneCamera = fui.GetComponent<Camera>();
        pages.sceneCanvas = canvas.GetComponent<Canvas>();
        return screen;
    }

    /// The older start menu: the start panel (Continue, New Game, the developers' quick-loads of the
    /// saves at the start of depths 2 to 5 and the language list), the panel that asks before a save
    /// is overwritten, the difficulty panel, and the intro comic, whose end starts the run at the
    /// difficulty picked.
    static void StartMenu()
    {
        SceneParts.PageSceneParts(out _);
        HudOff();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        StartMenu menu = new GameObject("StartMenu").AddComponent<StartMenu>();

        menu.startPanel = Stretch(canvas, "StartPanel", Vector2.zero, Vector2.one);
        menu.continueButton = Button(menu.startPanel, "Continue", 0f, 280f, () => Campaign.instance.onContinueGame()).gameObject;
        Button newGame = Button(menu.startPanel, "New Game", 0f, 200f, menu.onNewGame);
        UnityAction[] devLoads = { menu.devLoad1, menu.devLoad2, menu.devLoad3, menu.devLoad4 };
        for (int i = 0; i < devLoads.Length; i++)
            Button(menu.startPanel, "Depth " + (i + 2), 0f, -80f * i, devLoads[i]);
        // The language list (the localisation plug-in's dropdown): the current language is chosen,
        // choosing another switches to it.
        GameObject languages = Rect(menu.startPanel, "Languages", 0f, -400f, 300f, 60f);
        languages.AddComponent<Dropdown>();
        languages.AddComponent<I2.Loc.SetLanguageDropdown>();

        menu.confirmPanel = Stretch(canvas, "ConfirmPanel", Vector2.zero, Vector2.one);
        menu.confirmNewGameText = Label(menu.confirmPanel, "NewGameText", 0f, 200f, "Overwrite the saved game?", 800f).gameObject;
        menu.confirmDevLoadText = Label(menu.confirmPanel, "DevLoadText", 0f, 200f, "Overwrite the saved game with a developer save?", 800f).gameObject;
        Button confirm = Button(menu.confirmPanel, "Confirm", 0f, 0f, menu.onConfirm);
        Button(menu.confirmPanel, "Back", 0f, -80f, menu.onCancel);
        menu.confirmPanel.SetActive(false);

        menu.difficultyPanel = Stretch(canvas, "DifficultyPanel", Vector2.zero, Vector2.one);
        Button normal = null;
        var difficulties = new (string name, UnityAction handler)[] { ("Cakewalk", menu.onDifficultyCakewalk), ("Easy", menu.onDifficultyEasy),
            ("Normal", menu.onDifficultyNormal), ("Hard", menu.onDifficultyHard), ("Insane", menu.onDifficultyInsane) };
        for (int i = 0; i < difficulties.Length; i++)
        {
            Button b = Button(menu.difficultyPanel, difficulties[i].name, 0f, 160f - 80f * i, difficulties[i].handler);
            if (i == 2) normal = b;
        }
        menu.difficultyPanel.SetActive(false);
        menu.defaultButtons = new List<Button> { newGame, confirm, normal };

        menu.introComic = new GameObject("IntroComic");
        var comic = new GameObject("Comic");
        comic.transform.SetParent(menu.introComic.transform, false);
        comic.AddComponent<Animation>().clip = new AnimationClip { name = "Intro", length = 2f };
        comic.AddComponent<CutsceneAnimation>().startsNewGame = true;
        menu.introComic.SetActive(false);
    }

    /// The older star map: the map area its location buttons and road markers go in, the details of
    /// the location picked, the status of the crew and the buttons to travel, board (which starts
    /// the mission there) and rest.
    static void CampaignMap()
    {
        CampaignMapScreen screen = Page<CampaignMapScreen>("CampaignMap");
        GameObject page = screen.gameObject;
        screen.mapArea = Rect(page, "MapArea", -400f, 0f, 1000f, 900f);
        screen.locationButtonPrefab = EngineLoop.Asset(() =>
        {
            GameObject go = Rect(null, "LocationButton", 0f, 0f, 48f, 48f);
            go.AddComponent<Image>();
            LocationButton location = go.AddComponent<LocationButton>();
            go.AddComponent<Button>().onClick.AddListener(location.onClick);
            Picture(go, "PartHighlight", 0f, 0f, 64f).enabled = false;
            return go;
        });
        screen.roadMarkerPrefab = EngineLoop.Asset(() => Picture(null, "RoadMarker", 0f, 0f, 8f).gameObject);
        screen.progressPanel = Rect(page, "ProgressPanel", -400f, 470f, 1000f, 40f);
        screen.progressArrow = Picture(screen.progressPanel, "ProgressArrow", -480f, 0f, 32f).gameObject;

        screen.healthStatusText = Label(page, "Health", 250f, 470f, "", 250f);
        screen.foodStatusText = Label(page, "Food", 500f, 470f, "", 250f);
        screen.fuelStatusText = Label(page, "Fuel", 750f, 470f, "", 250f);
        screen.shipClassText = Label(page, "ShipClass", 550f, 380f);
        screen.majorPartText = Label(page, "MajorPart", 550f, 320f);
        screen.majorPartOutOfRangeText = Label(page, "MajorPartOutOfRange", 550f, 320f, "Parts out of scan range");
        screen.traitText = Enumerable.Range(0, 3).Select(i => Label(page, "Trait" + (i + 1), 550f, 260f - 50f * i)).ToArray();
        screen.traitOutOfRangeText = Label(page, "TraitOutOfRange", 550f, 260f, "Traits out of scan range");
        screen.descriptionText = Label(page, "Description", 550f, 50f);
        screen.descriptionText.GetComponent<RectTransform>().sizeDelta = new Vector2(500f, 200f);
        screen.npcText = Label(page, "Npcs", 500f, -120f, "", 400f);
        screen.npcCountText = Label(page, "NpcCounts", 750f, -120f, "", 100f);
        screen.npcOutOfRangeText = Label(page, "NpcOutOfRange", 550f, -120f);
        // The toggle's label is the screen's to write.
        screen.descriptionToggle = Button(page, "", 550f, -220f, screen.toggleDescription);
        screen.travelButton = Button(page, "Travel", 550f, -310f, screen.moveToSelectedLocation);
        screen.boardButton = Button(page, "Board", 550f, -310f, null);
        screen.boardButton.onClick.AddListener(screen.boardButton.gameObject.AddComponent<StartMissionButton>().onClick);
        screen.unreachableButton = Button(page, "Unreachable", 550f, -310f, null);
        screen.insufficientFuelButton = Button(page, "Insufficient fuel", 550f, -310f, null);
        Button(page, "Rest", 550f, -400f, screen.onRestButton);
        screen.profilePrefab = FlowContent.Profile;
        screen.defaultProfileTab = ProfileDisplay.Tab.STATUS;
        // The part's and the traits' tooltip, shown below them (over the description) while the
        // pointer is on one.
        GameObject tooltip = Rect(page, "Tooltip", 550f, 40f, 500f, 140f, false);
        TextMeshProUGUI tooltipLabel = Tmp(tooltip, "Text", 0f, 0f, 500f);
        foreach (Text text in screen.traitText.Append(screen.majorPartText))
        {
            TooltipEventHandler handler = text.gameObject.AddComponent<TooltipEventHandler>();
            handler.tooltip = tooltip;
            handler.tooltipLabel = tooltipLabel;
        }
    }

    /// The older new-clone page: the clone's name, sex and two traits; the goods a new clone gets
    /// back (Respawn: of the fuel and the ammunition it holds, what the upgrades keep), one row each;
    /// and the clone's photo panel, a comic panel that envelops its strip at 16:9 at most
    /// (CappedAspectRatioFitter), its corners cut at a fixed size (AnchoredPolygon), an outline of the
    /// same shape (ClonePolygon), above a column whose width follows the screen's shape
    /// (AspectRatioWidthScaler).
    static void Character()
    {
        NewCharacterManager clone = Page<NewCharacterManager>("Character");
        GameObject page = clone.gameObject;
        GameObject strip = Stretch(page, "PhotoStrip", new Vector2(0.05f, 0.55f), new Vector2(0.6f, 0.95f));
        GameObject panel = Rect(strip, "PhotoPanel", 0f, 0f, 100f, 100f);
        var fitter = panel.AddComponent<CappedAspectRatioFitter>();
        fitter.aspectRatio = 16f / 9f;
        fitter.aspectMode = CappedAspectRatioFitter.AspectMode.EnvelopeParent;
        var shape = panel.AddComponent<AnchoredPolygon>();
        shape.points = new List<Vector2> { new Vector2(0.2f, 0.2f), new Vector2(0.8f, 0.2f), new Vector2(0.8f, 0.8f), new Vector2(0.2f, 0.8f) };
        shape.anchors = new List<AnchoredPolygon.AnchorType> { AnchoredPolygon.AnchorType.TOP_LEFT, AnchoredPolygon.AnchorType.TOP_RIGHT,
            AnchoredPolygon.AnchorType.BOTTOM_RIGHT, AnchoredPolygon.AnchorType.BOTTOM_LEFT };
        Stretch(panel, "Outline", Vector2.zero, Vector2.one).AddComponent<ClonePolygon>().source = shape;
        GameObject column = Stretch(page, "DetailColumn", new Vector2(0.05f, 0.05f), new Vector2(0.6f, 0.5f));
        column.AddComponent<AspectRatioWidthScaler>();

        clone.nameText = Label(column, "Name", 0f, 180f);
        clone.genderText = Label(column, "Gender", 0f, 120f);
        clone.trait1Text = Label(column, "Trait1", -250f, 40f, "", 450f);
        clone.trait1DetailText = Label(column, "Trait1Detail", -250f, -20f, "", 450f);
        clone.trait2Text = Label(column, "Trait2", 250f, 40f, "", 450f);
        clone.trait2DetailText = Label(column, "Trait2Detail", 250f, -20f, "", 450f);

        Respawn respawn = Rect(page, "Respawn", 600f, 0f, 500f, 800f).AddComponent<Respawn>();
        respawn.entryPrefab = EngineLoop.Asset(() =>
        {
            GameObject row = Rect(null, "Goodie", 0f, 0f, 500f, 50f);
            GoodieEntry entry = row.AddComponent<GoodieEntry>();
            entry.typeText = Label(row, "Type", -100f, 0f, "", 300f);
            entry.countText = Label(row, "Count", 175f, 0f, "", 150f);
            return row;
        }).GetComponent<GoodieEntry>();
        respawn.goodies = Rect(respawn.gameObject, "Goodies", 0f, 350f, 500f, 100f).GetComponent<RectTransform>();
        // What a new clone may get back at most, before the upgrades' rules.
        respawn.gameObject.AddComponent<vp_Inventory>().InternalUnitBanks = new List<vp_UnitBankInstance>
        {
            new vp_UnitBankInstance(Content.Fuel, 3), new vp_UnitBankInstance(Content.PistolBullet, 12), new vp_UnitBankInstance(Content.ShotgunShell, 6),
        };

    }

    /// The older debrief: its title and a row a part of the haul (kept or recycled, with what it
    /// was recycled into).
    static void Debrief()
    {
        Debrief debrief = Page<Debrief>("Debrief");
        GameObject page = debrief.gameObject;
        debrief.title = Label(page, "Title", 0f, 420f);
        debrief.entryPrefab = EngineLoop.Asset(() =>
        {
            GameObject row = Rect(null, "Row", 0f, 0f, 900f, 30f);
            LootEntry entry = row.AddComponent<LootEntry>();
            entry.typeText = Label(row, "Type", -300f, 0f, "", 300f);
            entry.countText = Label(row, "Count", 0f, 0f, "", 300f);
            entry.totalText = Label(row, "Total", 300f, 0f, "", 300f);
            return row;
        }).GetComponent<LootEntry>();
        debrief.ammo = Rect(page, "Ammo", 0f, 0f, 900f, 600f).GetComponent<RectTransform>();
        debrief.components = Rect(page, "Components", -500f, -400f, 400f, 100f).GetComponent<RectTransform>();
        debrief.resources = Rect(page, "Resources", 500f, -400f, 400f, 100f).GetComponent<RectTransform>();
    }

    /// The older loadout: the run's counters (clone generation, day, fuel), a row a slot of the
    /// player's equipment with a button a weapon built, and Launch, which turns to the next page: the page that starts the mission when it is shown.
    static void Loadout()
    {
        LoadoutManager loadout = Page<LoadoutManager>("Loadout");
        // Its counters read the kept player, awake here as after Debrief and Respawn (its HUD off).
        if (PlayerPersistence.instance != null) PlayerPersistence.instance.gameObject.SetActive(true);
        GameObject page = loadout.gameObject;
        loadout.slots = Enumerable.Range(0, 3).Select(s => new LoadoutManager.SlotInterface
        {
            title = Label(page, "Slot" + s, -600f, 250f - 200f * s, "", 300f),
            buttons = Enumerable.Range(0, 2).Select(b =>
            {
                GameObject go = Rect(page, "Item" + s + b, -200f + 400f * b, 250f - 200f * s, 350f, 80f);
                go.AddComponent<Image>();
                LoadoutItemButton item = go.AddComponent<LoadoutItemButton>();
                go.AddComponent<Button>().onClick.AddListener(item.onClick);
                Label(go, "Label", 0f, 0f, "", 350f);
                return item;
            }).ToArray(),
        }).ToArray();
        Label(page, "Clones", -600f, 420f, "", 400f).gameObject.AddComponent<CloneCount>();
        Label(page, "Day", -150f, 420f, "", 400f).gameObject.AddComponent<DayCount>();
        Label(page, "Fuel", 300f, 420f, "", 400f).gameObject.AddComponent<FuelCount>();
        Button(page, "Launch", 600f, -400f, page.GetComponent<PageManager>().onNextButton);
        Stretch(page.transform.parent.gameObject, "StartMission", Vector2.zero, Vector2.one).AddComponent<StartMissionPage>();
    }

    /// The older workbench: the upgrades (a tile each, which builds it when clicked; a progress
    /// upgrade asks first) and the parts locker, which builds parts from materials or recycles them
    /// into materials. Each is a comic focus root whose shade shows while the other has the focus;
    /// the profile tabs list the parts held.
    static void Workbench()
    {
        WorkbenchScreen w = Page<WorkbenchScreen>("Workbench");
        GameObject page = w.gameObject;
        w.showWorkbenchAudio = "Play_Workbench_Show"; w.showPartsLockerAudio = "Play_PartsLocker_Show";
        w.recycleModeStart = "Play_Recycle_Mode"; w.recycleModeEnd = "Stop_Recycle_Mode";
        w.workbench = FocusPanel(page, "Upgrades", out w.upgradeFocusRoot);
        w.partsLocker = FocusPanel(page, "PartsLocker", out _);

        UpgradeOverlay upgradeOverlay = Rect(page, "UpgradeOverlay", 0f, 0f, 300f, 100f).AddComponent<UpgradeOverlay>();
        upgradeOverlay.description = Rect(upgradeOverlay.gameObject, "Description", 0f, -200f, 400f, 150f).GetComponent<RectTransform>();
        upgradeOverlay.descriptionTitle = Tmp(upgradeOverlay.description.gameObject, "Title", 0f, 40f);
        upgradeOverlay.descriptionBody = Tmp(upgradeOverlay.description.gameObject, "Body", 0f, -20f);
        var tiles = new (string upgrade, int levels)[] { ("Shotgun", 1), ("GrenadeThrower", 1), ("Health", 2), ("DepthProgress", 5) };
        for (int i = 0; i < tiles.Length; i++)
        {
            GameObject go = Rect(w.workbench, tiles[i].upgrade, 0f, 0f, 200f, 200f);
            var rect = go.GetComponent<RectTransform>();
            rect.anchorMin = rect.anchorMax = new Vector2(0.2f + 0.2f * i, 0.65f);
            UpgradeElement tile = go.AddComponent<UpgradeElement>();
            tile.baseUpgradeName = tiles[i].upgrade;
            tile.overlay = upgradeOverlay;
            tile.reveal = "Play_Upgrade_Reveal"; tile.readyToBuild = "Play_Upgrade_Ready"; tile.build = "Play_Upgrade_Build";
            tile.cantBuild = "Play_Upgrade_CantBuild";
            tile.glow = Picture(go, "Glow", 0f, 0f, 220f).gameObject;
            tile.unknown = Picture(go, "Unknown", 0f, 0f, 200f).gameObject;
            tile.blueprint = Picture(go, "Blueprint", 0f, 0f, 200f).gameObject;
            tile.items = Enumerable.Range(1, tiles[i].levels).Select(level => Picture(go, "Mk" + level, 0f, 0f, 160f, false).gameObject).ToArray();
            Label(go, "Name", 0f, 0f, tiles[i].upgrade, 200f);
        }
        Button(w.workbench, "Parts Locker", 0f, -400f, w.showPartsLocker);
        // The crafting list: a toggle for each of the player's upgrades, named after it, with a
        // check (built, green) and a cross (its parts wanting, red); switching one on builds it.
        CraftingManager crafting = Rect(w.workbench, "CraftingList", 0f, 0f, 0f, 0f).AddComponent<CraftingManager>();
        Sprite check = Content.Picture("Check"), cross = Content.Picture("Cross");
        Upgrade[] upgrades = PlayerPersistence.instance.GetComponent<Upgrades>().upgrades;
        for (int i = 0; i < upgrades.Length; i++)
        {
            GameObject go = Rect(crafting.gameObject, upgrades[i].internalName, -450f + 250f * (i / 9), 30f - 38f * (i % 9), 240f, 36f);
            go.AddComponent<Image>();
            CraftToggle toggle = go.AddComponent<CraftToggle>();
            toggle.upgrade = upgrades[i];
            toggle.craftingManager = crafting;
            go.AddComponent<ToggleButton>().onValueChanged.AddListener(toggle.onValueChanged);
            Label(go, "Name", 0f, 0f, upgrades[i].internalName, 200f);
            (toggle.checkImage = Picture(go, "Check", -105f, 0f, 24f)).sprite = check;
            (toggle.crossImage = Picture(go, "Cross", -105f, 0f, 24f)).sprite = cross;
        }

        PartOverlay partOverlay = Rect(page, "PartOverlay", 0f, 0f, 300f, 100f).AddComponent<PartOverlay>();
        partOverlay.description = Rect(partOverlay.gameObject, "Description", 0f, -150f, 400f, 100f).GetComponent<RectTransform>();
        partOverlay.descriptionTitle = Tmp(partOverlay.description.gameObject, "Title", 0f, 20f);
        partOverlay.descriptionBody = Tmp(partOverlay.description.gameObject, "Body", 0f, -20f);
        w.partsBuildMode = Label(w.partsLocker, "BuildTitle", 0f, 420f, "Build parts from materials").gameObject;
        w.partsRecycleMode = Label(w.partsLocker, "RecycleTitle", 0f, 420f, "Recycle parts into materials").gameObject;
        w.partsRecycleMode.SetActive(false);
        PartItem[] parts = { Content.Lens, Content.Battery, Content.Gearbox, Content.DroneController };
        for (int i = 0; i < parts.Length; i++)
        {
            PartItem part = parts[i];
            GameObject go = Rect(w.partsLocker, part.name, 0f, 0f, 150f, 150f);
            var rect = go.GetComponent<RectTransform>();
            rect.anchorMin = rect.anchorMax = new Vector2(0.15f + 0.175f * i, 0.6f);
            var element = go.AddComponent<UnityEngine.UI.PartElement>();
            element.part = part;
            element.overlay = partOverlay;
            element.build = "Play_Part_Build"; element.recycle = "Play_Part_Recycle"; element.cantBuild = "Play_Part_CantBuild";
            element.icon = Picture(go, "Icon", 0f, 0f, 150f);
            element.countText = Tmp(go, "Count", 50f, -60f, 80f);
            Label(go, "Name", 0f, 0f, part.singularName, 150f);
        }
        Button(w.partsLocker, "Build", -400f, -400f, w.showPartsBuild);
        Button(w.partsLocker, "Recycle", 0f, -400f, w.showPartsRecycle);
        Button(w.partsLocker, "Back", 400f, -400f, w.returnFromPartsLocker);

        GameObject tabs = Rect(page, "ProfileTabs", -750f, 0f, 300f, 600f);
        tabs.AddComponent<ProfileTabs>().inventoryList = Tmp(tabs, "Inventory", 0f, 0f, 300f);

        // Over the rest, shown when a progress upgrade is clicked.
        w.confirmOverlay = Rect(page, "ConfirmProgress", 0f, 0f, 800f, 300f, false).AddComponent<ConfirmProgress>();
        w.confirmOverlay.gameObject.AddComponent<Image>();
        Label(w.confirmOverlay.gameObject, "Question", 0f, 80f, "Build the next stage of the progress?", 700f);
        Button(w.confirmOverlay.gameObject, "Confirm", -200f, -80f, w.confirmOverlay.OnConfirm);
        Button(w.confirmOverlay.gameObject, "Cancel", 200f, -80f, w.confirmOverlay.OnCancel);
    }

    /// A panel over the page that is a comic focus root: its backdrop, and the shade over the backdrop
    /// that shows while it has no focus.
    static GameObject FocusPanel(GameObject page, string name, out ComicFocusRoot root)
    {
        GameObject panel = Stretch(page, name, Vector2.zero, Vector2.one);
        panel.AddComponent<Image>();
        root = panel.AddComponent<ComicFocusRoot>();
        Image shade = Stretch(panel, "Shade", Vector2.zero, Vector2.one).AddComponent<Image>();
        shade.color = new Color(0f, 0f, 0f, 0.5f);
        root.desaturators = new List<GameObject> { shade.gameObject };
        return panel;
    }
}
