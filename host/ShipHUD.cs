// The in-mission HUD as the player carries it: FL_NewHUD on the player with its object tree (a
// canvas and camera; the normal mode's weapon, health, oxygen, radiation, log, objectives,
// security, interaction, merits, prompt and flash parts; the map mode's ship name, traits, legend
// and popup), and the player parts a mission reads beside it: the mission state (map downloads),
// the fog controller that modules set and the player's map icon. The player prefab carries them
// (so the player's input finds the HUD); the mission scenes switch the HUD on, the older pages,
// which the player may run through, switch it off (SwitchFor).
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class ShipHUD
{
    /// Gives a player (the prefab, at registration) the HUD, switched off, and its mission parts.
    public static FL_NewHUD Equip(GameObject player)
    {
        if (player.GetComponent<MissionState>() == null) player.AddComponent<MissionState>().forwardThinkerChance = 0.3f;
        if (player.GetComponent<FogController>() == null) player.AddComponent<FogController>();
        if (player.GetComponent<TORVATRA.DMMapIcon>() == null) player.AddComponent<TORVATRA.DMMapIcon>().noLegendEntry = true;
        FL_NewHUD hud = player.GetComponent<FL_NewHUD>();
        if (hud != null) return hud;
        hud = player.AddComponent<FL_NewHUD>();
        hud.enabled = false;
        Build(hud, player.transform);
        Inspector.Fill(player);
        return hud;
    }

    /// Switches the HUD of the player a scene being built runs with: the kept player when there is
    /// one (the scene's own copy then hands it its place and goes). A mission scene switches it on
    /// (it wakes, and hears of the scene, once the scene is up); the older pages, which have no
    /// level for it to show, switch it off.
    public static void SwitchFor(PlayerPersistence copy, bool on)
    {
        GameObject player = PlayerPersistence.instance != null ? PlayerPersistence.instance.gameObject : copy.gameObject;
        FL_NewHUD hud = on ? Equip(player) : player.GetComponent<FL_NewHUD>();
        if (hud == null) return;
        hud.enabled = on;
        // Its canvas goes with it (what it showed last stays off the pages).
        hud.HUDCanvas.enabled = on;
    }

static GameObject UI(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static TextMeshProUGUI Tmp(string name, Transform parent) => UI(name, parent).AddComponent<TextMeshProUGUI>();
    static Text Txt(string name, Transform parent) => UI(name, parent).AddComponent<Text>();
    static Image Img(string name, Transform parent) => UI(name, parent).AddComponent<Image>();
    static RawImage Raw(string name, Transform parent) => UI(name, parent).AddComponent<RawImage>();

    static FL_NewHUD.BlinkControl Blink(GameObject target, float on = 0.4f, float off = 0.3f) =>
        new FL_NewHUD.BlinkControl { gameObject = target, onDuration = on, offDuration = off };

    static void Build(FL_NewHUD hud, Transform player)
    {
        GameObject root = UI("HUD", player);
        hud.HUDCanvas = root.AddComponent<Canvas>();
        GameObject cameraObject = UI("HUDCamera", root.transform);
        hud.hudCamera = cameraObject.AddComponent<Camera>();
        // It looks at the canvas from where its view just covers it, so a point of the canvas
        // projects to the screen point it is drawn at.
        cameraObject.transform.localPosition = new Vector3(0f, 0f, -Screen.height * 0.5f / (float)System.Math.Tan(hud.hudCamera.fieldOfView * 0.5f * Mathf.Deg2Rad));
        hud.HUDCanvas.worldCamera = hud.hudCamera;
        hud.worldCamera = player.GetComponentInChildren<Camera>();

        // Normal mode.
        GameObject normal = hud.normalModeObject = UI("Normal", root.transform);
        hud.map = UI("Minimap", normal.transform);
        hud.minimapImage = hud.map.AddComponent<RawImage>();
        hud.miniUIPosition = hud.map.GetComponent<RectTransform>();
        hud.minimapBlinkControl = Blink(hud.map);
        // The map's icons stand over the full-screen map.
        hud.iconContainer = UI("MapIcons", root.transform);
        hud.iconContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(1000f, 800f);
        hud.overlayImage = Raw("MapOverlay", root.transform);

        hud.ammo = UI("Ammo", normal.transform);
        hud.weaponNameText = Tmp("WeaponName", hud.ammo.transform);
        hud.ammoText = Tmp("AmmoCount", hud.ammo.transform);
        hud.ammoInventoryText = Tmp("AmmoInventory", hud.ammo.transform);
        hud.ammoIcon = Img("AmmoIcon", hud.ammo.transform);
        hud.weaponIcon = Img("WeaponIcon", hud.ammo.transform);

        hud.healthText = Txt("Health", normal.transform);
        hud.healthBar = Img("HealthBar", normal.transform);
        hud.oxygenMinutesText = Txt("OxygenMinutes", normal.transform);
        hud.oxygenSecondsText = Txt("OxygenSeconds", normal.transform);
        hud.oxygenBar = Img("OxygenBar", normal.transform);
        hud.chokingTextMesh = Tmp("Choking", normal.transform);
        hud.chokingTextMesh.text = "Choking";
        hud.chokingTextMesh.gameObject.SetActive(false);
        hud.chokingBlinkControl = Blink(hud.chokingTextMesh.gameObject);

        hud.radiationParent = UI("Radiation", normal.transform);
        hud.radiationParent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -40f);
        hud.radiationText = Txt("RadiationCount", hud.radiationParent.transform);
        hud.radiationBar = Img("RadiationBar", hud.radiationParent.transform);
        hud.protectionParent = UI("Protection", normal.transform);
        hud.moduleNameText = Tmp("ModuleName", normal.transform);

        hud.logBoxes = new List<FL_NewHUD.LogBox>();
        for (int i = 0; i < 4; i++)
        {
            GameObject box = UI("Log" + i, normal.transform, false);
            hud.logBoxes.Add(new FL_NewHUD.LogBox
            {
                baseObject = box, actionTextTMP = Tmp("Action", box.transform), objectTextTMP = Tmp("Object", box.transform),
                icon = Img("Icon", box.transform), background = Img("Background", box.transform),
                specialBackground = Img("SpecialBackground", box.transform), starburst = Img("Starburst", box.transform),
            });
        }

        hud.objectives = UI("Objectives", normal.transform);
        hud.objectiveBlinkControl = Blink(hud.objectives);
        hud.objectiveObjects = new GameObject[4];
        hud.objectiveTexts = new TextMeshProUGUI[4];
        hud.objectiveIcons = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            hud.objectiveObjects[i] = UI("Objective" + i, hud.objectives.transform, false);
            hud.objectiveTexts[i] = Tmp("Text", hud.objectiveObjects[i].transform);
            hud.objectiveIcons[i] = Img("Icon", hud.objectiveObjects[i].transform);
        }
        hud.powerIcon = Content.BlankSprite;

        hud.securityDown = UI("SecurityDown", normal.transform, false);
        hud.securityText = Tmp("Text", hud.securityDown.transform);
        hud.securityCountText = Tmp("Count", hud.securityDown.transform);
        hud.securityAlert = UI("SecurityAlert", normal.transform, false);
        hud.securityAlertText = Tmp("Text", hud.securityAlert.transform);

        hud.interactContainer = UI("Interact", normal.transform, false);
        hud.interactText = Tmp("Text", hud.interactContainer.transform);
        hud.interactBoxPolygon = UI("Box", hud.interactContainer.transform).AddComponent<SimplePolygon>();
        hud.interactBoltPolygon = UI("Bolt", hud.interactContainer.transform).AddComponent<SimplePolygon>();
        hud.interactButtonImage = Img("Button", hud.interactContainer.transform);
        hud.interactInfoContainer = UI("InteractInfo", normal.transform, false);
        hud.interactInfoText = Tmp("Text", hud.interactInfoContainer.transform);
        hud.useColor = Color.white;
        hud.hackColor = new Color(0.3f, 0.8f, 1f);
        hud.notPossibleColor = new Color(1f, 0.3f, 0.3f);

        hud.meritsContainer = UI("Merits", normal.transform, false);
        hud.meritsText = Tmp("Count", hud.meritsContainer.transform);
        hud.meritsDecreaseEvent = "Play_HUD_Merits_Decrease";
        hud.meritsDecreaseStartEvent = "Play_HUD_Merits_Decrease_Start";
        hud.meritsIncreaseEvent = "Play_HUD_Merits_Increase";
        hud.meritsIncreaseFinalEvent = "Play_HUD_Merits_Increase_Final";

        hud.prompt = UI("Prompt", normal.transform, false);
        hud.promptBackground = UI("Background", hud.prompt.transform);
        hud.promptText = Tmp("Text", hud.prompt.transform);
        hud.promptButtonImage = Img("Button", hud.prompt.transform);
        hud.promptBlinkControl = Blink(hud.promptBackground, 0.6f, 0.2f);
        hud.promptBlinkControl.repetitions = 3;
        hud.promptBlinkControl.delay = 2f;

        // Full-screen flashes.
        hud.pain = UI("Pain", root.transform, false);
        hud.painImage = hud.pain.AddComponent<Image>();
        hud.painRect = hud.pain.GetComponent<RectTransform>();
        hud.painDuration = 0.5f;
        hud.death = UI("Death", root.transform, false);
        hud.oxygenLoss = UI("OxygenLoss", root.transform, false);
        hud.oxygenLossImage = hud.oxygenLoss.AddComponent<Image>();
        hud.oxygenLossDuration = 0.5f;
        hud.oxygenLossColor = new Color(0.3f, 0.6f, 1f, 0.8f);
        GameObject oil = UI("Oil", root.transform);
        hud.oilRect = oil.GetComponent<RectTransform>();
        hud.oilHit = Img("OilHit", oil.transform);
        hud.oilSplatter = Img("OilSplatter", oil.transform);
        hud.oilDrips = Img("OilDrips", oil.transform);
        hud.caffeinated = UI("Caffeinated", normal.transform, false);
        Img("Tea", hud.caffeinated.transform);
        hud.caffeinated1 = hud.caffeinated2 = Content.BlankSprite;
        hud.caffeinatedFrameDuration = 0.25f;
        hud.caffeinatedBlinkControl = Blink(hud.caffeinated);

        // Map mode.
        GameObject layout = hud.layoutModeObject = UI("Layout", root.transform, false);
        hud.layoutModeObjectiveParent = UI("LayoutObjectives", layout.transform);
        hud.fullScreenMapImage = Raw("Map", layout.transform);
        hud.fullscreenUIPosition = hud.fullScreenMapImage.GetComponent<RectTransform>();
        hud.fullscreenUIPosition.sizeDelta = new Vector2(1000f, 800f);
        hud.mapShipName = Tmp("ShipName", layout.transform);
        hud.mapShipClass = Tmp("ShipClass", layout.transform);
        hud.badTraitBackground = hud.goodTraitBackground = hud.mysteryTraitBackground = Content.BlankSprite;
        hud.badTraitTitleColor = Color.red;
        hud.goodTraitTitleColor = Color.green;
        hud.mysteryTraitTitleColor = Color.gray;
        hud.traitDisplays = new FL_NewHUD.TraitDisplay[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject trait = UI("Trait" + i, layout.transform, false);
            hud.traitDisplays[i] = new FL_NewHUD.TraitDisplay
            {
                trait = trait, background = trait.AddComponent<Image>(), title = Tmp("Title", trait.transform), detail = Tmp("Detail", trait.transform),
            };
        }
        // A legend row for each kind of icon the map can show (each with its Legend/ term).
        hud.legendEntries = UI("Legend", layout.transform);
        for (int i = 0; i < 20; i++)
        {
            GameObject row = UI("Entry" + i, hud.legendEntries.transform, false);
            Img("Icon", row.transform);
            Tmp("Name", row.transform);
        }
        hud.legendBackground = UI("LegendBackground", layout.transform);
        hud.mapPopup = UI("MapPopup", layout.transform, false);
        Txt("Text", hud.mapPopup.transform);
        hud.mapOpenPlayerBounce = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.25f, 1.5f), new Keyframe(0.5f, 1f));
        // The profile beside the map, which draws itself.
        ProfileDisplay profile = UI("Profile", layout.transform).AddComponent<ProfileDisplay>();
        Content.Art(profile);
        FlowContent.MakeProfile(profile);
    }
}
