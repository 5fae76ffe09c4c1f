// The campaign flow's content in its plainest working form: the cutscenes the flow plays (by name,
// each a list of page scenes, the progress ones followed by a care package, the last one ending the
// game), the load screen hints by depth, where the player's upgrades sit on the workbench, and the
// prefabs the flow's pages copy (the crew profile panel, which the star map page shows too, the
// workbench's upgrade and part tiles, the recycle effect), with blank placeholder art. Built once a
// boot by Build (Scenes.Register).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every member is static. Build fills the prefab fields once, so any page that reads Profile, the
/// tiles, Recycle, Plate or Frames must run after it. Cutscenes and Grid are readonly tables that
/// are used as they stand.
/// </summary>
static class FlowContent
{
    /// <summary>
    /// This field is null until Build runs. Build fills it through Content.Prefab with MakeProfile
    /// as the setup.
    /// </summary>
    public static ProfileDisplay Profile;
    /// <summary>
    /// Both prefabs come from the same MakeUpgradeTile setup, so they start with identical settings
    /// and differ only in the prefab name they are registered under.
    /// </summary>
    public static UpgradeElementV2 UpgradeTile, ProgressTile;
    /// <summary>
    /// The part tile's setup points its recycleEffect at Recycle, so Recycle must exist before this
    /// prefab is made.
    /// </summary>
    public static PartElementV2 PartTile;
    /// <summary>
    /// This one effect is referenced by the part tile prefab, so changing its duration or sounds
    /// changes them for part tiles too.
    /// </summary>
    public static RecycleEffect Recycle;
    /// A wide plate for the tiles' names, so a name lies inside its tile.
    public static Texture2D Plate;
    /// The frames of a comic page's looping picture.
    public static Sprite[] Frames;

    /// Cutscene name, its page scenes, whether a care package follows, whether it ends the game.
    public static readonly (string name, string[] scenes, bool care, bool end)[] Cutscenes =
    {
        ("intro start", new[] { "cutscene_intro_1", "cutscene_intro_2" }, false, false),
        ("intro end", new[] { "cutscene_intro_3" }, false, false),
        ("generic death start", new[] { "cutscene_death_1" }, false, false),
        ("generic death end", new[] { "cutscene_death_2" }, false, false),
        ("short death", new[] { "cutscene_short_death" }, false, false),
        ("one", new[] { "cutscene_one" }, true, false),
        ("two", new[] { "cutscene_two" }, true, false),
        ("three", new[] { "cutscene_three" }, true, false),
        ("four", new[] { "cutscene_four" }, true, false),
        ("end", new[] { "cutscene_end_1", "cutscene_end_2" }, false, true),
    };

