// The star-map page, scene "starmap": a page manager (with the profile display the page shows) and
// the StarMap, which draws the map, the destination details and the rest panel through the
// immediate-mode UI and drives travel. The campaign flow loads it additively as one of its pages;
// opened alone it is its own page and draws on its own UI camera (a page that joins a flow hides
// its camera). The Campaign, the player and the load screen come from the scenes before it.
using System.Collections.Generic;
using UnityEngine;

static class StarMapScene
{
    public const string Name = "starmap";

    public static void Build()
    {
        FUI fui = SceneParts.UICamera();
        fui.gameObject.AddComponent<ComicGutters>();

        var page = new GameObject("StarMapPage", typeof(RectTransform));
        PageManager pages = page.AddComponent<PageManager>();
        pages.pageName = "StarMap";
        pages.sceneCamera = fui.GetComponent<Camera>();
        pages.gamepadMode = FUI.GamepadCursorMode.STARMAP;
        pages.profilePrefab = FlowContent.Profile;
        pages.defaultProfileTab = ProfileDisplay.Tab.STATUS;

        var go = new GameObject("StarMap");
        go.transform.SetParent(page.transform, false);
        StarMap map = go.AddComponent<StarMap>();
        Content.Art(map);
        map.voidArkNormal = map.voidArkInaccessible = Content.Picture("VoidArk");
        map.podIdle = map.podJets = Content.Picture("Pod").texture;
        map.titleFont = map.titleFlashFont = Content.TitleFont;
        map.dateFont = map.dateFlashFont = Content.BodyFont;
        map.titleDrop = 380f;
        var flat = Content.Curve(0f, 0f, 0.5f);
        map.titleTravelDeeperAnim = TitleAnim(flat);
        map.titleTravelShallowerAnim = TitleAnim(flat);
        map.titleArriveDepthAnim = TitleAnim(Content.Curve(0f, 0f, 0.5f));
        map.placeholderBackgroundColor = new Color(0.05f, 0.05f, 0.15f);
        map.backgroundMaterials = new List<Material>();
        map.starFields = new List<StarMap.StarField>();
        map.depthBoundaryParams = map.roadSelectedDisplay = map.roadAdjacentDisplay = map.roadDistantDisplay =
            map.roadInaccessibleDisplay = map.roadWarpHintDisplay = new StarMap.RoadDisplayParams { brightness = 1f, opacity = 1f, drawIterations = 1, scale = 1f };
        map.depthBoundaryWidth = 4f;

        map.podJetsGlowAnim = map.podOrbitStart = map.podPreJumpOffset = map.podJumpOffset = map.podDriftStart = Content.Curve(0f, 1f);
        map.podTargetTween = map.podWarpOutScale = map.podWarpInScale = Content.Curve(0f, 1f);
        map.podIdleBallLifespanDistribution = map.podIdleBallEjectSpeedDistribution = map.podIdleBallEjectAngleDistribution = Content.Curve(1f, 1f);
        map.podIdleBallGlowBrightness = map.podIdleBallGlowRadius = map.podIdleBallOuterRadius = map.podIdleBallInnerRadius = Content.Curve(1f, 0f);

        map.locationPartOverlays = new List<Texture> { Content.BlankTexture, Content.BlankTexture, Content.BlankTexture, Content.BlankTexture, Content.BlankTexture };
        map.locationPartOverlayColor = Color.white;
        map.locationInaccessiblePartOverlayColor = Color.gray;
        map.selectionRings = new List<StarMap.SelectionRingParams> { new StarMap.SelectionRingParams { texture = Content.BlankTexture, color = Color.white, size = 1.5f, speed = 1f } };
        map.selectionAnim = map.overlayInAnim = map.overlayOutAnim = Content.Curve(0f, 1f);
        map.progressArrowFrames = new List<Texture> { new Texture2D(64, 32) { name = "PartArrow" } };
        map.arrowIconWidth = map.arrowIconHeight = 48f;
        map.arrowBounce = Content.Curve(0f, 0f, 0.5f);

        map.locationDetailPrefab = MapContent.LocationDetail;
        map.jumpScrollCurve = map.warpScrollCurve = map.driftScrollCurve = Content.Curve(0f, 1f);
        // Drifting shows ten days go by, at half the speed of a jump.
        map.driftDisplaySpeed = 0.5f;

        // The action illustrations sit at the foot of the details column with their button over
        // them; the rest panel sits above.
        var action = new Texture2D(300, 240) { name = "ActionIllustration" };
        map.jumpIllustration = map.warpIllustration = map.driftIllustration = action;
        map.boardIllustration = new Texture2D(300, 250) { name = "BoardIllustration" };
        map.unreachableTooFarIlllustration = map.unreachableBehindIlllustration = map.previouslyBoardedIllustration = action;
        map.voidArkActionIllustration = map.completedLocationIllustration = action;
        map.unreachableTooFarBlank = map.unreachableBehindBlank = map.previouslyBoardedBlank = map.voidArkActionBlank = map.completedLocationBlank = action;
        map.travelDetailPanel = map.damageTravelDetailPanel = new Texture2D(260, 110) { name = "TravelDetail" };
        map.travelDetailPanelLarge = new Texture2D(324, 110) { name = "TravelDetailLarge" };
        map.restAndEat = Rest("RestEatButtonLabel", "RestEatButtonSubLabel");
        map.restAndStarve = Rest("RestStarveButtonLabel", "RestStarveButtonSubLabel");
        map.actionButtonOffset = new Vector2(0f, -50f);
        map.travelDetailOffset = new Vector2(0f, -50f);
        map.restDetailOffset = new Vector2(0f, -20f);
        map.travelDetailFont = map.travelDetailBacsFont = map.travelDetailBacsFSFont = Content.SmallFont;

        map.eventArriveSpread = Content.Curve(0f, 1f);
        map.eventButtonOffset = new Vector2(0f, 80f);
        map.eventTextPadding = new FUI.BoxMargin { top = 10f, bottom = 10f, left = 10f, right = 10f };
        map.eventTextFont = Content.BodyFont;
        map.entityExplosion = MapContent.Explosion;
        map.entityExplosionFirstFrameDurations = Content.Curve(0.2f, 0.2f);
        map.hoverLocationEvent = "Play_Starmap_Hover";
        map.clickLocationEvent = "Play_Starmap_Select";
    }

    static StarMap.RestDisplayParams Rest(string label, string subLabel) => new StarMap.RestDisplayParams
    {
        illustration = new Texture2D(300, 180) { name = "RestIllustration" }, controllerIllustration = new Texture2D(300, 180) { name = "RestControllerIllustration" },
        buttonOffset = new Vector2(0f, -40f), buttonLabel = label, buttonSubLabel = subLabel,
    };

    static StarMap.TitleAnim TitleAnim(AnimationCurve yOffset) => new StarMap.TitleAnim
    {
        opacity = Content.Curve(1f, 1f, 0.5f), flash = Content.Curve(0f, 0f, 0.5f), yOffset = yOffset, yOffsetToDepth = Content.Curve(0f, 0f, 0.5f),
    };

}
