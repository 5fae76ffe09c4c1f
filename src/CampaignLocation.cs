/*
 * Models one node of the campaign star map as a Unity component: its grid position, its road links
 * to other nodes, and virtual hooks that location subclasses override for content, drops and
 * drawing. The route type is chosen from the player's current location, the Fuel and Warp counts
 * in the inventory, and this node's distanceFromPlayer. drawTravelActionPanel turns that route
 * into an illustration, a cost summary and a travel button. Saving writes only the scalar fields
 * and in-road coordinates. Loading then runs fromSaveData for each node, which builds the right
 * subclass and reads its keys, and afterwards sewRoads turns those coordinates back into links in
 * both directions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CampaignLocation : MonoBehaviour
{
    public enum LocationSelectionType
    {
        EMPTY,
        AMMO,
        MERITS,
        FOOD,
        FUEL,
        WORMHOLE,
        HERMIT,
        MATERIALS,
        HEALTH,
        BOMB,
        HAZARD
    }

    public enum LocationType
    {
        EMPTY,
        LEVEL,
        SIMPLE,
        START,
        BOMB,
        WORMHOLE,
        HERMIT
    }

    public enum RouteType
    {
        ALREADY_THERE,
        UNREACHABLE,
        TOO_FAR,
        JUMP,
        WARP,
        INVOLUNTARY_WARP,
        DRIFT
    }

    public const int CELL_WIDTH = 3;

    public const int CELL_HEIGHT = 2;

    public int x;

    public int y;

    public int subX;

    public int subY;

    [HideInInspector]
    public CampaignLocation.LocationType type;

    public List<CampaignLocation> inRoads;

    public List<CampaignLocation> outRoads;

    public List<CampaignLocation> secretInRoads;

    public List<CampaignLocation> secretOutRoads;

    public List<CampaignLocation> allInRoads;

    public List<CampaignLocation> allOutRoads;

    public List<int> inRoadSerializationData;

    public List<int> secretInRoadSerializationData;

    public int distanceFromPlayer;

    public int bidirectionalDistanceFromPlayer;

    public float displayAngleAlpha;

    /// <summary>
    /// One flag per entry, five entries, all starting true.
    /// </summary>
    public bool[] depthOccurrance = new bool[]
    {
        true,
        true,
        true,
        true,
        true
    };

    public CampaignLocation.LocationSelectionType selectionType;

    public bool flagForAttention;

    public int depth;

    public Sprite explodingSprite;

    public PlatformManager.DLC dlc;

    /// <summary>
    /// Sets up a freshly generated location. Both distances start at -1, which getRouteType reads
    /// as unreachable until a distance is computed. The display angle is random in [0, 1]. The
    /// object is marked DontSave and DontDestroyOnLoad so it survives scene loads.
    /// </summary>
    public virtual void init(int subX, int subY)
    {
        this.subX = subX;
        this.subY = subY;
        this.inRoads = new List<CampaignLocation>();
        this.outRoads = new List<CampaignLocation>();
        this.secretInRoads = new List<CampaignLocation>();
        this.secretOutRoads = new List<CampaignLocation>();
        this.allInRoads = new List<CampaignLocation>();
        this.allOutRoads = new List<CampaignLocation>();
        this.distanceFromPlayer = -1;
        this.bidirectionalDistanceFromPlayer = -1;
        this.displayAngleAlpha = UnityEngine.Random.Range(0f, 1f);
        this.flagForAttention = false;
        base.gameObject.hideFlags = HideFlags.DontSave;
        UnityEngine.Object.DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Compares columns first and sub-columns only to break a tie; y is never consulted. Example:
    /// this x=2, subX=3 and other x=2, subX=5 gives true. The same x with subX 5 against 3 gives
    /// false.
    /// </summary>
    public bool isBehind(CampaignLocation otherLocation)
    {
        return this.x < otherLocation.x || (this.x <= otherLocation.x && this.subX < otherLocation.subX);
    }

    public virtual string getTitle()
    {
        return "Title goes here";
    }

    public virtual string getShipClass()
    {
        return "Ship class";
    }

    /// <summary>
    /// Looks the ship class up under the "Ship/" prefix and falls back to the raw class text when
    /// the lookup gives an empty string.
    /// </summary>
    public virtual string getDisplayShipClass()
    {
        string localizedClass = I2.Loc.ScriptLocalization.GetSafe("Ship/" + this.getShipClass());
        return (!(localizedClass == string.Empty)) ? localizedClass : this.getShipClass();
    }

    public virtual string getShipDescription()
    {
        // Uses the same class key under "Ship Description/", but a missing entry becomes fixed
        // placeholder text instead of the raw key.
        string localizedDescription = I2.Loc.ScriptLocalization.GetSafe("Ship Description/" + this.getShipClass());
        return (!(localizedDescription == string.Empty)) ? localizedDescription : "Missing Description";
    }

    public virtual int getFuelCount()
    {
        return 0;
    }

    public virtual int getHealthAmount()
    {
        return 0;
    }

    /// <summary>
    /// Recursively sums drop counts over every location reachable through public outRoads; secret
    /// roads are not followed. This base node adds nothing of its own, so only overrides supply
    /// counts. A location reached by two paths is counted once per path. Example: A→B, A→C, B→D,
    /// C→D counts D twice in A's total. The recursion ends only if outRoads form no cycle.
    /// </summary>
    public virtual Dictionary<vp_UnitType, int> getMajorPartDropCountsReachableFromHere()
    {
        Dictionary<vp_UnitType, int> dropCounts = new Dictionary<vp_UnitType, int>();
        foreach (CampaignLocation destination in this.outRoads)
        {
            Dictionary<vp_UnitType, int> majorPartDropCountsReachableFromHere = destination.getMajorPartDropCountsReachableFromHere();
            foreach (vp_UnitType key in majorPartDropCountsReachableFromHere.Keys)
            {
                // Merges the child's counts into the running total, adding to existing keys and
                // inserting new ones.
                if (dropCounts.ContainsKey(key))
                {
                    dropCounts[key] += majorPartDropCountsReachableFromHere[key];
                }
                else
                {
                    dropCounts.Add(key, majorPartDropCountsReachableFromHere[key]);
                }
            }
        }
        return dropCounts;
    }

    public virtual Dictionary<vp_UnitType, int> getMajorPartDropDict()
    {
        return new Dictionary<vp_UnitType, int>();
    }

    public virtual List<LevelInstance.DropCount> getMajorPartDropCounts()
    {
        return new List<LevelInstance.DropCount>();
    }

    public virtual List<LevelInstance.DropCount> getMinorPartDropCounts()
    {
        return new List<LevelInstance.DropCount>();
    }

    public virtual List<LevelInstance.DropCount> getAmmoDropCounts()
    {
        return new List<LevelInstance.DropCount>();
    }

    public virtual List<LevelInstance.Population> getEnemyPopulation()
    {
        return new List<LevelInstance.Population>();
    }

    public virtual List<LevelInstance.Population> getSpoofedEnemyPopulation()
    {
        return new List<LevelInstance.Population>();
    }

    public virtual string getDescription()
    {
        return "Distance: " + this.distanceFromPlayer + "\nDescription goes here";
    }

    public virtual bool canBoard()
    {
        return false;
    }

    public virtual LevelInstance getLevelInstance()
    {
        return null;
    }

    /// <summary>
    /// The dialog system is always told of the arrival; achievements only when an Achievements
    /// instance exists.
    /// </summary>
    public virtual void onArrive()
    {
        CampaignDialog.instance.onArriveAtLocation(this);
        if (Achievements.instance != null)
        {
            Achievements.instance.onArriveAtLocation(this);
        }
    }

    public virtual void onBoard()
    {
    }

    public virtual Color getDebugColour()
    {
        return Color.white;
    }

    public virtual IEnumerator<LevelSummary.ModuleSummary> getModules()
    {
        return new List<LevelSummary.ModuleSummary>().GetEnumerator();
    }

    public virtual List<ShipTrait.Tag> getTraitTags()
    {
        return new List<ShipTrait.Tag>();
    }

    public virtual Sprite getSprite()
    {
        return null;
    }

    public virtual Sprite getExplodingSprite()
    {
        return this.explodingSprite;
    }

    /// <summary>
    /// Draws the texture at its native size multiplied by scale, rotated by angle.
    /// </summary>
    public virtual void draw(Texture texture, float locationX, float locationY, Color color, float scale, float angle)
    {
        FUI.drawTexture(texture, locationX, locationY, color, texture.width * scale, texture.height * scale, angle);
    }

    public virtual Color getSpriteColor()
    {
        return Color.white;
    }

    /// <summary>
    /// Decides how the player could travel here from Campaign.instance.currentLocation. The checks
    /// run in priority order: a destination that is not ahead is UNREACHABLE. After that, fuel at
    /// distance 1 means JUMP, and any warp at any distance means WARP. With neither, distance 1
    /// means DRIFT, a non-negative distance means TOO_FAR, and -1 means UNREACHABLE. Example: Fuel
    /// 0, Warp 2, distance 3 gives WARP. Fuel 0, Warp 0, distance 3 gives TOO_FAR.
    /// </summary>
    public CampaignLocation.RouteType getRouteType()
    {
        CampaignLocation currentLocation = Campaign.instance.currentLocation;
        if (currentLocation == this)
        {
            return CampaignLocation.RouteType.ALREADY_THERE;
        }
        // Travel only goes forward: the current location must lie behind this one by column, or by
        // sub-column within the same column.
        if (currentLocation.isBehind(this))
        {
            FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
            // Fuel is preferred over warp only for an adjacent node, so warps are not spent on
            // one-step moves while fuel remains.
            if (inventory.GetUnitCount("Fuel") > 0 && this.distanceFromPlayer == 1)
            {
                return CampaignLocation.RouteType.JUMP;
            }
            if (inventory.GetUnitCount("Warp") > 0)
            {
                return CampaignLocation.RouteType.WARP;
            }
            if (this.distanceFromPlayer == 1)
            {
                return CampaignLocation.RouteType.DRIFT;
            }
            return (this.distanceFromPlayer >= 0) ? CampaignLocation.RouteType.TOO_FAR : CampaignLocation.RouteType.UNREACHABLE;
        }
        else
        {
            return CampaignLocation.RouteType.UNREACHABLE;
        }
    }

    public virtual float drawActionPanel(Rect rect)
    {
        return 0f;
    }

    /// <summary>
    /// Builds one bullet line for the predicted health change. A gain of 2 fills the {[x]}
    /// placeholder with 2. A loss of -3 is negated so the text shows 3. Zero yields an empty string
    /// so no line is added.
    /// </summary>
    private string getHealthChangeString(float healthChange)
    {
        if (healthChange > 0f)
        {
            return "• " + I2.Loc.ScriptLocalization.Get("Star Map/GainXHealth").Replace("{[x]}", healthChange.ToString()) + " \n";
        }
        if (healthChange < 0f)
        {
            return "• " + I2.Loc.ScriptLocalization.Get("Star Map/LoseXHealth").Replace("{[x]}", (-1 * healthChange).ToString()) + "\n";
        }
        return string.Empty;
    }

    /// <summary>
    /// Draws the travel section of the action panel and returns the illustration's height for the
    /// caller's layout. The route type selects the illustration, the button label and sub-label,
    /// whether the button is enabled, and a tooltip for the disabled cases. It also builds a bullet
    /// list of fuel, warp, food and health costs.
    /// </summary>
    protected virtual float drawTravelActionPanel(Rect rect)
    {
        StarMap starMap = StarMap.getInstance();
        FL_PlayerInventory inventory = PlayerPersistence.instance.gameObject.GetComponent<FL_PlayerInventory>();
        Texture texture = null;
        bool buttonEnabled = true;
        string buttonLabel = string.Empty;
        string buttonSubLabel = string.Empty;
        CampaignLocation.RouteType routeType = this.getRouteType();
        int fuelCount = inventory.GetUnitCount("Fuel");
        // Mirrors the warp branch of getRouteType: warps are counted as used unless the target is
        // adjacent. This sets the default label and the UNREACHABLE tooltip; the enabled cases set
        // their own label below.
        bool usesWarp = inventory.GetUnitCount("Warp") > 0 && this.distanceFromPlayer != 1;
        buttonLabel = ((!usesWarp) ? ((fuelCount <= 0) ? "Star Map/DriftButtonLabel" : "Star Map/JumpButtonLabel") : "Star Map/WarpButtonLabel");
        buttonSubLabel = ((!(this is LevelCampaignLocation)) ? "Star Map/TravelNonLevelButtonSubLabel" : "Star Map/TravelLevelButtonSubLabel");
        string travelDetail = string.Empty;
        int foodCount = inventory.GetUnitCount(inventory.GetUnitType("Food") as FL_UnitType);
        float healthChange = 0f;
        string buttonTooltip = null;
        switch (routeType)
        {
            case CampaignLocation.RouteType.UNREACHABLE:
                texture = starMap.unreachableBehindIlllustration;
                buttonEnabled = false;
                buttonTooltip = ((!usesWarp) ? ((fuelCount <= 0) ? "Star Map/DriftButtonDisabledBehind" : "Star Map/JumpButtonDisabledBehind") : "Star Map/WarpButtonDisabledBehind");
                break;
            case CampaignLocation.RouteType.TOO_FAR:
                texture = starMap.unreachableTooFarIlllustration;
                buttonEnabled = false;
                buttonTooltip = ((fuelCount <= 0) ? "Star Map/DriftButtonDisabledTooFar" : "Star Map/JumpButtonDisabledTooFar");
                break;
            case CampaignLocation.RouteType.DRIFT:
            {
                texture = starMap.driftIllustration;
                buttonEnabled = true;
                buttonLabel = "Star Map/DriftButtonLabel";
                if (this is LevelCampaignLocation)
                {
                    buttonSubLabel = "Star Map/TravelLevelButtonSubLabel";
                }
                else
                {
                    buttonSubLabel = "Star Map/TravelNonLevelButtonSubLabel";
                }
                // Drifting lasts daysPerUnfueledJump days and eats up to one food per day, capped
                // by the stock. Example: 3 days with 2 food gives 2 food eaten; with 0 food the
                // food line is omitted.
                int foodToEat = Mathf.Min(Campaign.instance.daysPerUnfueledJump, foodCount);
                travelDetail += ((foodToEat <= 0) ? string.Empty : string.Concat(new object[]
                {
                    "• ",
                    I2.Loc.ScriptLocalization.Get("Star Map/Eat"),
                    " ",
                    foodToEat,
                    " ",
                    I2.Loc.ScriptLocalization.Get("Star Map/Food"),
                    "\n"
                }));
                // Health is predicted over the full drift length, not over a single day as for
                // jumps and warps.
                healthChange = Campaign.instance.predictHealthChange(Campaign.instance.daysPerUnfueledJump);
                travelDetail += this.getHealthChangeString(healthChange);
                break;
            }
            case CampaignLocation.RouteType.JUMP:
                texture = starMap.jumpIllustration;
                buttonEnabled = true;
                buttonLabel = "Star Map/JumpButtonLabel";
                if (this is LevelCampaignLocation)
                {
                    buttonSubLabel = "Star Map/TravelLevelButtonSubLabel";
                }
                else
                {
                    buttonSubLabel = "Star Map/TravelNonLevelButtonSubLabel";
                }
                // A jump always costs one fuel and one day; food is listed only when at least one
                // is in stock.
                travelDetail = "• " + I2.Loc.ScriptLocalization.Get("Star Map/BurnXFuel").Replace("{[x]}", "1") + "\n";
                travelDetail += ((foodCount < 1) ? string.Empty : ("• " + I2.Loc.ScriptLocalization.Get("Star Map/EatXFood").Replace("{[x]}", "1") + "\n"));
                healthChange = Campaign.instance.predictHealthChange(1);
                travelDetail += this.getHealthChangeString(healthChange);
                break;
            case CampaignLocation.RouteType.WARP:
                texture = starMap.warpIllustration;
                buttonEnabled = true;
                buttonLabel = "Star Map/WarpButtonLabel";
                if (this is LevelCampaignLocation)
                {
                    buttonSubLabel = "Star Map/TravelLevelButtonSubLabel";
                }
                else
                {
                    buttonSubLabel = "Star Map/TravelNonLevelButtonSubLabel";
                }
                // Picks between two word orders for the warp cost line: "Use:<key>x 1" or "Use 1
                // <key>".
                if (LocTools.JKorR())
                {
                    travelDetail = "• " + I2.Loc.ScriptLocalization.Get("Star Map/Use") + ":" + I2.Loc.ScriptLocalization.Get("Star Map/WarpKey") + "x 1\n";
                }
                else
                {
                    travelDetail = "• " + I2.Loc.ScriptLocalization.Get("Star Map/Use") + " 1 " + I2.Loc.ScriptLocalization.Get("Star Map/WarpKey") + "\n";
                }
                travelDetail += ((foodCount < 1) ? string.Empty : ("• " + I2.Loc.ScriptLocalization.Get("Star Map/EatXFood").Replace("{[x]}", "1") + "\n"));
                healthChange = Campaign.instance.predictHealthChange(1);
                travelDetail += this.getHealthChangeString(healthChange);
                break;
        }
        // Outside English, the unreachable and too-far states switch to blank illustrations, and
        // their captions are drawn as localized text further down.
        if (!I2.Loc.LocalizationManager.CurrentLanguage.Contains("English"))
        {
            if (routeType == CampaignLocation.RouteType.UNREACHABLE)
            {
                texture = starMap.unreachableBehindBlank;
            }
            if (routeType == CampaignLocation.RouteType.TOO_FAR)
            {
                texture = starMap.unreachableTooFarBlank;
            }
        }
        // Centres the illustration vertically in rect. Example: y=100, height=200 and a 120-pixel
        // texture give 100+100-60=140.
        float illustrationY = rect.y + rect.height * 0.5f - texture.height * 0.5f;
        FUI.drawTexture(texture, rect.x, illustrationY);
        if (!I2.Loc.LocalizationManager.CurrentLanguage.Contains("English"))
        {
            if (routeType == CampaignLocation.RouteType.UNREACHABLE)
            {
                // Caption positions are fixed pixel offsets from the illustration's top-left
                // corner.
                FUI.drawString(starMap.travelDetailBacsFSFont, I2.Loc.ScriptLocalization.Get("Star Map/BackwardTravelProhibited"), "StarMapBackwardTravelProhibited", rect.x - 89f, illustrationY - 36f, 96f, 52f, null, null, null, null, 1f, true);
                FUI.drawString(starMap.travelDetailBacsFont, I2.Loc.ScriptLocalization.Get("Star Map/ThatsNotDone"), "StarMapThatsNotDone", rect.x + 4f, illustrationY + 40f, 66f, 40f, null, null, null, null, 1f, true);
            }
            if (routeType == CampaignLocation.RouteType.TOO_FAR)
            {
                FUI.drawString(starMap.travelDetailBacsFSFont, I2.Loc.ScriptLocalization.Get("Star Map/OutsideJetRange"), "StarMapOutsideJetRange", rect.x - 74f, illustrationY - 23f, 100f, 70f, null, null, null, null, 1f, true);
                FUI.drawString(starMap.travelDetailBacsFont, I2.Loc.ScriptLocalization.Get("Star Map/ThatTooFar"), "StarMapThatTooFar", rect.x - 23f, illustrationY + 46f, 82f, 40f, null, null, null, null, 1f, true);
            }
        }
        // The cost panel appears only for enabled routes, since only those cases fill
        // travelDetail.
        if (travelDetail != string.Empty)
        {
            if (I2.Loc.LocalizationManager.CurrentLanguage.Contains("English"))
            {
                // The damage-styled panel is used when the predicted health change is negative.
                FUI.drawTexture((healthChange >= 0f) ? starMap.travelDetailPanel : starMap.damageTravelDetailPanel, rect.x + starMap.travelDetailOffset.x, illustrationY + starMap.travelDetailOffset.y);
                FUI.drawString(starMap.travelDetailFont, travelDetail, "StarMapTravelDetail", rect.x + starMap.travelDetailOffset.x, illustrationY + starMap.travelDetailOffset.y, starMap.travelDetailPanel.width - 10, starMap.travelDetailPanel.height - 10, null, null, null, null, 1f, true);
            }
            else
            {
                // For other languages the panel is the large variant, shifted 32 pixels right, and
                // the text box is widened by 64 pixels to fit longer strings.
                FUI.drawTexture(starMap.travelDetailPanelLarge, rect.x + starMap.travelDetailOffset.x + 32f, illustrationY + starMap.travelDetailOffset.y);
                FUI.drawString(starMap.travelDetailFont, travelDetail, "StarMapTravelDetail", rect.x + starMap.travelDetailOffset.x + 32f, illustrationY + starMap.travelDetailOffset.y, starMap.travelDetailPanel.width - 10 + 64, starMap.travelDetailPanel.height - 10, null, null, null, null, 1f, true);
            }
        }
        this.drawActionButton(buttonLabel, buttonSubLabel, rect, buttonEnabled, buttonTooltip, "Accept1");
        return texture.height;
    }

    /// <summary>
    /// With a gamepad a disabled button is not drawn at all. Otherwise it is drawn centred in rect
    /// plus the star map's offset, and is clickable only when enabled and the star map is IDLE. A
    /// click, or the shortcutInput binding, calls starMap.onLocationActionButton.
    /// </summary>
    protected void drawActionButton(string buttonLabel, string buttonSubLabel, Rect rect, bool buttonEnabled, string buttonTooltip, string shortcutInput)
    {
        if (!buttonEnabled && FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD)
        {
            return;
        }
        StarMap starMap = StarMap.getInstance();
        if (FUI.drawButton(buttonLabel, buttonSubLabel, rect.x + rect.width * 0.5f + starMap.actionButtonOffset.x, rect.y + rect.height * 0.5f + starMap.actionButtonOffset.y, 1f, 1f, null, buttonEnabled && starMap.getState() == StarMap.State.IDLE, null, null, null, buttonTooltip, shortcutInput, false, -1f, false, false))
        {
            starMap.onLocationActionButton();
        }
    }

    /// <summary>
    /// Reaching this base version logs an error with the object's name and returns an empty string.
    /// </summary>
    public virtual string getAnalyticsName()
    {
        Debug.LogError("getAnalyticsName() not implemented for campaign location " + base.name);
        return string.Empty;
    }

    public virtual string getAnalyticsDetail()
    {
        return string.Empty;
    }

    /// <summary>
    /// Writes this location under the key prefix "campaign.location.&lt;index&gt;." and returns
    /// true, or returns false and writes nothing when it is too far from the current location. A
    /// location is too far when its column differs by more than 12 or its row by more than 14.
    /// Example: current x=5 and this x=18 differ by 13, so it is skipped. With no current location
    /// every node is saved.
    /// </summary>
    public bool save(SaveData saveData, int saveLocationIndex)
    {
        CampaignLocation currentLocation = Campaign.instance.currentLocation;
        if (currentLocation != null && (Mathf.Abs(currentLocation.x - this.x) > 12 || Mathf.Abs(currentLocation.y - this.y) > 14))
        {
            return false;
        }
        this.addKeys(saveData, "campaign.location." + saveLocationIndex + ".");
        return true;
    }

    /// <summary>
    /// Stores the fields needed to rebuild the node and its incoming links. Overrides can add their
    /// own keys under the same prefix.
    /// </summary>
    protected virtual void addKeys(SaveData saveData, string prefix)
    {
        saveData[prefix + "name"] = base.name;
        saveData[prefix + "type"] = this.type;
        saveData[prefix + "x"] = this.x;
        saveData[prefix + "y"] = this.y;
        saveData[prefix + "subX"] = this.subX;
        saveData[prefix + "subY"] = this.subY;
        saveData[prefix + "displayAngleAlpha"] = this.displayAngleAlpha;
        saveData[prefix + "flagForAttention"] = this.flagForAttention;
        saveData[prefix + "depth"] = this.depth;
        // In-roads are flattened into x,y pairs of their source locations. Example: sources at
        // (3,1) and (4,0) become [3,1,4,0]. Out-roads are not saved because sewRoads rebuilds them
        // from the other node's in-roads. The temporary list is cleared once it is stored.
        this.inRoadSerializationData = new List<int>(2 * this.inRoads.Count);
        foreach (CampaignLocation source in this.inRoads)
        {
            this.inRoadSerializationData.Add(source.x);
            this.inRoadSerializationData.Add(source.y);
        }
        saveData[prefix + "inRoads"] = this.inRoadSerializationData;
        this.inRoadSerializationData = null;
        this.secretInRoadSerializationData = new List<int>(2 * this.secretInRoads.Count);
        foreach (CampaignLocation source in this.secretInRoads)
        {
            this.secretInRoadSerializationData.Add(source.x);
            this.secretInRoadSerializationData.Add(source.y);
        }
        saveData[prefix + "secretInRoads"] = this.secretInRoadSerializationData;
        this.secretInRoadSerializationData = null;
    }

    /// <summary>
    /// Rebuilds a location from the saved type: picks the matching subclass on a new GameObject,
    /// then resets the road lists and distances as init does. subX, subY and the display angle come
    /// from the save instead of new values. readKeys fills the rest. Roads stay empty until
    /// sewRoads runs.
    /// </summary>
    public static CampaignLocation fromSaveData(SaveData saveData, int saveLocationIndex)
    {
        string prefix = "campaign.location." + saveLocationIndex + ".";
        CampaignLocation.LocationType locationType = saveData.GetValue<CampaignLocation.LocationType>(prefix + "type");
        CampaignLocation campaignLocation = null;
        switch (locationType)
        {
            case CampaignLocation.LocationType.EMPTY:
                campaignLocation = new GameObject().AddComponent<EmptyCampaignLocation>();
                break;
            case CampaignLocation.LocationType.LEVEL:
                campaignLocation = new GameObject().AddComponent<LevelCampaignLocation>();
                break;
            case CampaignLocation.LocationType.SIMPLE:
                campaignLocation = new GameObject().AddComponent<SimpleTransactionCampaignLocation>();
                break;
            case CampaignLocation.LocationType.BOMB:
                campaignLocation = new GameObject().AddComponent<BombCampaignLocation>();
                break;
            case CampaignLocation.LocationType.WORMHOLE:
                campaignLocation = new GameObject().AddComponent<WormholeCampaignLocation>();
                break;
            case CampaignLocation.LocationType.START:
                campaignLocation = new GameObject().AddComponent<StartCampaignLocation>();
                break;
            case CampaignLocation.LocationType.HERMIT:
                campaignLocation = new GameObject().AddComponent<HermitCampaignLocation>();
                break;
        }
        campaignLocation.type = locationType;
        campaignLocation.inRoads = new List<CampaignLocation>();
        campaignLocation.outRoads = new List<CampaignLocation>();
        campaignLocation.secretInRoads = new List<CampaignLocation>();
        campaignLocation.secretOutRoads = new List<CampaignLocation>();
        campaignLocation.allInRoads = new List<CampaignLocation>();
        campaignLocation.allOutRoads = new List<CampaignLocation>();
        campaignLocation.distanceFromPlayer = -1;
        campaignLocation.bidirectionalDistanceFromPlayer = -1;
        campaignLocation.gameObject.hideFlags = HideFlags.DontSave;
        UnityEngine.Object.DontDestroyOnLoad(campaignLocation);
        campaignLocation.readKeys(saveData, prefix);
        return campaignLocation;
    }

    /// <summary>
    /// Reads back every field that addKeys wrote. It keeps the raw road coordinates for sewRoads.
    /// </summary>
    protected virtual void readKeys(SaveData saveData, string prefix)
    {
        base.name = saveData.GetValue<string>(prefix + "name");
        this.x = saveData.GetValue<int>(prefix + "x");
        this.y = saveData.GetValue<int>(prefix + "y");
        this.subX = saveData.GetValue<int>(prefix + "subX");
        this.subY = saveData.GetValue<int>(prefix + "subY");
        this.displayAngleAlpha = saveData.GetValue<float>(prefix + "displayAngleAlpha");
        this.flagForAttention = saveData.GetValue<bool>(prefix + "flagForAttention");
        this.depth = saveData.GetValue<int>(prefix + "depth");
        this.inRoadSerializationData = saveData.GetValue<List<int>>(prefix + "inRoads");
        this.secretInRoadSerializationData = saveData.GetValue<List<int>>(prefix + "secretInRoads");
        // The exploding sprite is not saved, so it is copied from the prefab registered under this
        // location's name when one exists.
        CampaignLocation locationPrefab = Campaign.instance.getLocationPrefab(base.name);
        if (locationPrefab != null)
        {
            this.explodingSprite = locationPrefab.explodingSprite;
        }
    }

    /// <summary>
    /// Turns the loaded coordinate pairs into links, adding each road on both ends and to the
    /// combined lists. Sources are looked up by x and y only. A pair that getLocation cannot
    /// resolve is skipped, so those nodes must already be known to the campaign. Each call appends
    /// again, so running it twice duplicates every link.
    /// </summary>
    public void sewRoads()
    {
        Campaign campaign = Campaign.instance;
        for (int i = 0; i < this.inRoadSerializationData.Count; i += 2)
        {
            CampaignLocation location = campaign.getLocation(this.inRoadSerializationData[i], this.inRoadSerializationData[i + 1]);
            if (location != null)
            {
                this.inRoads.Add(location);
                location.outRoads.Add(this);
                this.allInRoads.Add(location);
                location.allOutRoads.Add(this);
            }
        }
        for (int j = 0; j < this.secretInRoadSerializationData.Count; j += 2)
        {
            CampaignLocation location = campaign.getLocation(this.secretInRoadSerializationData[j], this.secretInRoadSerializationData[j + 1]);
            if (location != null)
            {
                this.secretInRoads.Add(location);
                location.secretOutRoads.Add(this);
                this.allInRoads.Add(location);
                location.allOutRoads.Add(this);
            }
        }
    }

    /// <summary>
    /// Unlinks only this end: the source's outRoads and allOutRoads are left as they are.
    /// List.Remove drops the first match and does nothing when the source is absent.
    /// </summary>
    public void removeInRoadFrom(CampaignLocation location)
    {
        this.inRoads.Remove(location);
        this.secretInRoads.Remove(location);
        this.allInRoads.Remove(location);
    }

    /// <summary>
    /// Distance 0 marks the player's own location, so it gets no overlay. Nodes at -1 (not yet
    /// reached) still do.
    /// </summary>
    public virtual bool wantsSelectionOverlay()
    {
        return this.distanceFromPlayer != 0;
    }
}