    /// <summary>
    /// The order of steps matters. Both tile setups read Plate's size to place names, and the part
    /// tile takes Recycle, so both must exist before the Content.Prefab calls. LayOut runs last and
    /// needs the player prefab's Upgrades component in place.
    /// </summary>
    public static void Build()
    {
        Plate = new Texture2D(180, 40) { name = "Plate" };
        // EngineLoop.Asset is handed a factory for a bare game object that carries RecycleEffect.
        // The effect's fields are then set on the component taken back from it.
        Recycle = EngineLoop.Asset(() => new GameObject("RecycleEffect", typeof(RecycleEffect))).GetComponent<RecycleEffect>();
        Recycle.duration = 0.5f;
        Recycle.trailTexture = Content.BlankTexture;
        Recycle.startAudioEvent = "Play_Recycle_Start";
        Recycle.endAudioEvent = "Play_Recycle_End";
        // This makes two blank 64 by 64 sprites. Each covers its whole texture and has its pivot
        // at the centre (0.5, 0.5).
        Frames = new[] { "Frame1", "Frame2" }.Select(n => Sprite.Create(new Texture2D(64, 64) { name = n }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f))).ToArray();
        Profile = Content.Prefab<ProfileDisplay>("Profile", MakeProfile);
        UpgradeTile = Content.Prefab<UpgradeElementV2>("UpgradeTile", MakeUpgradeTile);
        ProgressTile = Content.Prefab<UpgradeElementV2>("ProgressTile", MakeUpgradeTile);
        PartTile = Content.Prefab<PartElementV2>("PartTile", MakePartTile);
        LayOut(PlayerPrefab.Prefab.GetComponent<Upgrades>().upgrades);
    }

    /// The Campaign's flow fields: its cutscenes and the hints of each depth.
    public static void Apply(Campaign campaign)
    {
        // Each tuple becomes one Campaign.Cutscene, in table order. care maps to
        // deliverCarePackage and end maps to endGame, so only "one" to "four" deliver a package
        // and only "end" ends the game.
        campaign.cutscenes = Cutscenes.Select(c => new Campaign.Cutscene { name = c.name, scenes = c.scenes, deliverCarePackage = c.care, endGame = c.end }).ToList();
        // This builds one Hints entry per depth, in depth order. d % 2 + 1 alternates the key:
        // depth 0 gets Hint1, depth 1 gets Hint2, depth 2 gets Hint1 again. Only depth 0's hint is
        // CRITICAL; every deeper one takes NON_CRIIICAL.
        campaign.hintsByDepth = Enumerable.Range(0, Campaign.DEPTH_COUNT).Select(d => new Campaign.Hints
        {
            hints = new List<Campaign.Hint> { new Campaign.Hint("LoadScreen/Hint" + (d % 2 + 1), d == 0 ? Campaign.HintPriority.CRITICAL : Campaign.HintPriority.NON_CRIIICAL) },
        }).ToArray();
        // This hint is kept apart from the per-depth list. It uses the same key and CRITICAL
        // priority as depth 0's hint.
        campaign.foonHint = new Campaign.Hint("LoadScreen/Hint1", Campaign.HintPriority.CRITICAL);
    }

    /// The workbench grid (8 columns, 4 rows): a level chain shares its cell; the progress chain
    /// has the one progress cell.
    public static readonly Vector2 Grid = new Vector2(8, 4);

    /// <summary>
    /// Each upgrade is matched by the base name from getBaseNameAndLevel, so every level of one
    /// chain lands on the same cell. An upgrade whose base name has no entry keeps whatever
    /// workbenchPosition it already had.
    /// </summary>
    static void LayOut(Upgrade[] upgrades)
    {
        // Keys are base names and values are (column, row) cells inside Grid: columns 0 to 7, rows
        // 0 to 3. The collection initializer adds entries one by one, so a repeated base name
        // throws at boot.
        var cells = new Dictionary<string, Vector2>
        {
            { "Pistol", new Vector2(0, 0) }, { "DartGun", new Vector2(1, 0) }, { "Shotgun", new Vector2(2, 0) },
            { "GrenadeThrower", new Vector2(3, 0) }, { "PistolAmmo", new Vector2(0, 1) }, { "Health", new Vector2(1, 1) },
            { "Resurrect", new Vector2(2, 1) }, { "MonsterScan", new Vector2(3, 1) }, { "DepthProgress", Vector2.zero },
            { "MineThrower", new Vector2(4, 0) }, { "RadDartGun", new Vector2(5, 0) },
            { "MineThrowerAmmo", new Vector2(4, 1) }, { "RadDartGunAmmo", new Vector2(5, 1) },
            { "Rifter", new Vector2(6, 0) }, { "Shield", new Vector2(7, 0) },
            { "TeleporterAmmo", new Vector2(6, 1) }, { "ZapperAmmo", new Vector2(7, 1) },
            { "DartGunAmmo", new Vector2(0, 2) }, { "ShotgunAmmo", new Vector2(1, 2) }, { "GrenadeThrowerAmmo", new Vector2(2, 2) },
            { "HealthRecovery", new Vector2(3, 2) }, { "Rebreather", new Vector2(4, 2) }, { "RadResist", new Vector2(5, 2) },
            { "FireResist", new Vector2(6, 2) }, { "ToxicResist", new Vector2(7, 2) }, { "OilResist", new Vector2(0, 3) },
            { "Scavenger", new Vector2(1, 3) }, { "FuelGenerate", new Vector2(2, 3) }, { "FuelRespawn", new Vector2(3, 3) },
            { "AmmoRespawn", new Vector2(4, 3) }, { "ShipScan", new Vector2(5, 3) }, { "PartsScan", new Vector2(6, 3) },
        };
        // The cells are written onto the Upgrade objects held by the Upgrades component of
        // PlayerPrefab.Prefab.
        foreach (Upgrade upgrade in upgrades)
            if (cells.TryGetValue(upgrade.getBaseNameAndLevel().baseName, out Vector2 cell))
                upgrade.workbenchPosition = cell;
    }

    public static void MakeProfile(ProfileDisplay p)
    {
        p.headingColor = Color.white;
        p.photoTextRaise = 20f;
        // The three tab buttons are centred 112 apart, at 56, 168 and 280.
        p.bioButtonCenter = 56f; p.statusButtonCenter = 168f; p.invButtonCenter = 280f;
        p.tabButtonTextActiveColor = Color.black; p.tabButtonTextHoverColor = Color.white; p.tabButtonTextInactiveColor = Color.gray;
        p.hoverTabSound = "Play_UI_Hover"; p.unhoverTabSound = ""; p.pressTabSound = "Play_UI_Click";
        p.buttonPromptInsetY = 10f; p.buttonPromptSize = 40f;
        p.bioSummaryTop = 80f; p.bioSummaryMinHeight = 120f; p.bioNameBackgroundStart = 30f;
        // Margin gives the same inset on all four sides, so Margin(10f) means 10 at top, bottom,
        // left and right.
        p.bioNameMargin = Margin(10f); p.bioIDMargin = Margin(4f); p.bioOffenseMargin = Margin(4f);
        p.bioTraitDrop = 10f; p.bioTraitMinHeight = 300f; p.bioTraitAreaMargin = Margin(10f); p.bioTraitDetailMargin = Margin(8f);
        p.stampAreaBottomMargin = 10f;
        p.listElementHeight = 40f;
        p.listElementColor = Color.gray; p.listElementAltColor = Color.gray; p.listElementHoverColor = Color.white; p.listElementDisabledColor = Color.black;
        p.listElementTextColor = Color.white; p.listElementTextHoverColor = Color.black; p.listElementTextDisabledColor = Color.gray;
        p.listElementTextMargin = Margin(10f);
        // The chained assignment gives the main status block the same 10 on the left and right.
        p.statusMainLeftMargin = p.statusMainRightMargin = 10f;
        // The status sections stack down the panel. The main blocks start at 80 and 260, the
        // ammunition list at 420, and the ammunition heading at y 370, 50 above the list.
        p.statusMainFirstTopMargin = 80f; p.statusMainSecondTopMargin = 260f;
        p.statusAmmoLeftMargin = p.statusAmmoRightMargin = 10f; p.statusAmmoTopMargin = 420f;
        // The ammunition heading stands left-aligned at the top of a box that starts above the list.
        p.listTitleFont = Content.Font("ListTitleFont", 36f, TMPro.TextAlignmentOptions.TopLeft); p.statusAmmoTitleOffset = new Vector2(10f, 370f);
        // A trait's name is drawn from the top left of its box, as the heading is.
        p.bioGoodTraitDisplay.titleFont = p.bioBadTraitDisplay.titleFont = p.listTitleFont;
        // The traits' heading stands at the top of a box that starts at the trait area's top.
        p.bioTraitTitleFont = Content.Font("TraitTitleFont", 36f, TMPro.TextAlignmentOptions.Top);
        // The inventory header is inset 10 on every side but the bottom. The detail area below it
        // is inset 30 at each side and starts 50 from the top.
        p.inventoryHeaderLeftMargin = p.inventoryHeaderRightMargin = 10f; p.inventoryHeaderTopMargin = 10f;
        p.inventoryDetailLeftMargin = p.inventoryDetailRightMargin = 30f; p.inventoryDetailTopMargin = 50f;
        // Both panels keep a 60 top margin. PodParts leaves 260 at the bottom and Backpack leaves
        // 20, and Panel gives both zero side margins.
        p.podPartsPanel = Panel("PodParts", 60f, 260f);
        p.backpackPanel = Panel("Backpack", 60f, 20f);
        p.hoverInvScroll = "Play_UI_Hover"; p.unhoverInvScroll = ""; p.pressInvScroll = "Play_UI_Click";
        // Only the texture of the picture named ScrollArrow is kept.
        p.inventoryScrollArrow = Content.Picture("ScrollArrow").texture;
        // Each animation pairs a Content.Curve with its own duration. The trait arrive and apply
        // animations also wait a 0.3 delay before starting.
        p.photoAnimation = Content.Curve(1f, 0f); p.photoAnimationDuration = 0.5f;
        p.traitArriveAnimation = Content.Curve(-100f, 0f); p.traitArriveDuration = 0.3f; p.traitArriveDelay = 0.3f;
        p.traitApplyXAnimation = Content.Curve(0f, 0f); p.traitApplyYAnimation = Content.Curve(0f, 0f); p.traitApplyDuration = 0.3f; p.traitApplyDelay = 0.3f;
        p.newCharacterBackground = Color.gray; p.newCharacterBackgroundPositive = Color.green; p.newCharacterBackgroundNegative = Color.red;
        p.tabPressRaise = Content.Curve(10f, 0f); p.tabPressRaiseDuration = 0.25f;
        p.toolTipSound = "Play_UI_Tooltip";
    }

    /// <summary>
    /// Left and right margins are always 0 here; only the title and the vertical margins vary.
    /// </summary>
    static ProfileDisplay.InventoryDetailPanel Panel(string title, float top, float bottom) => new ProfileDisplay.InventoryDetailPanel
    {
        title = title, topMargin = top, bottomMargin = bottom, leftMargin = 0f, rightMargin = 0f,
    };

    /// <summary>
    /// UpgradeTile and ProgressTile both use this setup. It reads Plate's size, so Build must
    /// create Plate first.
    /// </summary>
    static void MakeUpgradeTile(UpgradeElementV2 t)
    {
        t.hitbox = new Vector2(200f, 200f);
        // An undiscovered tile hits on a 150 square Rect from its origin, smaller than the 200 by
        // 200 hitbox of a discovered one.
        t.undiscoveredHitbox = new Rect(0f, 0f, 150f, 150f);
        t.stubSize = new Vector2(100f, 100f);
        t.nameplate = Plate;
        t.nameplateOffset = new Vector2(0f, 60f);
        // The name's centre is the plate's: drawn at the tile plus nameOffset plus half the plate, less the inset.
        t.nameOffset = t.nameplateOffset + new Vector2(8f - Plate.width * 0.5f, 4f - Plate.height * 0.5f);
        t.starLineStep = new Vector2(20f, 0f);
        t.progressBarOffset = new Vector2(0f, 85f);
        t.hoverTime = 0.1f; t.unhoverTime = 0.1f; t.hoverLift = 10f; t.unhoverScale = 0.8f;
        // The states from Display differ only in background colour and whether the build hint
        // shows. Only buildableDisplay shows the hint, on a yellow background.
        t.unbuiltDisplay = Display(Color.gray, false);
        t.buildableDisplay = Display(Color.yellow, true);
        t.builtDisplay = Display(Color.white, false);
        t.buildClickDisplay = Display(Color.white, false);
        t.canLocateDisplay = Display(Color.cyan, false);
        t.locateSelectedDisplay = Display(Color.cyan, false);
        t.locateClickDisplay = Display(Color.cyan, false);
        t.canNotLocateDisplay = Display(Color.gray, false);
        t.undiscoveredDisplay = Display(Color.black, false);
        t.overlayTime = 0.1f; t.overlayDelay = 0.2f;
        t.partsWidth = 300; t.descriptionWidth = 300;
        t.buildButtonSize = 40f; t.overlayPartRowHeight = 40f; t.overlayPartScale = 0.5f;
        t.partAvailable = Color.green; t.partMissing = Color.red; t.partBuildable = Color.yellow;
        t.discoverAnimPeriod = 0.5f; t.progressAnimPeriod = 0.25f; t.buildableAnimPeriod = 0.25f; t.buildAnimPeriod = 0.25f;
        // The chained assignment gives all four animations the same 0.1 lockout.
        t.discoverAnimLockout = t.progressAnimLockout = t.buildableAnimLockout = t.buildAnimLockout = 0.1f;
        // All five hover cases play the same sound.
        t.hoverUnbuilt = t.hoverBuilt = t.hoverInteractive = t.hoverNonInteractive = t.hoverLocate = "Play_UI_Hover";
        t.buildClick = "Play_UI_Build"; t.cantBuildClick = "Play_UI_Deny"; t.locateClick = "Play_UI_Locate";
        t.discoverAudio = "Play_Upgrade_Discover"; t.progressAudio = "Play_Upgrade_Progress";
        t.buildableAudio = "Play_Upgrade_Buildable"; t.buildAnimAudio = "Play_Upgrade_Build";
    }

    /// <summary>
    /// Each call builds a fresh DisplayState. Icon, nameplate, name, progress bar and build hint
    /// colours are fixed, and only the background and the hint flag come from the caller.
    /// </summary>
    static UpgradeElementV2.DisplayState Display(Color background, bool hint) => new UpgradeElementV2.DisplayState
    {
        background = background, iconColorMultiply = Color.white, nameplate = Color.white, name = Color.black,
        progressBar = Color.green, showBuildHint = hint, buildHintBackground = Color.black, buildHintForeground = Color.yellow,
    };

    /// <summary>
    /// This setup reads Plate and Recycle, so both must exist before Build makes PartTile.
    /// </summary>
    static void MakePartTile(PartElementV2 t)
    {
        t.hitbox = new Vector2(160f, 160f);
        t.stubColorBuild = t.stubColorRecycle = Color.gray;
        t.stubSize = new Vector2(80f, 80f);
        t.nameplate = Plate;
        t.nameplateOffset = new Vector2(0f, 50f);
        // This is the same formula as the upgrade tile: (0, 50) + (8 − 90, 4 − 20) = (−82, 34).
        t.nameOffset = t.nameplateOffset + new Vector2(8f - Plate.width * 0.5f, 4f - Plate.height * 0.5f);
        t.progressBarOffset = new Vector2(0f, 70f);
        t.recycleEffect = Recycle;
        PartElementV2.DisplayState state = new PartElementV2.DisplayState
        {
            background = Color.gray, iconColorMultiply = Color.white, nameplate = Color.white, name = Color.black,
            progressBar = Color.green, depthOverlay = Color.white, partCount = Color.white,
            buildHintBackground = Color.black, buildHintForeground = Color.yellow,
        };
        // All seven display states, here and on the next line, take the values of the one state
        // built above.
        t.unbuiltDisplay = t.buildableDisplay = t.builtDisplay = t.buildClickDisplay = state;
        t.unbuiltInRecyclerDisplay = t.recyclableDisplay = t.recycleClickDisplay = state;
        // This builds one blank overlay per depth, DEPTH_COUNT long, so every depth index from 0
        // to DEPTH_COUNT − 1 finds an entry.
        t.depthOverlays = Enumerable.Repeat((Texture)Content.BlankTexture, Campaign.DEPTH_COUNT).ToList();
        t.materialsWidth = 300; t.descriptionWidth = 300;
        // Content.Art is called last, after every field above has been set.
        Content.Art(t);
    }

    /// <summary>
    /// This builds a box margin with one value on all four sides.
    /// </summary>
    static FUI.BoxMargin Margin(float m) => new FUI.BoxMargin { top = m, bottom = m, left = m, right = m };

}
