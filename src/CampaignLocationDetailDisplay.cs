/*
 * Draws the star-map detail panel for one campaign location using immediate-mode FUI calls.
 * Sections stack downward: a title with organisation colour and emblem, a features text block, the
 * featured part and what it builds, up to three enemy populations, and three trait rows.
 * drawDestinationDetail picks the location (the star map selection, otherwise the campaign's
 * current one) and reads inventory and upgrade components from the persistent player object. Each
 * section's Rect is placed from the previous section's centre and height, so Rect x and y act as
 * centres throughout. The inspector lists orgAppearances, monsterPortraits and
 * locationPartOverlays are searched or indexed on every draw.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;


public class CampaignLocationDetailDisplay : MonoBehaviour
{
    /// <summary>
    /// Per-organisation styling for the title and source sections. It is found with List.Find on
    /// org, so when two entries share an org, the first one wins.
    /// </summary>
    [System.Serializable]
    public class OrgAppearance
    {
        public ShipOrganization org;
        public Sprite sprite;
        /// <summary>
        /// Added to the title area's centre x plus half its width, and to its centre y, to place
        /// the emblem sprite.
        /// </summary>
        public Vector2 spriteOffset;
        public Color titleTextColour;
        public Color sourceBackgroundColor;
    }

    /// <summary>
    /// Matched by monsterName against a population prefab's name. For hidden or masked populations
    /// it is matched against the literal "Unknown".
    /// </summary>
    [System.Serializable]
    public class MonsterPortait
    {
        public string monsterName;
        public Sprite sprite;
    }

    [Header("Display")]
    public Color detailTitleBackground;
    public TMPro.TextMeshPro detailClassFont;
    public TMPro.TextMeshPro detailNameFont;
    public List<OrgAppearance> orgAppearances;

    public Color detailSourceBackground;
    public Color detailSourceNoneBackground;
    public TMPro.TextMeshPro detailSourceTitleFont;
    public TMPro.TextMeshPro detailSourceFont;

    public Color detailPartBackground;
    public TMPro.TextMeshPro detailPartFont;
    public Color detailUsesBackground;
    public Color detailNoPartBackground;
    public TMPro.TextMeshPro detailUsesTitleFont;
    public TMPro.TextMeshPro detailUsesFont;
    /// <summary>
    /// Drawn in place of the whole part title and uses block when the location has no featured
    /// part.
    /// </summary>
    public Texture emptyPartBackground;

    public Color detailMonsterTitleBackground;
    public TMPro.TextMeshPro detailMonsterNameFont;
    public TMPro.TextMeshPro detailMonsterCountFont;
    public Texture detailMonsterBackground;
    /// <summary>
    /// Drawn in place of the monster section when the location has neither a real nor a spoofed
    /// enemy population.
    /// </summary>
    public Texture emptyMonsterBackground;
    public List<MonsterPortait> monsterPortraits;

    public Texture badTraitBackground;
    public TMPro.TextMeshPro badTraitTitleFont;
    public Texture goodTraitBackground;
    public TMPro.TextMeshPro goodTraitTitleFont;
    public Texture mysteryTraitBackground;
    public TMPro.TextMeshPro mysteryTraitTitleFont;
    public Texture noTraitBackground;
    public TMPro.TextMeshPro traitDetailFont;

    public Color detailsBackground;

    /// <summary>
    /// Indexed by the featured part's foundAtDepth, clamped at 0. A depth at or past the list's
    /// count draws no overlay.
    /// </summary>
    public List<Texture> locationPartOverlays;
    public Color locationPartOverlayColor;

    /// <summary>
    /// Draws every section into detailsArea, treated as a centre-based rect, starting at its top
    /// edge (y minus half the height). It returns nothing. Shared y and ypos variables carry the
    /// running vertical position from one section to the next.
    /// </summary>
    public void drawDestinationDetail(Rect detailsArea)
    {
        var player = PlayerPersistence.instance.gameObject;

        var inventory = player.GetComponent<FL_PlayerInventory>();
        var upgrades = player.GetComponent<Upgrades>();

        Campaign campaign = Campaign.instance;

        CampaignLocation location = campaign.currentLocation;
        // When a StarMap exists, its selected location replaces the campaign's current location.
        if (StarMap.getInstance() != null)
        {
            location = StarMap.getInstance().getSelectedLocation();
        }
        // Only when there is still no location is populateMap called and currentLocation read
        // again. The code after this uses location directly, so it relies on populateMap having
        // set it.
        if (location == null)
        {
            campaign.populateMap();
            location = campaign.currentLocation;
        }

        // Non-level locations give a null levelInstance here. The features text, featured part and
        // trait loops each check for that.
        LevelInstance levelInstance = location.getLevelInstance();

        OrgAppearance orgAppearance = null;
        ShipOrganization org = ShipOrganization.NONE;
        // Level locations take their organisation from the level summary, and the start location
        // is fixed to WCG. Every other location stays NONE, which skips the lookup and leaves
        // orgAppearance null.
        if (location is LevelCampaignLocation)
        {
            LevelSummary summary = ((LevelCampaignLocation)location).levelInstance.getSummary();
            org = summary.levelInfoData.shipOrganization;
        }
        if (location is StartCampaignLocation)
        {
            org = ShipOrganization.WCG;
        }
        if (org != ShipOrganization.NONE)
        {
            // Find returns null when no entry matches. The panel then uses white title text and
            // the default source colour, and draws no emblem.
            orgAppearance = orgAppearances.Find((OrgAppearance o) => { return (o.org == org); });
        }

        float height = 64f;
        {
            Color orgColour = Color.white;
            if (orgAppearance != null)
            {
                orgColour = orgAppearance.titleTextColour;
            }

            // The title row's centre sits half its height below the top edge. Example: detailsArea
            // centred at y 0 with height 600 gives 0 - 300 + 32 = -268.
            Rect titleArea = new Rect(detailsArea.x, detailsArea.y - detailsArea.height * 0.5f + height*0.5f, detailsArea.width, height);
            FUI.drawColor(detailTitleBackground, titleArea);
            float y = titleArea.y - 10;
            // The class line is drawn 10 above the title centre, and the quoted name 48 below
            // that, so 38 below the centre.
            FUI.drawString(detailClassFont, location.getDisplayShipClass(), "star-map-detail-title", titleArea.x - 30, y, titleArea.width - 76, 28, orgColour);
            y += 48;
            if (location.getTitle() != null)
            {
                FUI.drawString(detailNameFont, "\"" + location.getTitle() + "\"", "star-map-detail-name", titleArea.x + 10, y, titleArea.width, titleArea.height);
            }

            if(orgAppearance != null)
            {
                FUI.drawTexture(orgAppearance.sprite.texture, titleArea.x + titleArea.width / 2 + orgAppearance.spriteOffset.x, titleArea.y + orgAppearance.spriteOffset.y);
            }

            // The 120-high source block sits directly under the title: centre = title centre + 32
            // + 60. With the example above, -268 + 92 = -176.
            Rect sourceArea = new Rect(detailsArea.x, titleArea.y + titleArea.height/2 + 120 / 2, detailsArea.width, 120);

            // Empty locations get the "none" background even when an organisation appearance was
            // found. Otherwise the organisation colour is used, or the default colour when there
            // is none.
            if(location is EmptyCampaignLocation)
            {
                FUI.drawColor(detailSourceNoneBackground, sourceArea);
            }
            else if(orgAppearance == null)
            {
                FUI.drawColor(detailSourceBackground, sourceArea);
            }
            else
            {
                FUI.drawColor(orgAppearance.sourceBackgroundColor, sourceArea);
            }

            string part;
            // monstersTotal is not changed anywhere in this method, so the size test further down
            // depends only on the level size.
            int monstersTotal = 0;
            string text = string.Empty;

            y = sourceArea.y;
            // Builds TextMesh Pro rich text with a bold-italic heading and "• " bullets. A
            // non-null levelInstance takes priority over all the location-type branches.
            if (levelInstance != null)
            {
                text += "<b><i>" + ScriptLocalization.Get("Star Map/SourceOf") + "</i></b>";

                LevelSummary summary = levelInstance.getSummary();

                if (summary.levelInfoData.featuredTerminal != null)
                {
                    // Both localization keys come from the featured terminal's asset name; the
                    // description key adds the suffix "Detail".
                    part = "\n• " + ScriptLocalization.Get("Star Map/" + summary.levelInfoData.featuredTerminal.name) + " : ";
                    part += "<i>" + ScriptLocalization.Get("Star Map/" + summary.levelInfoData.featuredTerminal.name + "Detail") + "</i>";
                    text += part;
                }

                if (summary.levelInfoData.featuredLoot.Length > 0)
                {
                    part = "\n• ";
                    // All featured loot goes on one bullet, separated by commas. lotsOfLoot is a
                    // parallel array, and indices past its end count as false. Example: loot [A,
                    // B] with lotsOfLoot [true] gives "• Lots Of A, B" using plural names.
                    for (int l = 0; l < summary.levelInfoData.featuredLoot.Length; l++)
                    {
                        part += (l > 0 ? ", " : string.Empty);
                        part += (l < summary.levelInfoData.lotsOfLoot.Length && summary.levelInfoData.lotsOfLoot[l] ? ScriptLocalization.Get("Star Map/Lots Of") + " " : string.Empty);
                        part += summary.levelInfoData.featuredLoot[l].pluralName;
                    }
                    text += part;
                }

                if (summary.levelInfoData.featuredComponents.Length > 0)
                {
                    // Two or more featured components collapse into the generic junk label. A
                    // single component shows its own collective name.
                    if (summary.levelInfoData.featuredComponents.Length > 1)
                    {
                        part = "\n• " + (summary.levelInfoData.lotsOfComponent ? ScriptLocalization.Get("Star Map/Lots Of") + " " : string.Empty) + ScriptLocalization.Get("Star Map/Junk");
                        text += part;
                    }
                    else
                    {
                        part = "\n• " + (summary.levelInfoData.lotsOfComponent ? ScriptLocalization.Get("Star Map/Lots Of") + " " : string.Empty) + summary.levelInfoData.featuredComponents[0].collectiveName;
                        text += part;
                    }
                }

                if (summary.levelInfoData.noFuelObjective)
                {
                    text += "\n• " + ScriptLocalization.Get("Star Map/No Fuel");
                }

                // A size bullet is added only for non-medium levels. Its key is "Star Map/Size"
                // followed by the enum member name.
                if (summary.levelInfoData.size != LevelInfoData.LevelSize.MED && monstersTotal <= 3)
                {
                    text += "\n• " + ScriptLocalization.Get("Star Map/Size" + summary.levelInfoData.size);
                }
            }
            else if (location is SimpleTransactionCampaignLocation)
            {
                SimpleTransactionCampaignLocation transaction = location as SimpleTransactionCampaignLocation;

                // Amounts show as a range when max exceeds min, otherwise as just min. Example:
                // min 2, max 5 gives "2-5"; min 3, max 3 gives "3".
                if (transaction.benefit.units.Count > 0 || transaction.benefit.minHealth > 0 || transaction.benefit.maxHealth > 0)
                {
                    text += "<b><i>" + ScriptLocalization.Get("Star Map/Benefits") + "</i></b>";
                    foreach (SimpleTransactionCampaignLocation.Payload.UnitGroup ug in transaction.benefit.units)
                    {
                        // ComponentItem types show their collectiveName; all other item types show
                        // pluralName.
                        part = "\n• " + (ug.maxCount > ug.minCount ? "" + ug.minCount + "-" + ug.maxCount : "" + ug.minCount) + " " + (ug.type is ComponentItem ? (ug.type as ComponentItem).collectiveName : ug.type.pluralName);
                        text += part;
                    }
                    if (transaction.benefit.minHealth > 0 || transaction.benefit.maxHealth > 0)
                    {
                        part = "\n• " + (transaction.benefit.maxHealth > transaction.benefit.minHealth ? "" + transaction.benefit.minHealth + "-" + transaction.benefit.maxHealth : "" + transaction.benefit.minHealth) + " " + ScriptLocalization.Get("Star Map/Health");
                        text += part;
                    }
                }
                if (transaction.cost.units.Count > 0 || transaction.cost.minHealth > 0 || transaction.cost.maxHealth > 0)
                {
                    // The blank line before the costs heading is added only when a benefits
                    // section was already written.
                    if (text.Length > 0)
                    {
                        text += "\n\n";
                    }
                    text += "<b><i>" + ScriptLocalization.Get("Star Map/Costs") + "</i></b>";
                    foreach (SimpleTransactionCampaignLocation.Payload.UnitGroup ug in transaction.cost.units)
                    {
                        // Cost ranges are joined with " - " (with spaces), while benefit ranges
                        // use "-".
                        part = "\n• " + (ug.maxCount > ug.minCount ? "" + ug.minCount + " - " + ug.maxCount : "" + ug.minCount) + " " + (ug.type is ComponentItem ? (ug.type as ComponentItem).collectiveName : ug.type.pluralName);
                        text += part;
                    }
                    if (transaction.cost.minHealth > 0 || transaction.cost.maxHealth > 0)
                    {
                        part = "\n• " + (transaction.cost.maxHealth > transaction.cost.minHealth ? "" + transaction.cost.minHealth + "-" + transaction.cost.maxHealth : "" + transaction.cost.minHealth) + " " + ScriptLocalization.Get("Star Map/Health");
                        text += part;
                    }
                }
            }
            else if (location is BombCampaignLocation)
            {
                text += "<b><i>" + ScriptLocalization.Get("Star Map/Effects") + "</i></b>";
                text += "\n• " + ScriptLocalization.Get("Star Map/DestroysPirates");
                text += "\n• " + ScriptLocalization.Get("Star Map/DestroysSupply");
                text += "\n• " + ScriptLocalization.Get("Star Map/DestroysTreasure");
            }
            else if (location is WormholeCampaignLocation)
            {
                text += "<b><i>" + ScriptLocalization.Get("Star Map/Effects") + "</i></b>";
                text += "\n• " + ScriptLocalization.Get("Star Map/WormholeTravel");
            }
            else if (location is HermitCampaignLocation)
            {
                text += "<b><i>" + ScriptLocalization.Get("Star Map/Benefits") + "</i></b>";
                part = "\n• " + ScriptLocalization.Get("Star Map/Part");
                text += part;
                text += "\n\n<b><i>" + ScriptLocalization.Get("Star Map/Costs") + "</i></b>";
                // The hermit's cost bullet names all units of its costType.
                part = "\n• " + ScriptLocalization.Get("Star Map/All") + " " + (location as HermitCampaignLocation).costType.pluralName;
                text += part;
            }
            else if (location is StartCampaignLocation)
            {
                text +=  ScriptLocalization.Get("Star Map/VoidArk");
            }

            // Drawn only when some branch produced text. Other location types show just the
            // coloured source background.
            if (text.Length > 0)
            {
                FUI.drawString(detailSourceFont, text, "star-map-detail-features", sourceArea.x, y, sourceArea.width - 20, sourceArea.height - 8);
            }

            // The 25-high part title starts 8 below the source block's bottom, and the 96-high
            // part area sits under it. Example: source centre -176 gives bottom -116, ypos -108,
            // part title centre -95.5 and part area centre -35.
            float partTitleHeight = 25;
            float ypos = (sourceArea.y + sourceArea.height / 2) + 8;
            Rect partTitle = new Rect(detailsArea.x, ypos + partTitleHeight / 2, detailsArea.width, partTitleHeight);
            float partHeight = 96;
            Rect partArea = new Rect(detailsArea.x, partTitle.y + partTitle.height / 2 + partHeight / 2, detailsArea.width, partHeight);

            PartItem featuredPart = null;
            if (levelInstance != null)
            {
                featuredPart = levelInstance.getFeaturedPart();
            }
            if (featuredPart != null)
            {
                FUI.drawColor(detailPartBackground, partTitle);
                // Only English appends the localized "Detected" after the part name; other
                // languages show the name alone.
                if (LocalizationManager.CurrentLanguage.Contains("English"))
                {
                    FUI.drawString(detailPartFont, featuredPart.singularName+" "+ScriptLocalization.Get("Star Map/Detected"), "star-map-detail-part", partTitle.x + 30, partTitle.y + 2, partTitle.width, partTitle.height);
                }
                else
                {
                    FUI.drawString(detailPartFont, featuredPart.singularName, "star-map-detail-part", partTitle.x + 30, partTitle.y + 2, partTitle.width, partTitle.height);
                }

                FUI.drawColor(detailUsesBackground, partArea);
                FUI.drawTexture(featuredPart.logIcon.texture, partArea.x + 80, partArea.y, Color.white, 161, 120);
                y = partArea.y + 2;

                // The uses list shows the buildable upgrades for this part. When there are none,
                // it falls back to future buildable upgrades, and only a single summary bullet is
                // drawn for that case.
                List<Upgrade> upgs = upgrades.getBuildableUpgrades(featuredPart, 0, true);
                FUI.drawString(detailUsesTitleFont, ScriptLocalization.Get("Star Map/Builds"), "star-map-detail-builds", partArea.x, y, partArea.width - 20, partArea.height);
                // y moves down by the height FUI reports for that string id. Each upgrade line
                // uses a distinct id (suffixed with its index), so every step uses that line's own
                // measured height.
                y += FUI.stringHeight("star-map-detail-builds");

                int upgradeIndex = 0;
                if (upgs.Count < 1)
                {
                    upgs = upgrades.getFutureBuildableUpgrades(featuredPart);
                    if (upgs.Count < 1)
                    {
                        FUI.drawString(detailUsesFont, "• " + ScriptLocalization.Get("Star Map/NoPartUses"), "star-map-detail-no-part-use", partArea.x, y, partArea.width - 20, partArea.height);
                    }
                    else
                    {
                        FUI.drawString(detailUsesFont, "• " + ScriptLocalization.Get("Star Map/FutureUse"), "star-map-detail-future-use", partArea.x, y, partArea.width - 20, partArea.height);
                    }
                }
                else
                {
                    foreach (Upgrade upgrade in upgs)
                    {
                        FUI.drawString(detailUsesFont, "• " + upgrade.name, "star-map-detail-builds-" + upgradeIndex, partArea.x, y, partArea.width - 20, partArea.height);
                        y += FUI.stringHeight("star-map-detail-builds-" + upgradeIndex++);
                    }
                }
            }
            else
            {
                // Positioned so the texture's top edge lands at ypos, where the part title would
                // have started.
                FUI.drawTexture(emptyPartBackground, sourceArea.x, ypos + emptyPartBackground.height / 2);
            }

            //found a part that the player needs... mark it
            if( featuredPart != null &&
                !inventory.hasAnyOfPart(featuredPart) &&
                inventory.wantsAnyOfPartNow(featuredPart))
            {
                Texture overlay = null;
                // Negative depths clamp to 0, so the lower-bound check always holds. Example:
                // depth 2 with three overlays picks the third; depth 5 picks none.
                int useDepth = Mathf.Max(featuredPart.foundAtDepth, 0);
                if(useDepth >= 0 && useDepth < locationPartOverlays.Count)
                {
                    overlay = locationPartOverlays[useDepth];
                }
                if(overlay != null)
                {
                    FUI.drawTexture(overlay, partTitle.x - partTitle.width / 2 + 10, partTitle.y - partTitle.height / 2 + 12, locationPartOverlayColor);
                }

            }


            // The monster title (29 high) starts 8 below the part area's bottom, followed by the
            // 164-high portrait area and the 29-high count strip.
            float monsterTitleHeight = 29;
            ypos = (partArea.y + partArea.height / 2) + 8;
            Rect monsterTitleArea = new Rect(detailsArea.x, ypos + monsterTitleHeight / 2, detailsArea.width, monsterTitleHeight);
            float monsterHeight = 164;
            Rect monsterArea = new Rect(detailsArea.x, monsterTitleArea.y + monsterTitleArea.height / 2 + monsterHeight / 2, detailsArea.width, monsterHeight);
            float monsterCountHeight = 29;
            Rect monsterCountArea = new Rect(detailsArea.x, monsterArea.y + monsterArea.height / 2 + monsterCountHeight / 2, detailsArea.width, monsterCountHeight);

            //clip monster area
            FUI.setClipRect(monsterTitleArea.x, monsterTitleArea.y, monsterTitleArea.width, monsterHeight + monsterCountHeight + monsterCountHeight + monsterCountHeight + monsterHeight);

            // A non-empty spoofed population takes precedence over the real one, both for this
            // check and for what is drawn.
            if (location.getEnemyPopulation().Count > 0 || location.getSpoofedEnemyPopulation().Count > 0)
            {
                FUI.drawColor(detailMonsterTitleBackground, monsterTitleArea);
                FUI.drawColor(detailsBackground, monsterArea);
                FUI.drawTexture(detailMonsterBackground, monsterArea.x, monsterArea.y);
                FUI.drawColor(detailMonsterTitleBackground, monsterCountArea);

                // Copies the chosen population list, so the RemoveAll and Sort below leave the
                // location's own list untouched.
                var pops = new List<LevelInstance.Population>(location.getSpoofedEnemyPopulation().Count>0? location.getSpoofedEnemyPopulation() : location.getEnemyPopulation());
                // Zero-count populations are dropped before the first entry is captured.
                pops.RemoveAll((LevelInstance.Population pop) => { return (pop.count == 0 ); });

                //heedless players know only the first group
                LevelInstance.Population alwaysShow = null;
                if (pops.Count > 0)
                {
                    // Captured before sorting, so HEEDLESS players see the name of the first
                    // population in its original order, not the sorted order.
                    alwaysShow = pops[0];
                }

                //sort by number of groups, then by name
                pops.Sort((LevelInstance.Population a, LevelInstance.Population b) => {
                                                                                          // Sorted descending by groups (b is compared to a),
                                                                                          // with ties broken by display name, also descending.
                                                                                          int c = b.groups.CompareTo(a.groups);
                                                                                          if (c == 0)
                                                                                          {
                                                                                              c = b.getDisplayName().CompareTo(a.getDisplayName());
                                                                                          }
                                                                                          return c;
                 });
                // At most three populations get columns; any extra entries after sorting are not
                // shown.
                for(int i=0; i<pops.Count && i<3; ++i)
                {
                    var pop = pops[i];

                    //figure out where this should be aligned
                    float x = 0;
                    // Two populations sit at the quarter points, centre ± width/4. One or three
                    // populations use the centre, then the left third, then the right third.
                    // Example: centre 0, width 300 gives -75 and +75 for two, or 0, -100 and +100
                    // for three.
                    switch(i)
                    {
                        case 0:
                            if(pops.Count==2)
                            {
                                x = monsterArea.x - monsterArea.width / 2 + monsterArea.width / 4;
                            }
                            else
                                x = monsterArea.x;
                            break;
                        case 1:
                            if(pops.Count==2)
                            {
                                x = monsterArea.x + monsterArea.width / 4;
                            }
                            else
                            {
                                x = monsterArea.x - monsterArea.width / 3;
                            }
                            break;
                        case 2:
                            x = monsterArea.x + monsterArea.width / 3;
                            break;
                    }

                    //draw name
                    FUI.drawString(detailMonsterNameFont, (PlayerPersistence.hasTrait(CharacterTrait.Tag.HEEDLESS) && pop != alwaysShow || pop.hidden ? ScriptLocalization.Get("NPC/Unknown") : pop.getDisplayName()), "star-map-monster-name-" + i, x, monsterTitleArea.y + 11, monsterArea.width / 3 , monsterTitleArea.height + 10);

                    //draw portrait
                    MonsterPortait portrait = (PlayerPersistence.hasTrait(CharacterTrait.Tag.HEEDLESS) && pop != alwaysShow || pop.hidden ? monsterPortraits.Find((MonsterPortait p) => { return p.monsterName == "Unknown"; }) : monsterPortraits.Find((MonsterPortait p) => { return p.monsterName == pop.getPrefab().name; }));
                    // The portrait is null when no entry matches the prefab name or "Unknown". In
                    // that case no image is drawn.
                    if (portrait != null)
                    {
                        FUI.drawTexture(portrait.sprite.texture, x, monsterArea.y);
                    }

                    //draw label
                    string monsterCount;
                    // Hidden populations get no count label. Otherwise counts are bucketed: 1–3
                    // few, 4–10 some, 11–20 many, above 20 loads.
                    if (pop.hidden)
                    {
                        monsterCount = string.Empty;
                    }
                    else if (pop.count <= 3)
                    {
                        monsterCount = ScriptLocalization.Get("Star Map/MonstersFew");
                    }
                    else if (pop.count <= 10)
                    {
                        monsterCount = ScriptLocalization.Get("Star Map/MonstersSome");
                    }
                    else if (pop.count <= 20)
                    {
                        monsterCount = ScriptLocalization.Get("Star Map/MonstersMany");
                    }
                    else
                    {
                        monsterCount = ScriptLocalization.Get("Star Map/MonstersLoads");
                    }
                    FUI.drawString(detailMonsterCountFont, monsterCount, "star-map-monster-count-" + i, x, monsterCountArea.y - 7, monsterCountArea.width / 3 - 6, monsterCountArea.height + 8);

                }
            }
            else
            {
                // Positioned so the texture's top edge lands at ypos, below the part section.
                FUI.drawTexture(emptyMonsterBackground, monsterArea.x, ypos + emptyMonsterBackground.height / 2);
            }

            // Ends the clip set for the monster section, so the trait rows are not clipped by it.
            FUI.clearClipRect();

            {
                //traits - standard
                float traitHeight = badTraitBackground.height;
                // Row height comes from the bad-trait background texture. Rows start 4 below the
                // count strip's bottom and are spaced by that height plus 4.
                y = monsterCountArea.y + monsterCountArea.height / 2 + 4 + traitHeight / 2;
                int traitsTotal = 0;

                //special trait override if power is low and we have POWER_ENGINEER
                if (levelInstance != null && levelInstance.powerState == PowerTerminal.PowerState.LOW && PlayerPersistence.hasTrait(CharacterTrait.Tag.POWER_ENGINEER))
                {
                    // The low-power row uses one of the three trait slots, so at most two level
                    // traits follow it.
                    Rect lowPowerTraitArea = new Rect(detailsArea.x - 1, y, detailsArea.width + 4, traitHeight);
                    FUI.drawTexture(badTraitBackground, lowPowerTraitArea.x, lowPowerTraitArea.y);
                    FUI.drawString(badTraitTitleFont, ScriptLocalization.Get("Ship Trait/LOW_POWER"), "star-map-trait-low-power", lowPowerTraitArea.x + 56, y + 10, lowPowerTraitArea.width, lowPowerTraitArea.height);
                    FUI.drawString(traitDetailFont, ScriptLocalization.Get("Ship Trait Tooltip/LOW_POWER"), "star-map-trait-detail-low-power", lowPowerTraitArea.x + 56, y + 10 + 27, lowPowerTraitArea.width, lowPowerTraitArea.height);

                    y += traitHeight + 4;
                    traitsTotal++;
                }
                int traitIndex = 0;
                // With this modifier, titles show "Unknown" and details show "?". Hidden traits
                // still use slots and follow the same order.
                bool hideTraits = CampaignMode.hasModifier(CampaignMode.Modifier.Key.SHIP_TRAITS_HIDDEN_IN_STARMAP);
                // Fills slots from traitTags in order until three slots are used or the tags run
                // out.
                while (traitsTotal < 3 && levelInstance != null && traitIndex < levelInstance.traitTags.Count)
                {
                    //what trait do we want?
                    ShipTrait trait = campaign.shipTraits.getFromTag(levelInstance.traitTags[traitIndex++]);

                    //skip tutorial traits
                    if (trait.tutorialOnly)
                    {
                        continue;
                    }

                    Rect traitArea = new Rect(detailsArea.x - 1, y, detailsArea.width + 4, traitHeight);
                    //main title
                    if (hideTraits)
                    {
                        FUI.drawTexture(mysteryTraitBackground, traitArea.x, traitArea.y);
                        FUI.drawString(mysteryTraitTitleFont, ScriptLocalization.Get("NPC/Unknown"), "star-map-trait-" + trait.tag, traitArea.x + 56, y + 10, traitArea.width, traitArea.height);
                    }
                    else if (trait.alignment == ShipTrait.Alignment.NON_POSITIVE)
                    {
                        FUI.drawTexture(badTraitBackground, traitArea.x, traitArea.y);
                        FUI.drawString(badTraitTitleFont, ScriptLocalization.Get("Ship Trait/" + trait.tag), "star-map-trait-" + trait.tag, traitArea.x + 56, y + 10, traitArea.width, traitArea.height);
                    }
                    else
                    {
                        FUI.drawTexture(goodTraitBackground, traitArea.x, traitArea.y);
                        FUI.drawString(goodTraitTitleFont, ScriptLocalization.Get("Ship Trait/" + trait.tag), "star-map-trait-" + trait.tag, traitArea.x + 56, y + 10, traitArea.width, traitArea.height);
                    }
                    //profiles
                    traitArea.x = detailsArea.x + 25;
                    traitArea.y = y + 20;
                    traitArea.width = detailsArea.width - 54;
                    traitArea.height = traitHeight - 36;
                    FUI.drawString(traitDetailFont, hideTraits ? "?" : ScriptLocalization.Get("Ship Trait Tooltip/" + trait.tag), "star-map-trait-detail-" + trait.tag, traitArea);

                    y += traitHeight + 4;
                    traitsTotal++;
                }
                // Pads with empty-trait backgrounds, so exactly three trait rows are drawn every
                // time.
                while (traitsTotal < 3)
                {
                    Rect emptyTraitArea = new Rect(detailsArea.x - 1, y, detailsArea.width + 4, traitHeight);
                    FUI.drawTexture(noTraitBackground, emptyTraitArea.x, emptyTraitArea.y);
                    y += traitHeight + 4;
                    traitsTotal++;
                }
            }
        }

    }
}
