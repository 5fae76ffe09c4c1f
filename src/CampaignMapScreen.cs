/*
 * Draws the campaign star map and the panels around it, and runs travel and daily food and health
 * upkeep. Start, tryMoveTo and onNavigateTo rebuild the map with the same sequence: updateStatus,
 * then clearMapArea, then populateMapArea, then selectLocation. populateMapArea places a button
 * for each location in a 6 by 7 cell window and draws its roads as chains of markers.
 * selectLocation fills the description panel and turns on at most one action button, based on the
 * location's distanceFromPlayer. Travelling spends fuel and rests day by day. A day without food
 * sets a one-shot flag that Update turns into a red flash of the health and food texts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;

public class CampaignMapScreen : MonoBehaviour, IPageNavigateListener
{
    public static bool USE_IN_GAME_LOOP = true;
    
    [HideInInspector]
    public Campaign campaign;

    [Header("Map Settings")]
    public GameObject mapArea;
    public GameObject locationButtonPrefab;
    public GameObject roadMarkerPrefab;
    public GameObject progressPanel;
    public GameObject progressArrow;

    [Header("Description Panel Settings")]
    public Text shipClassText;
    public Text majorPartText;
    public Text majorPartOutOfRangeText;
    public Text[] traitText;
    public Text traitOutOfRangeText;
    public Text descriptionText;
    public Button descriptionToggle;
    private Text descriptionToggleText;
    public Text npcOutOfRangeText;
    public Text npcText;
    public Text npcCountText;
    public Button travelButton;
    public Button boardButton;
    public Button unreachableButton;
    public Button insufficientFuelButton;

    [Header("Status Panel Settings")]
    public Text healthStatusText;
    public Text foodStatusText;
    public Text fuelStatusText;

    [Header("Profile Settings")]
    public ProfileDisplay profilePrefab;
    public ProfileDisplay.Tab defaultProfileTab;


    /// <summary>
    /// Containers created under mapArea by populateMapArea. Road markers live in their own layer,
    /// created first, and location buttons go in a layer created after it.
    /// </summary>
    protected GameObject roadMarkerLayer;
    protected GameObject locationLayer;
    protected CampaignLocation selectedLocation;
    /// <summary>
    /// With these values one flash cycle lasts 1 second (0.5 s red, then 0.5 s black), and 5 cycles
    /// play, so the flash ends 5 seconds after it starts.
    /// </summary>
    public static float DAMAGE_FLASH_ON_DURATION = 0.5f;
    public static float DAMAGE_FLASH_OFF_DURATION = 0.5f;
    public static float DAMAGE_FLASH_NUMBER = 5f;
    /// <summary>
    /// A negative value means no starvation flash has started yet. Update stores Time.time here
    /// when a flash begins.
    /// </summary>
    protected float starvationStartTime = -1f;
    /// <summary>
    /// One-shot signal from tryRest to Update. Update clears it on the next frame and restarts the
    /// flash timer.
    /// </summary>
    protected bool showStarvation = false;
    /// <summary>
    /// When true, the description area shows the ship description. When false, it shows a count of
    /// each module type.
    /// </summary>
    protected bool showDescription = true;


    protected ProfileDisplay profileDisplay;


    protected FL_PlayerInventory m_inventory;
    /// <summary>
    /// Fetched from the campaign on first use and cached. It needs campaign to be set, which Start
    /// does before anything reads it.
    /// </summary>
    FL_PlayerInventory inventory
    {
        get
        {
            if (m_inventory == null)
            {
                m_inventory = campaign.getInventory();
            }
            return m_inventory;
        }
    }

    protected PlayerPersistence m_player;
    PlayerPersistence player
    {
        get
        {
            if (m_player == null)
            {
                m_player = campaign.getPlayer();
            }
            return m_player;
        }
    }

    FL_PlayerDamageHandler m_damageHander;
    /// <summary>
    /// Cached on first read. It goes through the player property, so it also fetches and caches the
    /// player.
    /// </summary>
    FL_PlayerDamageHandler damageHandler
    {
        get
        {
            if (m_damageHander == null)
            {
                m_damageHander = player.GetComponent<FL_PlayerDamageHandler>();
            }
            return m_damageHander;
        }
    }

    /// <summary>
    /// The campaign has to be assigned before anything else, because the cached inventory, player
    /// and damageHandler properties all read from it.
    /// </summary>
    void Start()
    {
        campaign = Campaign.instance;

        profileDisplay = Instantiate(profilePrefab);
        profileDisplay.currentTab = defaultProfileTab;
        profileDisplay.transform.SetParent(transform);

        descriptionToggleText = descriptionToggle.GetComponentInChildren<Text>();

        updateStatus();

        //initialize progress display

        clearMapArea();

        populateMapArea();

        selectLocation(campaign.currentLocation);
    }

    public void updateStatus()
    {
        // Health is rounded up, so a value of 0.2 shows as 1. When food drops below 1, the food
        // line shows a starving message instead of a number.
        healthStatusText.text = "Health: " + Mathf.CeilToInt(damageHandler.CurrentHealth);
        int food = inventory.GetUnitCount("Food");
        if(food < 1)
        {
            foodStatusText.text = "Food: starving";
        }
        else
        {
            foodStatusText.text = "Food: " + food;
        }
        fuelStatusText.text = "Fuel: " + inventory.GetUnitCount("Fuel");
    }

    public void clearMapArea()
    {
        // The old layers are destroyed and unparented. Nulling the
        // references makes populateMapArea build fresh layers.
        if (roadMarkerLayer != null)
        {
            Destroy(roadMarkerLayer);
        }
        if (locationLayer != null)
        {
            Destroy(locationLayer);
        }
        // DetachChildren unparents every child of mapArea at once, while Destroy only takes effect
        // at the end of the frame.
        mapArea.transform.DetachChildren();
        roadMarkerLayer = null;
        locationLayer = null;
    }

    /// <summary>
    /// Asks the campaign to populate its map, then creates any layers that clearMapArea removed.
    /// Each non-empty cell in the view window gets a button and road markers, and part highlights
    /// are refreshed at the end.
    /// </summary>
    public void populateMapArea()
    {
        campaign.populateMap(false);

        if (roadMarkerLayer == null)
        {
            roadMarkerLayer = UIUtils.createLayer("roads", mapArea);
        }
        if (locationLayer == null)
        {
            locationLayer = UIUtils.createLayer("locations", mapArea);
        }

        int minX = campaign.getMapViewX();
        int minY = campaign.getMapViewY();
        
        // Covers columns minX to minX+5 and rows minY to minY+6. A location in an edge column can
        // still get anchors outside 0..1; see getLocationRelativeX.
        for (int x = minX; x < minX + 6; x++)
        {
            for (int y = minY; y < minY + 7; y++)
            {
                CampaignLocation location = campaign.getLocation(x, y);
                if (location == null)
                {
                    continue;
                }

                GameObject locationButton = Instantiate(locationButtonPrefab);
                LocationButton locationComponent = locationButton.GetComponentInChildren<LocationButton>();
                locationComponent.setLocation(location);
                Image buttonImage = locationComponent.GetComponent<Image>();
                Sprite sprite = location.getSprite();

                if (sprite != null)
                {
                    buttonImage.sprite = sprite;
                    // Buttons with a sprite are doubled in size. The player's own location is
                    // doubled again below, so it ends at 4x with a sprite and 2x without one.
                    locationComponent.transform.localScale = new Vector3(2, 2, 1);
                }

                float relativeX = getLocationRelativeX(location);
                float relativeY = getLocationRelativeY(location);
                locationButton.transform.SetParent(locationLayer.transform, false);
                RectTransform locationRTransform = locationButton.GetComponent<RectTransform>();
                // Anchor min and max are set to the same relative point and the offset is zeroed,
                // so the button sits exactly at that fraction of the layer's rect.
                locationRTransform.anchorMax = locationRTransform.anchorMin = new Vector2(relativeX, relativeY);
                locationRTransform.anchoredPosition = Vector2.zero;

                // This replaces the button image's colour with the location's debug colour,
                // including buttons that got a sprite above.
                locationComponent.GetComponent<Image>().color = location.getDebugColour();
                if(location.distanceFromPlayer == 0)
                {
                    locationComponent.transform.localScale = 2 * locationComponent.transform.localScale;
                }

                for(int i = 0; i < location.outRoads.Count; i++)
                {
                    CampaignLocation outRoad = location.outRoads[i];
                    if(outRoad == null)
                    {
                        continue;
                    }

                    float roadEndRelativeX = getLocationRelativeX(outRoad);
                    float roadEndRelativeY = getLocationRelativeY(outRoad);

                    for (int roadPieceIndex = 1; roadPieceIndex < 20; roadPieceIndex++)
                    {
                        //each road is discretized into a fixed number of markers
                        //which go from the start of the road to the end

                        float segmentRatio = roadPieceIndex / 20f;
                        float nSegmentRatio = 1f - segmentRatio;

                        //create road marker on the road layer
                        GameObject roadMarker = Instantiate(roadMarkerPrefab);
                        roadMarker.transform.SetParent(roadMarkerLayer.transform, false);
                        RectTransform roadRectTransform = roadMarker.GetComponent<RectTransform>();
                        // Example: start x 0.2, end x 0.6, index 10 gives 0.2*0.5 + 0.6*0.5 = 0.4.
                        roadRectTransform.anchorMax = roadRectTransform.anchorMin = new Vector2(relativeX * segmentRatio + roadEndRelativeX * nSegmentRatio, relativeY * segmentRatio + roadEndRelativeY * nSegmentRatio);
                        roadRectTransform.anchoredPosition = Vector2.zero;

                        // Road colour follows the starting location: white from the player's
                        // location, gray*0.5 if it is reachable, gray*0.25 if it is not.
                        // Multiplying a Unity Color also scales its alpha, so the darker markers
                        // are also more transparent.
                        if(location.distanceFromPlayer == 0)
                        {
                            roadMarker.GetComponent<Image>().color = Color.white;
                        }
                        else if(location.distanceFromPlayer > 0)
                        {
                            roadMarker.GetComponent<Image>().color = Color.gray * 0.5f;
                        }
                        else
                        {
                            roadMarker.GetComponent<Image>().color = Color.gray * 0.25f;
                        }
                    }
                }
            }
        }

        refreshPartMarkers();
    }

    /// <summary>
    /// Walks the existing location buttons and turns on each one's PartHighlight child only when
    /// the location's level features a part that the inventory has none of and wants now.
    /// Highlights are white for progress or tutorial levels and grey otherwise. It does nothing
    /// before the location layer exists.
    /// </summary>
    public void refreshPartMarkers()
    {
        if(locationLayer == null)
        {
            return;
        }

        for (int i = 0; i < locationLayer.transform.childCount; i++)
        {
            GameObject locationButton = locationLayer.transform.GetChild(i).gameObject;
            LocationButton locationButtonScript = locationButton.GetComponentInChildren<LocationButton>();
            if(locationButtonScript != null)
            {
                CampaignLocation location = locationButtonScript.getLocation();

                // The highlight is looked for directly under the button's root, while the
                // LocationButton script may sit deeper. Buttons without a PartHighlight image are
                // skipped.
                Transform highlight = locationButton.transform.Find("PartHighlight");
                Image highlightImage = highlight != null ? highlight.GetComponent<Image>() : null;

                if(highlightImage != null)
                {
                    bool showHighlight = false;
                    if (location.getLevelInstance() != null)
                    {
                        PartItem featuredPart = location.getLevelInstance().getFeaturedPart();
                        if (featuredPart != null)
                        {
                            if (!inventory.hasAnyOfPart(featuredPart))
                            {
                                if (inventory.wantsAnyOfPartNow(featuredPart))
                                {
                                    showHighlight = true;
                                }
                            }
                        }
                    }

                    highlightImage.enabled = showHighlight;
                    if (showHighlight)
                    {
                        // The level instance is known to be non-null here, because showHighlight
                        // only becomes true after that check.
                        if (location.getLevelInstance().isProgress || location.getLevelInstance().isTutorial())
                        {
                            highlightImage.color = Color.white;
                        }
                        else
                        {
                            highlightImage.color = Color.grey;
                        }
                    }
                }
            }
        }
    }

    public bool isOnScreen(CampaignLocation location)
    {
        float x = getLocationRelativeX(location);
        float y = getLocationRelativeY(location);
        // The right edge stops at 0.95 rather than 1.
        return x >= 0 && x <= 0.95f && y >= 0 && y <= 1;
    }

    /// <summary>
    /// Each map column is a quarter of the width, with subX splitting a column into thirds.
    /// Example: a location one column right of the view origin with subX 1 gives (1 + 1.5/3 - 1)/4
    /// = 0.125. The view-origin column with subX 0 gives about -0.21, which isOnScreen rejects.
    /// </summary>
    public float getLocationRelativeX(CampaignLocation location)
    {
        return (((location.x - campaign.getMapViewX()) * 1f) + ((location.subX + 0.5f) / 3f) - 1
            ) / 4f;
    }

    /// <summary>
    /// Larger y moves down from the top edge, at 5.5 rows per height. Even columns shift down half
    /// a row. Example: y one past the view origin, odd x, subY 0 gives 1 - (0 + 0.25*0.5)/5.5 ≈
    /// 0.977.
    /// </summary>
    public float getLocationRelativeY(CampaignLocation location)
    {
        return -(location.y - 1 - campaign.getMapViewY() + ((location.x % 2 == 0) ? 0.5f : 0f)
            + ((location.subY + 0.5f) / 2f) * 0.5f) * 1 / 5.5f + 1;
    }

    /// <summary>
    /// Gives one asterisk per scale units, rounded up and capped at 3. Count 0 gives an empty
    /// string, count 5 gives "***", and count 3 with scale 2 gives "**".
    /// </summary>
    protected string convertCountToText(int count, int scale = 1)
    {
        string text = string.Empty;
        for (int i = 0; i*scale < count && i < 3; i++)
        {
            text += "*";
        }
        return text;
    }

    /// <summary>
    /// Every action button is hidden first, and then at most one is shown. Locations two or more
    /// jumps away show no button at all.
    /// </summary>
    public void selectLocation(CampaignLocation location)
    {
        selectedLocation = location;
        refreshDescriptionPanel();

        disableAllDescriptionPanelButtons();

        int fuelAmount = inventory.GetUnitCount("Fuel");

        if (location.distanceFromPlayer < 0)
        {
            unreachableButton.gameObject.SetActive(true);
        }
        else if(location.distanceFromPlayer == 0)
        {
            if(location.canBoard())
            {
                boardButton.gameObject.SetActive(true);
            }
        }
        else if(location.distanceFromPlayer == 1)
        {
            // Only the 1-unit check happens here. tryMoveTo charges distanceFromPlayer units of
            // fuel.
            if (fuelAmount > 0)
            {
                travelButton.gameObject.SetActive(true);
            }
            else
            {
                insufficientFuelButton.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Rebuilds every part of the panel for selectedLocation, so it must only be called after a
    /// location has been selected. Ship class, featured part, trait and life-form details each show
    /// only when the matching upgrade or scan range allows.
    /// </summary>
    public void refreshDescriptionPanel()
    {
        // This local hides the cached player property and tolerates a missing player, leaving all
        // the upgrade-gated sections hidden.
        PlayerPersistence player = campaign.getPlayer();
        Upgrades upgrades = player != null ? player.GetComponent<Upgrades>() : null;

        if (upgrades != null && upgrades.getLevel("ShipScan") > 0)
        {
            shipClassText.text = selectedLocation.getDisplayShipClass() + " " + selectedLocation.getTitle();
            shipClassText.enabled = true;
        }
        else
        {
            shipClassText.enabled = false;
        }

        if (upgrades != null && upgrades.getLevel("PartsScan") > 0)
        {
            majorPartText.enabled = true;
            majorPartOutOfRangeText.enabled = false;

            if (selectedLocation.getLevelInstance() != null && selectedLocation.getLevelInstance().getFeaturedPart() != null)
            {
                PartItem majorPart = selectedLocation.getLevelInstance().getFeaturedPart();
                majorPartText.text = majorPart.singularName;

                TooltipEventHandler tooltipEH = majorPartText.GetComponent<TooltipEventHandler>();
                if (tooltipEH != null)
                {
                    // The tooltip falls back in order: upgrades buildable now, then future
                    // buildable upgrades, then a no-use message.
                    List<Upgrade> upgList = upgrades.getBuildableUpgrades(majorPart);
                    if (upgList.Count < 1)
                    {
                        upgList = upgrades.getFutureBuildableUpgrades(majorPart);
                        if (upgList.Count < 1)
                        {
                            tooltipEH.tooltipText = "No uses for this part.";
                        }
                        else
                        {
                            tooltipEH.tooltipText = "Has an unknown future use.";
                        }
                    }
                    else
                    {
                        tooltipEH.tooltipText = "Builds:";
                        foreach(Upgrade upg in upgList)
                        {
                            tooltipEH.tooltipText += "\n" + upg.name;
                        }
                    }
                }
            }
            else
            {
                majorPartText.text = string.Empty;
            }
        }
        else
        {
            majorPartText.enabled = false;
            majorPartOutOfRangeText.enabled = true;
        }

        traitOutOfRangeText.enabled = false;

        // Shows up to three traits, skipping unknown and tutorial-only tags. t counts the labels
        // filled, so the second loop disables the labels that were not used.
        List<ShipTrait.Tag> traitTags = selectedLocation.getTraitTags();
        int i = 0;
        int t = 0;
        for (; i < traitTags.Count && t < 3; i++)
        {
            ShipTrait trait = campaign.shipTraits.getFromTag(traitTags[i]);
            if (trait != null && !trait.tutorialOnly)
            {
                traitText[t].enabled = true;
                traitText[t].text = ScriptLocalization.Get("Ship Trait/" + traitTags[i]);

                TooltipEventHandler tooltipEH = traitText[t].GetComponent<TooltipEventHandler>();
                if (tooltipEH != null)
                {
                    tooltipEH.tooltipText = ScriptLocalization.Get("Ship Trait Tooltip/" + traitTags[i]);
                }

                t++;
            }
        }
        for (; t < 3; t++)
        {
            traitText[t].enabled = false;
        }

        descriptionText.enabled = true;
        if (showDescription)
        {
            descriptionText.text = selectedLocation.getShipDescription();
            // The toggle's label names the view it will switch to, not the one on screen.
            descriptionToggleText.text = "Modules";
        }
        else
        {
            // Module names are counted, sorted alphabetically and listed one per line. Two modules
            // named Engine show as "Engine (2)".
            IEnumerator<LevelSummary.ModuleSummary> modules = selectedLocation.getModules();
            Dictionary<string, int> moduleCounts = new Dictionary<string, int>();
            while (modules.MoveNext())
            {
                if (moduleCounts.ContainsKey(modules.Current.name))
                {
                    moduleCounts[modules.Current.name]++;
                }
                else
                {
                    moduleCounts.Add(modules.Current.name, 1);
                }
            }

            List<string> sortedModuleNames = new List<string>();
            foreach (string moduleName in moduleCounts.Keys)
            {
                sortedModuleNames.Add(moduleName);
            }
            sortedModuleNames.Sort();

            descriptionText.text = string.Empty;
            foreach (string moduleName in sortedModuleNames)
            {
                descriptionText.text += moduleName + " (" + moduleCounts[moduleName] + ")\n";
            }

            descriptionToggleText.text = "Description";
        }

        // Life forms show only when the location is reachable and within the campaign's scan
        // range. Otherwise the localized out-of-range text replaces them.
        if (selectedLocation.distanceFromPlayer <= Campaign.instance.lifeFormScanRange && selectedLocation.distanceFromPlayer >= 0)
        {
            npcOutOfRangeText.enabled = false;
            npcText.enabled = true;
            npcCountText.enabled = true;
            npcText.text = string.Empty;
            npcCountText.text = string.Empty;

            List<LevelInstance.Population> sortedPopulation = selectedLocation.getEnemyPopulation();
            // Sorts by group count, largest first, so the three shown are the largest populations.
            // Each gets its name, or question marks if hidden, and an asterisk rating from
            // convertCountToText.
            sortedPopulation.Sort(delegate (LevelInstance.Population a, LevelInstance.Population b)
            {
                return b.groups.CompareTo(a.groups);
            });

            for (int p = 0; p < sortedPopulation.Count && p < 3; p++)
            {
                if (p > 0)
                {
                    npcText.text += "\n";
                    npcCountText.text += "\n";
                }

                LevelInstance.Population pop = sortedPopulation[p];
                npcText.text += pop.hidden ? "??????" : pop.getDisplayName();
                npcCountText.text += convertCountToText(pop.groups);
            }
        }
        else
        {
            npcOutOfRangeText.text = ScriptLocalization.Map.Out_of_Scan_Range;
            npcOutOfRangeText.enabled = true;
            npcText.enabled = false;
            npcCountText.enabled = false;
        }
    }

    public void disableAllDescriptionPanelButtons()
    {
        travelButton.gameObject.SetActive(false);
        boardButton.gameObject.SetActive(false);
        unreachableButton.gameObject.SetActive(false);
        insufficientFuelButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves the player to any location with a positive distance. Fuel equal to the distance is
    /// charged, and days pass according to whether that charge succeeded. After that the status and
    /// map are rebuilt.
    /// </summary>
    public void tryMoveTo(CampaignLocation location)
    {
        if (location.distanceFromPlayer == 0)
        {
            Debug.Log("You're already there!");
        }
        else if (location.distanceFromPlayer < 0)
        {
            Debug.Log("Destination is unreachable.");
        }
        else
        {
            // The location changes even when there isn't enough fuel. The shortfall only lengthens
            // the trip, using daysPerUnfueledJump.
            campaign.currentLocation = location;

            int daysToSpend = Campaign.instance.daysPerFueledJump;
            if (!inventory.TryRemoveUnits(inventory.GetUnitType("Fuel"), location.distanceFromPlayer))
            {
                daysToSpend = Campaign.instance.daysPerUnfueledJump;
            }

            // Each day eats or starves through tryRest. The loop stops early on the day tryRest
            // reports a death.
            for (int i = 0; i < daysToSpend; i++)
            {
                if (!tryRest())
                {
                    break;
                }
            }

            updateStatus();

            //initialize progress display

            clearMapArea();

            populateMapArea();

            // Selects the stored selectedLocation again, so its panel and buttons are rebuilt
            // after the map is repopulated.
            selectLocation(selectedLocation);
        }
    }

    public void onRestButton()
    {
        tryRest();

        updateStatus();
    }

    /// <summary>
    /// Passes one day. With food, it heals by the campaign's daily recovery, capped at max health,
    /// and eats one unit. Without food, it loses the daily amount, never going below 0, and starts
    /// the starvation flash. It returns false only when starvation brings health to 0. In that case
    /// it marks the campaign as respawning, clears the map and loads the Died flow sequence.
    /// </summary>
    public bool tryRest()
    {
        int foodAmount = inventory.GetUnitCount("Food");

        if (foodAmount > 0)
        {
            // The recovery amount depends on whether the HealthRecovery upgrade has any level.
            damageHandler.CurrentHealth = Mathf.Min(damageHandler.CurrentHealth
                + Campaign.instance.getHealthRecoveryPerDay(damageHandler.MaxHealth, player.GetComponent<Upgrades>().getLevel("HealthRecovery") > 0)
                , damageHandler.MaxHealth);
            inventory.TryRemoveUnits(inventory.GetUnitType("Food"), 1);
            showStarvation = false;
        }
        else
        {
            damageHandler.CurrentHealth = Mathf.Max(damageHandler.CurrentHealth - Campaign.instance.getHealthLossPerDay(damageHandler.MaxHealth), 0);
            showStarvation = true;

            if (damageHandler.CurrentHealth <= 0)
            {
                if (Analytics.enabled)
                {
                    damageHandler.postDeathToAnalytics("player", "starvation");
                }

                Campaign.instance.respawning = true;
                Campaign.instance.clearMap();
                Campaign.instance.loadFlowSequence("Died");
                return false;
            }
        }

        return true;
    }

    public void toggleDescription()
    {
        showDescription = !showDescription;
        refreshDescriptionPanel();
    }

    public void moveToSelectedLocation()
    {
        tryMoveTo(selectedLocation);
    }

    public void Update()
    {
        if (showStarvation)
        {
            starvationStartTime = Time.time;
            showStarvation = false;
        }
        if(starvationStartTime >= 0)
        {
            float flashTime = Time.time - starvationStartTime;

            // With the default durations, 2.3 s after the start gives index 2, and 2.3 % 2.0 = 0.3
            // is under 0.5, so the text is red. At 3.7 s, 3.7 % 3.0 = 0.7, so it is black.
            int flashIndex = Mathf.FloorToInt(flashTime / (DAMAGE_FLASH_ON_DURATION + DAMAGE_FLASH_OFF_DURATION));

            // After the fifth cycle nothing writes the colours again, so they stay as they were
            // last set.
            if(flashIndex < DAMAGE_FLASH_NUMBER)
            {
                float sequenceTime = flashIndex == 0 ? flashTime
                    : flashTime % (flashIndex * (DAMAGE_FLASH_ON_DURATION + DAMAGE_FLASH_OFF_DURATION));

                if (sequenceTime < DAMAGE_FLASH_ON_DURATION)
                {
                    healthStatusText.color = Color.red;
                    foodStatusText.color = Color.red;
                }
                else
                {
                    healthStatusText.color = Color.black;
                    foodStatusText.color = Color.black;
                }
            }
        }
        else
        {
            healthStatusText.color = Color.black;
            foodStatusText.color = Color.black;
        }
    }

    /// <summary>
    /// A full rebuild happens only when the campaign has no current location. Otherwise only the
    /// part highlights are refreshed, because refreshPartMarkers reads the inventory again.
    /// </summary>
    public void onNavigateTo()
    {
        if (campaign.currentLocation == null)
        {
            updateStatus();

            //initialize progress display
            clearMapArea();

            populateMapArea();

            selectLocation(campaign.currentLocation);
        }
        else
        {
            refreshPartMarkers();
        }
    }

    public void onArriveAt()
    {

    }

    public void onLeave()
    {

    }
}
