// The campaign flow between missions: the scene campaignflow (the kept-alive managers, a player, the
// Campaign, the pause menu, the UI camera and the CampaignPageManager, which loads the pages of the
// stretch additively, one screen below the other) and those pages, each a scene of its own holding
// a PageManager and its screen: the new crew member with the care package (characterV2, character_N,
// care_<cutscene>), the debrief, the workbench with the parts locker, the loadout, and the comic
// pages of each cutscene (with a looping picture); the star map page is StarMapScene's.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class CampaignFlowScenes
{
    public const string Name = "campaignflow";

    public static void Register()
    {
        Add(Name, Flow);
        Add("characterV2", () => Character(true));
        for (int depth = 0; depth < Campaign.DEPTH_COUNT; depth++)
            Add("character_" + depth, () => Character(true));
        Add("debriefV2", Debrief);
        Add("workbenchV2", Workbench);
        Add("loadoutV2", Loadout);
        foreach (var cutscene in FlowContent.Cutscenes)
        {
            foreach (string scene in cutscene.scenes)
                Add(scene, () => Cutscene(cutscene.end && scene == cutscene.scenes[^1]));
            if (cutscene.care)
                Add("care_" + cutscene.name, () => Character(false));
        }
    }

    static void Add(string name, System.Action builder) => SceneManager.Register(name, Inspector.Scene(builder));

    static void Flow()
    {
        FUI fui = SceneParts.PageSceneParts(out LoadScreen loadScreen);

        var go = new GameObject("CampaignFlow", typeof(RectTransform));
        CampaignPageManager pages = go.AddComponent<CampaignPageManager>();
        pages.pageName = "CampaignFlow";
        pages.sceneCamera = fui.GetComponent<Camera>();
        pages.standaloneLoadScreen = loadScreen;
        pages.nextAudioEvent = "Play_Page_Turn";
    }

    /// A page: its PageManager (a slave of the flow's) with the crew profile when it shows one.
    static PageManager Page(string pageName, ProfileDisplay.Tab tab, bool profile = true)
    {
        var go = new GameObject(pageName, typeof(RectTransform));
        PageManager page = go.AddComponent<PageManager>();
        page.pageName = pageName;
        page.gamepadMode = FUI.GamepadCursorMode.GRID;
        page.nextAudioEvent = "Play_Page_Turn";
        if (profile)
        {
            page.profilePrefab = FlowContent.Profile;
            page.defaultProfileTab = tab;
        }
        return page;
    }

    static GameObject Child(Component parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// A comic panel: its Animation's clips, the first one its default, played by name (by its
    /// CutsceneAnimation, not as the page comes alive).
    static CutsceneAnimation Comic(Component parent, string name, params (string clip, float length)[] clips)
    {
        GameObject go = Child(parent, name);
        var animation = go.AddComponent<Animation>();
        animation.playAutomatically = false;
        foreach (var (clip, length) in clips)
            animation.AddClip(new AnimationClip { name = clip, length = length }, clip);
        animation.clip = new AnimationClip { name = clips[0].clip, length = clips[0].length };
        return go.AddComponent<CutsceneAnimation>();
    }

    /// The new crew member's page (newCharacter) or, after a progress cutscene, the top-up care
    /// package (a page of its own name, so the page before it names the care package).
    static void Character(bool newCharacter)
    {
        PageManager page = Page(newCharacter ? "Character" : "CarePackage", ProfileDisplay.Tab.BIO);
        CharacterScreenV2 screen = page.gameObject.AddComponent<CharacterScreenV2>();
        screen.generateNewCharacter = newCharacter;
        // The crate's contents: what a care package gives at most, before the upgrades' rules.
        vp_Inventory crate = page.gameObject.AddComponent<vp_Inventory>();
        crate.InternalUnitBanks = new List<vp_UnitBankInstance>
        {
            new vp_UnitBankInstance(Content.Fuel, 2), new vp_UnitBankInstance(Content.Food, 2),
            new vp_UnitBankInstance(Content.Nanobot, 3), new vp_UnitBankInstance(Content.Resurrect, 1),
        };
        foreach (AmmoItem ammo in Content.Ammo)
            crate.InternalUnitBanks.Add(new vp_UnitBankInstance(ammo, ammo == Content.PistolBullet ? 12 : 4));
        // A progress reward also holds a part.
        if (!newCharacter)
            crate.InternalUnitBanks.Add(new vp_UnitBankInstance(Content.Spring, 1));
        screen.mainBackground = Child(page, "Background").AddComponent<Image>();
        screen.newCharacterStartClip = "NewCharacter";
        screen.carePackageClip = "CarePackage";
        screen.middlePanelAnimation = Comic(page, "MiddlePanel", ("NewCharacter", 0.5f), ("CarePackage", 0.5f));
        screen.stevAnimation = Comic(page, "STEV", ("STEV", 0.5f));
        screen.carePackageArrival = Content.Curve(0f, 1f);
        screen.carePackageArrivalDuration = 0.3f;
        screen.carePackageArrivalDelay = 0.05f;
        screen.carePackageDeliveryDuration = 0.3f;
        screen.carePackageGroupDeliveryDelay = 0.05f;
        screen.carePackageItemDeliveryDelay = 0.02f;
        screen.carePackageGroupFont = Content.SmallFont;
        screen.carePackageLabelDrop = 50f;
        screen.carePackageGroupSpacing = 30f;
        screen.carePackageGroupMargin = 20f;
        screen.carePackageGroupLineHeight = 80f;
        screen.carePackageArea = new Rect(500f, 200f, 900f, 600f);
        screen.carePartBackground = Content.BlankTexture;
        screen.carePartBackgroundScale = 1f;
    }

    static void Debrief()
    {
        PageManager page = Page("Debrief", ProfileDisplay.Tab.STATUS);
        DebriefV2 d = page.gameObject.AddComponent<DebriefV2>();
        Content.Art(d);
        d.regularFont = Content.BodyFont; d.emphasisFont = d.titleFont = d.salvageTitleFont = Content.TitleFont;
        d.profileHighlight = Color.white; d.profileShadow = Color.gray;
        d.titleBackground = new Texture2D(1200, 100) { name = "DebriefTitle" };
        d.titleBackgroundColor = Color.white;
        d.sideIllustration = new Texture2D(400, 700) { name = "DebriefSide" };
        d.sideIllustrationTextX = 1600f; d.sideIllustrationTextY = 300f; d.sideIllustrationTextWidth = 380f; d.sideIllustrationTextHeight = 100f;
        d.stowIllustration = d.recycleIllustration = d.exitIllustration = new Texture2D(400, 250) { name = "DebriefNext" };
        d.salvageTitleOffset = new Vector2(0f, -300f);
        d.majorPartBackground = Color.yellow; d.coreResourceBackground = Color.gray;
        d.sideContainerSize = new Vector2(220f, 150f);
        d.sideContainerTopMargin = 20f; d.sideContainerBottomMargin = 20f;
        d.sideContainerLeftMarginSmall = 130f; d.sideContainerLeftMarginLarge = 150f;
        d.sideContainerInnerMargin = 10f; d.sideContainerInnerSpacing = 40f; d.sideContainerInnerDrop = 20f; d.sideContainerTitledInnerDrop = 40f;
        d.mainBackground = new Texture2D(800, 700) { name = "DebriefMain" };
        d.mainBackgroundColor = Color.gray;
        d.junkAreaLeft = 750f; d.junkAreaRight = 1400f; d.junkAreaTop = 300f; d.junkAreaBottom = 900f;
        d.junkGroupSpacing = 30f; d.junkGroupMargin = 20f; d.junkGroupLineHeight = 80f;
        d.itemLabelDrop = 50f;
        d.itemArrivalTime = 0.3f; d.itemArrivalDelay = 0.05f; d.itemArrivalVert = 200f; d.itemArrivalMaxHoriz = 200f;
        d.itemStowTime = 0.3f; d.itemStowDelay = 0.05f; d.itemRecycleDelay = 0.05f; d.containerProcessDelay = 0.1f;
        d.recycleEffect = FlowContent.Recycle;
    }

    static void Workbench()
    {
        PageManager page = Page("Workbench", ProfileDisplay.Tab.INV);
        WorkbenchScreenV2 w = page.gameObject.AddComponent<WorkbenchScreenV2>();
        Content.Art(w);
        w.workbenchTitleFont = w.workbenchTitleLocateFont = w.partsLockerTitleFont = w.partsLockerRecycleTitleFont = Content.TitleFont;
        w.showWorkbenchAudio = "Play_Workbench_Show"; w.showLocateAudio = "Play_Locate_Show"; w.showPartsLockerAudio = "Play_PartsLocker_Show";
        w.recycleModeStart = "Play_Recycle_Mode"; w.recycleModeEnd = "Stop_Recycle_Mode";
        w.upgradeMainCount = FlowContent.Grid;
        w.upgradeMainMargin = new FUI.BoxMargin { left = 150f, right = 150f, top = 200f, bottom = 200f };
        Texture2D illustration = new Texture2D(400, 250) { name = "WorkbenchIllustration" };
        w.openPartsIllustration = w.nextPageIllustration = w.backToWorkbenchIllustration = illustration;
        w.openPartsButtonOffset = new Vector2(-10f, -10f);
        w.nextPageButtonOffset = new Vector2(-10f, -10f);
        w.backToWorkbenchButtonOffset = new Vector2(10f, -10f);
        w.recycleToggleOffset = new Vector2(20f, 20f);
        w.workbenchBackground = w.partsLockerBackground = Color.gray;
        w.locateBackground = w.partsLockerRecycleBackground = Color.black;
        w.upgradePrefab = FlowContent.UpgradeTile;
        w.progressPrefab = FlowContent.ProgressTile;
        w.upgradeProgressCount = 1;
        w.progressDrop = 40f;
        w.lowerUpgradeOverlayZone = 540f;
        w.partPrefab = FlowContent.PartTile;
        w.partRowWidths = new List<int> { 7, 7, 7 };
        w.partsMargin = new FUI.BoxMargin { left = 120f, right = 120f, top = 200f, bottom = 150f };
        w.confirmationPanel = Color.gray;
        w.confirmationPanelSize = new Vector2(800f, 300f);
        w.confirmationFont = Content.BodyFont;
        w.confirmationCancelButtonOffset = new Vector2(20f, -20f);
        w.confirmationConfirmButtonOffset = new Vector2(-20f, -20f);
        w.recycleTitleOverlayTime = w.locateTitleOverlayTime = 0.3f;
        w.buildHintAnimSpeed = 1f; w.buildHintAnimScale = 0.2f;
        // The build animation: a panel flown over the workbench while its clip plays.
        GameObject anim = Child(page, "UpgradeAnim");
        anim.AddComponent<RectTransform>();
        var clip = new AnimationClip { name = "Build", length = 0.5f };
        Animation build = anim.AddComponent<Animation>();
        build.clip = clip;
        build.playAutomatically = false;
        anim.SetActive(false);
        w.upgradeAnim = anim;
        w.upgradeAnimSize = new Vector2(300f, 300f);
        w.upgradeAnimArea = new FUI.BoxMargin { left = 400f, right = 400f, top = 200f, bottom = 200f };
        w.titleDrop = 450f; w.titleOverlayOffscreenDrop = -200f;
        w.borderAnimTime = 0.3f; w.borderAnimDistance = 100f;
    }

    static void Loadout()
    {
        PageManager page = Page("Loadout", ProfileDisplay.Tab.STATUS);
        LoadoutScreenV2 l = page.gameObject.AddComponent<LoadoutScreenV2>();
        Content.Art(l);
        l.titleFont = Content.TitleFont;
        l.titleDrop = 450f;
        // A slot's title and its equipped item's name stand left-aligned at the top of a box that
        // starts at their anchor, an ammo count right-aligned at the top of one that ends at it.
        l.equipSlotTitleFont = l.equippedItemNameFont = Content.Font("EquipTitleFont", 36f, TMPro.TextAlignmentOptions.TopLeft);
        l.ammoFont = Content.Font("AmmoFont", 36f, TMPro.TextAlignmentOptions.TopRight);
        l.nextPageIllustration = new Texture2D(400, 250) { name = "LoadoutNext" };
        l.nextPageButtonOffset = new Vector2(-10f, -10f);
        l.locationDetailPrefab = MapContent.LocationDetail;
        l.elementsMargin = new FUI.BoxMargin { left = 150f, right = 150f, top = 200f, bottom = 200f };
        l.equippedToUnequippedOffset = new Vector2(250f, 0f);
        l.equippedHitboxSize = new Vector2(200f, 150f);
        l.unequippedHitboxSize = new Vector2(150f, 120f);
        l.backgroundColor = Color.gray;
        l.unequippedBackgroundLeftMargin = l.unequippedBackgroundRightMargin = 100f;
        l.descriptionWidth = 400; l.descriptionPadding = 10f; l.descriptionVerticalMargin = 1.1f;
        l.descriptionTopPadding = l.descriptionBottomPadding = 10f;
        l.actionButtonSize = 40f;
    }

    /// One comic page of a cutscene: its animation plays once when the page is reached; the end
    /// cutscene's last page ends the run when it has played.
    static void Cutscene(bool endsRun)
    {
        PageManager page = Page("Cutscene", ProfileDisplay.Tab.NONE, false);
        page.isCutscene = true;
        page.gamepadMode = FUI.GamepadCursorMode.NONE;
        CutsceneScreen screen = page.gameObject.AddComponent<CutsceneScreen>();
        screen.startAudioEvent = "Play_Cutscene_Page";
        screen.nextPageButtonOffset = new Vector2(-10f, -10f);
        screen.prevPageButtonOffset = new Vector2(10f, 10f);
        // The page's canvas holds an animated picture: it loops its frames, and its animation plays
        // as the page comes alive, whose events at half a second post two sounds through the
        // picture's player (the second cuts the first).
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.transform.SetParent(page.transform, false);
        page.sceneCanvas = canvas.AddComponent<Canvas>();
        var picture = new GameObject("Picture", typeof(RectTransform), typeof(Image));
        picture.transform.SetParent(canvas.transform, false);
        picture.GetComponent<RectTransform>().anchoredPosition = new Vector2(800f, 400f);
        picture.AddComponent<AnimationAudioEventPlayer>();
        var sounds = new AnimationClip { name = "Picture", length = 1f };
        foreach (string sound in new[] { "Play_Page_1", "Play_Page_2" })
            sounds.AddEvent(new AnimationEvent { functionName = "postAudioEvent", stringParameter = sound, time = 0.5f });
        picture.AddComponent<Animation>().clip = sounds;
        ImageAnimator animator = picture.AddComponent<ImageAnimator>();
        SceneParts.SetField(animator, "m_frameTime", 0.25f);
        SceneParts.SetField(animator, "m_sprites", FlowContent.Frames);
        page.drawsGutter = true;
        Comic(page, "Comic", ("Page", 1f)).endsRun = endsRun;
    }
}
