// The star-map jobs (J30-J41, J50, J54) and the rules they rest on. Each boots the start menu,
// starts a run and opens the star-map page (StarMapHelpers.Boot), or turns to the star map of the
// campaign flow (J36), then clicks what the map draws.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static StarMapHelpers;
using static ThePlayer;

/// <summary>
/// Each test boots through StarMapHelpers.Boot, which gives 3 fuel, 3 food and no warp unless told
/// otherwise and calls Random.InitState with seed 7 (or the seed passed) before the map page loads,
/// so a test's map layout follows from its seed.
/// </summary>
public class StarMapJobTests
{
    [Fact]
    public void J30_TheMapIsGeneratedAheadAndDropsWhatFallsBehind()
    {
        using GameBoot game = Boot();
        // The run begins on a StartCampaignLocation, the location the map is generated ahead of.
        CampaignLocation start = Run.currentLocation;
        Assert.IsType<StartCampaignLocation>(start);
        // Six columns from the start's, each with a location in every row of the view.
        for (int x = 1; x < 6; x++)
            Assert.NotNull(Run.getLocation(x, 1));
        // Columns 1 to 5 have a location in row 1 and column 6 none, which marks where the
        // generated map ends.
        Assert.Null(Run.getLocation(6, 1));
        Campaign.PartPlacementInfo progress = Run.getProgressPartInfo();
        // ProgressParts[0] is the list for the first depth; the progress part placed on the map
        // must be one of them.
        Assert.Contains(progress.partItem, Content.ProgressParts[0]);
        // The columns past the map area lie under the side panel, whose clip hides their pictures.
        Rect area = Map.getMapArea();
        // edge is the screen x of the map area's horizontal midpoint; no picture of a location in
        // front of the start may be drawn right of it.
        float edge = CampaignFlowHelpers.ScreenPoint(area.x + area.width * 0.5f, 0f).x;
        var pictures = Run.getLocationsInFrontOf(start).Select(l => "[" + l.getSprite().texture.name + "]").ToList();
        Assert.DoesNotContain(game.Host.Shown(), t => pictures.Contains(t.text) && t.point.x > edge);

        // Each Onward jumps to the furthest location one road ahead, so after two the pod stands
        // at column 3 or beyond.
        Onward(game);
        Onward(game);

        int x0 = Run.currentLocation.x;
        Assert.True(x0 >= 3);
        // Generation has moved on with the pod: four columns past the new position exist.
        Assert.NotNull(Run.getLocation(x0 + 4, 1));
        // Unity's overloaded == is true for a destroyed object, so this checks the start location
        // was destroyed, not that the reference was cleared.
        Assert.True(start == null, "the start, two columns behind, is dropped");
        // Column x0 - 2, row 0, holds no location once it falls behind.
        Assert.Null(Run.getLocation(x0 - 2, 0));
    }

    [Fact]
    public void J31_AJumpToANeighbourBurnsAFuelAndADaysFood()
    {
        using GameBoot game = Boot(fuel: 3, food: 3, seed: 8);
        // Seed 8 gives a map with a ship location one road ahead.
        CampaignLocation target = AheadOf<LevelCampaignLocation>();

        TravelTo(game, target, "Jump");

        Assert.Equal(target, Run.currentLocation);
        Assert.Equal(StarMap.State.IDLE, Map.getState());
        // One jump costs a fuel and a day's food and counts a day: 3 fuel and 3 food become 2 and
        // 2, and days goes from 0 to 1.
        Assert.Equal((2, 2, 1), (Count(Content.Fuel), Count(Content.Food), Run.days));
        Assert.Equal(1, Posted("Play_Starmap_Jump"));
    }

    [Fact]
    public void J32_RestingADayEatsAndHeals()
    {
        using GameBoot game = Boot(food: 2);
        // Health is set 100 below the maximum so the day's recovery has room to show instead of
        // being capped at MaxHealth.
        Health.CurrentHealth = Health.MaxHealth - 100f;
        float before = Health.CurrentHealth;
        // With a mouse the rest panel shows its own picture, not the controller's.
        Assert.Equal(1, Pictures(game, "RestIllustration"));
        Assert.Equal(0, Pictures(game, "RestControllerIllustration"));

        Assert.True(Click(game, "Rest"));
        Settle(game);

        // Resting eats one food and counts one day: 2 food becomes 1 and days becomes 1.
        Assert.Equal((1, 1), (Count(Content.Food), Run.days));
        // The false argument selects the recovery without the upgrade, the case the next test
        // contrasts.
        Assert.Equal(before + Run.getHealthRecoveryPerDay(Health.MaxHealth, false), Health.CurrentHealth);
        // The rest day is a resting day: it is the one that plays the eating sound.
        Assert.Equal(1, Posted("Play_Eat"));
    }

    /// <summary>
    /// Crafts an upgrade found by its internal name for the run's player directly through
    /// Upgrades.craft, without the workbench.
    /// </summary>
    static void Build(string upgrade) => Run.getUpgrades().craft(Run.getUpgrades().findUpgrade(upgrade), Run.getPlayer(), Run);

    [Fact]
    public void Upgrade_HealthRecoveryBringsBackHalfAsMuchAgainADay()
    {
        using GameBoot game = Boot(food: 2);
        // With HealthRecovery_L1 built, the 200 missing health leaves room for the larger amount
        // that getHealthRecoveryPerDay returns when passed true.
        Build("HealthRecovery_L1");
        Health.CurrentHealth = Health.MaxHealth - 200f;
        float before = Health.CurrentHealth;
        Assert.True(Click(game, "Rest"));
        Settle(game);
        Assert.Equal(before + Run.getHealthRecoveryPerDay(Health.MaxHealth, true), Health.CurrentHealth);
        Assert.True(Run.getHealthRecoveryPerDay(Health.MaxHealth, true) > Run.getHealthRecoveryPerDay(Health.MaxHealth, false));
    }

    [Fact]
    public void Upgrade_AFuelGeneratorMakesSomeJumpsBurnNoFuel()
    {
        using GameBoot game = Boot(fuel: 5, food: 5, seed: 8);
        // Five fuel is enough for four jumps even if every jump burns one; each jump's burn is the
        // fuel count before minus after.
        Build("FuelGenerate_L1");
        var burnt = new System.Collections.Generic.List<int>();
        for (int i = 0; i < 4; i++)
        {
            int fuel = Count(Content.Fuel);
            Arrive(game, Ahead().OrderByDescending(l => l.x).First());
            burnt.Add(fuel - Count(Content.Fuel));
        }
        // With the generator built, at least one jump burns nothing and at least one burns a
        // single fuel.
        Assert.Contains(0, burnt);
        Assert.Contains(1, burnt);
    }

    [Fact]
    public void J33_StarvingCostsHealthAndToDeathStopsTheMapWithAnEventThenRestartsOrEndsTheRun()
    {
        using (GameBoot game = Boot(food: 0))
        {
            // Resting with no food starves: full health drops by getHealthLossPerDay,
            // "Play_Starve" is posted and "Play_Eat" is not, and the map stays IDLE.
            Click(game, "Rest");
            Settle(game);
            Assert.Equal(Health.MaxHealth - Run.getHealthLossPerDay(Health.MaxHealth), Health.CurrentHealth);
            Assert.Equal(StarMap.State.IDLE, Map.getState());
            Assert.Equal((1, 0), (Posted("Play_Starve"), Posted("Play_Eat")));

            // At 10 health the next starving day kills, so the rest ends INTERRUPTED with the
            // death popup and the run is no longer safe.
            Health.CurrentHealth = 10f;
            Click(game, "Rest");
            Settle(game);
            Assert.Equal(StarMap.State.INTERRUPTED, Map.getState());
            Assert.True(StartMenuHelpers.Shows(game, "Starving") && StartMenuHelpers.Shows(game, "There is no food left.") && StartMenuHelpers.Shows(game, "• You die."));
            Assert.Equal(1, Posted("Play_Starmap_Starve_Death"));
            Assert.False(Run.isSafe);

            // Continue on the death popup clears the map, heals to MaxHealth and starts the
            // respawn load.
            Assert.True(Click(game, "Continue"));
            // The map is cleared, the clone healed, and the run goes on with a new clone.
            Assert.Null(Run.currentLocation);
            Assert.Equal(Health.MaxHealth, Health.CurrentHealth);
            Assert.True(Run.respawning && LoadScreen.instance.isLoading);
        }

        // An ironman run that starves after a respawn is over.
        using (GameBoot game = Boot(food: 0))
        {
            // An ironman run with one respawn already used ends instead: after Continue and five
            // frames the campaign is destroyed and the active scene is the start menu.
            Campaign run = Run;
            (run.ironman, run.respawns) = (true, 1);
            Health.CurrentHealth = 10f;
            Click(game, "Rest");
            Settle(game);
            Assert.True(Click(game, "Continue"));
            game.Host.Frames(5);
            Assert.True(run == null, "the run's campaign is gone");
            Assert.Equal("startmenuV2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }

    // The travel rules: what a trip costs by its kind, and the trips refused.

    [Fact]
    public void Travel_AWarpCoreReachesTwoRoadsAwayWithoutBurningFuel()
    {
        using GameBoot game = Boot(fuel: 3, food: 3, warp: 1);
        // far is a location two roads out, found among the outRoads of the locations one road
        // ahead.
        CampaignLocation far = Ahead().SelectMany(l => l.outRoads).First(l => l.distanceFromPlayer == 2);

        TravelTo(game, far, "Warp");

        Assert.Equal(far, Run.currentLocation);
        // The warp uses the core (1 to 0) and leaves fuel at 3, but the day still eats a food, so
        // food goes from 3 to 2.
        Assert.Equal((0, 3, 2), (Count(Content.Warp), Count(Content.Fuel), Count(Content.Food)));
    }

    [Fact]
    public void Travel_WithoutFuelThePodDriftsTenDaysEatingThenStarving()
    {
        using GameBoot game = Boot(fuel: 0, food: 3);
        CampaignLocation target = AheadOf<CampaignLocation>();

        // The first drift is taken up by the ship's computer explaining it.
        Select(game, target);
        // The first Drift press leaves the map IDLE and shows the computer's line two frames
        // later; the second press makes the drift.
        Click(game, "Drift");
        Assert.Equal(StarMap.State.IDLE, Map.getState());
        game.Host.Frames(2);
        Assert.True(StartMenuHelpers.Shows(game, "Without fuel we can only drift. Press again to drift."));
        Click(game, "Drift");
        Settle(game);

        Assert.Equal(target, Run.currentLocation);
        // A drift lasts ten days: three days eat the 3 food, leaving 0.
        Assert.Equal((10, 0), (Run.days, Count(Content.Food)));
        // The seven days after the food runs out each cost getHealthLossPerDay.
        Assert.Equal(Health.MaxHealth - 7 * Run.getHealthLossPerDay(Health.MaxHealth), Health.CurrentHealth);
    }

    [Fact]
    public void Travel_PlacesTooFarOrBehindAreRefused()
    {
        using GameBoot game = Boot(fuel: 3);
        CampaignLocation start = Run.currentLocation;
        CampaignLocation far = Ahead().SelectMany(l => l.outRoads).First(l => l.distanceFromPlayer == 2);

        // A place two roads out still shows Jump, but pressing it leaves the location, the IDLE
        // state and the 3 fuel unchanged.
        Select(game, far);
        Assert.True(StartMenuHelpers.Shows(game, "Jump"));
        Click(game, "Jump");
        Assert.Equal((start, StarMap.State.IDLE, 3), (Run.currentLocation, Map.getState(), Count(Content.Fuel)));

        // The places behind lie under the side panel, whose clip hides them: none is there to pick.
        Onward(game);
        // The start's picture is matched by its sprite's texture name in the shown texts.
        Assert.DoesNotContain(game.Host.Shown(), t => t.text == "[" + start.getSprite().texture.name + "]");
    }

    [Fact]
    public void Travel_ADisorientedCloneMayJumpToAnotherNeighbour()
    {
        using GameBoot game = Boot();
        // The DISORIENTED trait is given through the console and disorientedChance set to 1, so
        // every jump goes astray.
        game.Host.Run("console trait DISORIENTED");
        Map.disorientedChance = 1f;
        // From the start only the first tutorial ship is in reach; from there, several places.
        Onward(game);
        // Only locations reached by a plain jump count, and there must be more than one for a
        // stray jump to have somewhere else to go.
        var jumpable = Ahead().Where(l => l.getRouteType() == CampaignLocation.RouteType.JUMP).ToList();
        Assert.True(jumpable.Count > 1);

        TravelTo(game, jumpable[0], "Jump");

        // Aimed at jumpable[0], the pod is expected at one of the other jumpable neighbours.
        Assert.Contains(Run.currentLocation, jumpable.Skip(1));
        Assert.Equal(1, Posted("Play_Starmap_Thrust_Disoriented"));
    }

    // The map's input: a location is chosen with the mouse; hovering shows what it is.

    [Fact]
    public void Select_ALocationIsChosenWhenTheMouseButtonIsLetGo()
    {
        using GameBoot game = Boot();
        CampaignLocation target = AheadOf<LevelCampaignLocation>();
        PointAt(game, target);

        // While Mouse0 is held for two frames the selection stays on the current location; it
        // moves to the target only after the release and one frame.
        Input.Hold("Mouse0");
        game.Host.Frames(2);
        Assert.Equal(Run.currentLocation, Map.getSelectedLocation());
        Input.Release("Mouse0");
        game.Host.Frames(1);

        Assert.Equal(target, Map.getSelectedLocation());
    }

    [Fact]
    public void Hover_ALocationShowsItsClassAndNameWithTheMouse()
    {
        using GameBoot game = Boot();
        LevelCampaignLocation target = AheadOf<LevelCampaignLocation>();

        PointAt(game, target);
        game.Host.Frames(1);

        // The tooltip's text is expected to start with the ship class and title joined by a space.
        string tip = target.getDisplayShipClass() + " " + target.getTitle();
        Assert.Contains(game.Host.Texts(), t => t.text.StartsWith(tip));
    }

    [Fact]
    public void Hover_AShipOnTheMapHasItsTooltipAboveItUnlessNearTheTop()
    {
        using GameBoot game = Boot();
        // The ahead location with the largest display Y is chosen, and the pirate's point is that
        // location's display position plus its offset.
        CampaignLocation at = Ahead().OrderByDescending(l => Map.getLocationDisplayY(l, Map.getMapArea())).First();
        StarMapEntity pirate = Run.addStarMapEntity(MapContent.Pirate, at);
        game.Host.Frames(1);
        Rect area = Map.getMapArea();
        float x = Map.getLocationDisplayX(at, area) + pirate.getOffsetFromLocationX(), y = Map.getLocationDisplayY(at, area) + pirate.getOffsetFromLocationY();
        // This requires the pirate's point to lie beyond a quarter of FUI.height before testing
        // the tooltip's placement.
        Assert.True(y > FUI.height * 0.25f);

        PointAt(game, x, y);
        game.Host.Frames(1);

        // The last shown text starting with "Pirates" is the tooltip; its y is compared with the
        // mouse position the pointing set.
        var tip = game.Host.Texts().Last(t => t.text.StartsWith("Pirates"));
        Vector3 ship = Input.mousePosition;
        Assert.True(tip.point.y > ship.y, "the tooltip is above the ship");
    }

    [Fact]
    public void Generation_ShipsRunAtNormalPowerUnlessAPowerplantRunsLow()
    {
        using GameBoot game = Boot();
        foreach (float lowPowerChance in new[] { 0f, 1f })
        {
            // The map is cleared and regenerated once with lowPowerChance 0 and once with 1.
            Run.lowPowerChance = lowPowerChance;
            Run.clearMap();
            Run.populateMap();
            // Ships are taken from columns 0 to 7 and rows 0 to 14; those with three or more
            // traits, or with LOCKDOWN, LOW_LIGHT or NORMAL_POWER, are left out of the checks.
            var ships = Enumerable.Range(0, 8).SelectMany(x => Enumerable.Range(0, 15).Select(y => Run.getLocation(x, y))).OfType<LevelCampaignLocation>()
                .Select(l => l.levelInstance).Where(l => l.traitTags.Count < 3)
                .Where(l => !new[] { ShipTrait.Tag.LOCKDOWN, ShipTrait.Tag.LOW_LIGHT, ShipTrait.Tag.NORMAL_POWER }.Any(l.hasTraitTag)).ToList();
            var withPlant = ships.Where(l => l.getSummary().getModuleNames().Contains("Powerplant")).ToList();
            Assert.NotEmpty(withPlant);
            Assert.NotEmpty(ships.Except(withPlant));
            // A ship without a Powerplant stays NORMAL whatever the chance.
            Assert.All(ships.Except(withPlant), l => Assert.Equal(PowerTerminal.PowerState.NORMAL, l.powerState));
            // A ship with a Powerplant is LOW when the chance is 1 and NORMAL when it is 0.
            Assert.All(withPlant, l => Assert.Equal(lowPowerChance > 0f ? PowerTerminal.PowerState.LOW : PowerTerminal.PowerState.NORMAL, l.powerState));
        }
    }

    [Fact]
    public void J34_APirateFollowsThePodOnceMetAndRaidsTheShipBoardedWithIt()
    {
        using GameBoot game = Boot();
        LevelCampaignLocation ship = AheadOf<LevelCampaignLocation>();
        // The pirate is placed on the ship the pod then jumps to, so arriving meets it and shows
        // the following popup.
        var pirate = (PirateStarMapEntity)Run.addStarMapEntity(MapContent.Pirate, ship);

        TravelTo(game, ship, "Jump");
        Assert.True(StartMenuHelpers.Shows(game, "Pirates following") && StartMenuHelpers.Shows(game, "• The pirates keep following."));
        Proceed(game);
        LevelCampaignLocation next = AheadOf<LevelCampaignLocation>();
        Arrive(game, next);

        // After Proceed and the next arrival the pirate stands at the new location with the pod.
        Assert.Equal(next, pirate.getLocation());
        int raiders = Run.currentStarMapEntities.OfType<PirateStarMapEntity>().Count(p => p.getLocation() == next);
        next.onBoard();
        // Boarding sets pirateSpawnerCount to the number of pirates at that location, counted
        // before onBoard.
        Assert.Equal(raiders, next.levelInstance.pirateSpawnerCount);
        // Boarding also leaves the pirate untethered.
        Assert.True(pirate.untethered);
    }

    [Fact]
    public void J35_TheDetailPanelShowsWhatASelectedShipHolds()
    {
        using GameBoot game = Boot();
        LevelCampaignLocation ship = AheadOf<LevelCampaignLocation>();
        LevelInstance level = ship.levelInstance;
        LevelInfo.Data data = level.getSummary().levelInfoData;

        Select(game, ship);

        // The detail panel shows the ship class and the title in quotes.
        Assert.True(StartMenuHelpers.Shows(game, data.shipClass) && StartMenuHelpers.Shows(game, "\"" + level.getTitle() + "\""));
        Assert.Contains(game.Host.Texts(), t => t.text.StartsWith("Source of"));
        // At most the first three enemy groups with a count above zero are checked; a hidden group
        // shows as "Unknown".
        foreach (LevelInstance.Population group in level.getEnemyPopulation().Where(p => p.count > 0).Take(3))
            Assert.True(StartMenuHelpers.Shows(game, group.hidden ? "Unknown" : group.getDisplayName()));
        // A tutorial ship's own traits are not listed.
        foreach (ShipTrait.Tag trait in level.traitTags.Where(t => !Run.shipTraits.getFromTag(t).tutorialOnly))
            Assert.True(StartMenuHelpers.Shows(game, I2.Loc.ScriptLocalization.Get("Ship Trait/" + trait)));
        // A featured part, when the ship has one, is listed as its singular name followed by
        // "detected".
        if (level.getFeaturedPart() != null)
            Assert.True(StartMenuHelpers.Shows(game, level.getFeaturedPart().singularName + " detected"));
    }

    [Fact]
    public void J36_BoardingTheShipHereTurnsToTheLoadoutWhoseStartStartsItsMission()
    {
        using GameBoot game = CampaignFlowHelpers.Boot();
        CampaignFlowHelpers.Enter(game);

        // Board turns to the page after the map, the loadout; its Start, with the weapons chosen,
        // starts the mission.
        LevelCampaignLocation ship = CampaignFlowHelpers.BoardAShipAhead(game);
        // The scene is read before Start so the active scene can be compared once the mission
        // loads.
        Assert.NotNull(ship);
        string scene = ship.levelInstance.getSummary().scene;
        Assert.Equal("LOADOUT", WiseMusic.getLastPageState());
        Assert.False(Run.inMission);
        // Both weapons must be clickable on the loadout; 30 frames run before Start is pressed.
        Assert.True(Click(game, "Pistol_L1") && Click(game, "DartGun_L1"));
        game.Host.Frames(30);
        Assert.True(Click(game, "Start"));
        game.Host.Frames(90);

        // After 90 frames the ship is exhausted, the run is in a mission and not safe, one attempt
        // is counted and "Boarding" was posted once.
        Assert.True(ship.exhausted && Run.inMission && !Run.isSafe);
        Assert.Equal(1, Run.levelAttempts);
        Assert.Equal(1, Posted("Boarding"));
        Assert.Equal(scene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void J38_AShipBoardedIsSavedWithItsLevelAndCannotBeBoardedAgain()
    {
        using GameBoot game = Boot();
        LevelCampaignLocation ship = AheadOf<LevelCampaignLocation>();
        Arrive(game, ship);
        // Position, title and major parts are copied before saving, since the loaded location will
        // be a new object.
        var (x, y, title, parts) = (ship.x, ship.y, ship.levelInstance.getTitle(), ship.levelInstance.majorParts.ToList());

        ship.onBoard();
        // onBoard fills the level's moduleStates, which the save then carries.
        Assert.NotEmpty(ship.levelInstance.moduleStates);
        Run.Save();
        byte[] saved = null;
        // LoadData hands the saved bytes to its callback, which stores them for LoadInternal to
        // read through a MemoryStream.
        PlatformManager.Instance.LoadData("VB", data => saved = data);
        Run.LoadInternal(SaveData.Load(new System.IO.MemoryStream(saved)));
        game.Host.Frames(2);

        var loaded = (LevelCampaignLocation)Run.getLocation(x, y);
        // Loading makes a new location object at the same position, which becomes the current
        // location.
        Assert.NotSame(ship, loaded);
        Assert.Equal(loaded, Run.currentLocation);
        Assert.Equal(title, loaded.levelInstance.getTitle());
        Assert.Equal(parts, loaded.levelInstance.majorParts);
        Assert.False(loaded.canBoard());
        // A boarded ship cannot be boarded again, so pressing Board leaves levelAttempts at 0.
        Click(game, "Board");
        Assert.Equal(0, Run.levelAttempts);
    }

    [Fact]
    public void J39_AFuelStopTradesFoodForFuelOnArrival()
    {
        using GameBoot game = Boot(fuel: 3, food: 3);
        var stop = Place(MapContent.FuelStop, AheadOf<CampaignLocation>());
        // The stop's rolled price and fuel are read before the jump so the popup line and the
        // counts can be checked against them.
        int price = stop.cost.units[0].getRolledCount(stop), fuel = stop.benefit.units[0].getRolledCount(stop);

        TravelTo(game, stop, "Jump");
        Assert.True(StartMenuHelpers.Shows(game, "Fuel stop") && StartMenuHelpers.Shows(game, "A fuel stop sells fuel for food."));
        Assert.True(StartMenuHelpers.Shows(game, "• " + price + " " + Content.Food.getNameForCount(price) + " lost • " + fuel + " " + Content.Fuel.getNameForCount(fuel) + " gained"));
        Assert.Equal(1, Posted("Play_Starmap_FuelStop"));
        Proceed(game);

        // The jump itself eats a food and burns a fuel, so from 3 each the stop leaves 2 - price
        // food and 2 + fuel fuel; with a price of 1 and 2 fuel gained that is 1 food and 4 fuel.
        Assert.Equal((2 - price, 2 + fuel), (Count(Content.Food), Count(Content.Fuel)));
        Assert.Equal(StarMap.State.IDLE, Map.getState());
    }

    [Fact]
    public void J40_AHermitTakesAllOfOneThingForAPartFoundAtItsDepth()
    {
        using GameBoot game = Boot(food: 4);
        var hermit = Place(MapContent.Hermit, AheadOf<CampaignLocation>());

        TravelTo(game, hermit, "Jump");
        Assert.True(StartMenuHelpers.Shows(game, "Hermit") && StartMenuHelpers.Shows(game, "A hermit offers a trade."));
        Proceed(game);

        // The hermit takes all of one thing: here the food goes to 0.
        Assert.Equal(0, Count(Content.Food));
        // Single requires that exactly one part is held afterwards.
        PartItem part = Content.Parts.Single(p => Count(p) > 0);
        Assert.Equal((hermit.depth, 1), (part.foundAtDepth, Count(part)));
        // The part given is not any depth's progress part.
        Assert.DoesNotContain(part, Content.ProgressParts.SelectMany(p => p));
    }

    [Fact]
    public void J41_TheStartCannotBeBoardedAndEmptySpaceHoldsNoEvent()
    {
        using GameBoot game = Boot(seed: 8);
        // Seed 8 gives a start that shows as "Void Ark" with a Board button.
        Assert.True(StartMenuHelpers.Shows(game, "Void Ark") && StartMenuHelpers.Shows(game, "Board"));
        Click(game, "Board");
        // Board on the start does nothing: the page does not scroll and no attempt is counted.
        Assert.Equal((0f, 0), (Map.pageManager.scroll, Run.levelAttempts));

        var empty = Place(MapContent.Empty, AheadOf<CampaignLocation>());
        TravelTo(game, empty, "Jump");

        // Arriving in empty space leaves the map IDLE with no event to continue.
        Assert.Equal((empty, StarMap.State.IDLE), (Run.currentLocation, Map.getState()));
        Assert.True(StartMenuHelpers.Shows(game, "Empty space"));
    }

    [Fact]
    public void J50_ALocateTargetPutsAShipWithItsPartOnTheMapAndAnArrowToIt()
    {
        // The workbench offers Locate once the monster scanner is built from its parts; an
        // upgrade clicked in locate mode is the target, and the star map shows a ship holding one
        // of its parts, with an arrow to it beside the progress part's.
        using GameBoot game = CampaignFlowHelpers.Boot();
        // The callback gives the two parts during Enter; after that the workbench must stop
        // animating before anything is clicked.
        CampaignFlowHelpers.Enter(game, () =>
        {
            Inventory.TryGiveUnits(Content.DroneController, 1);
            Inventory.TryGiveUnits(Content.Lens, 1);
        });
        WorkbenchScreenV2 workbench = WorkbenchScreenV2.instance;
        Assert.True(CampaignFlowHelpers.WaitFor(game, () => !workbench.isAnimating()));
        // Locate is not offered until the monster scanner is built.
        Assert.False(StartMenuHelpers.Shows(game, "Locate"));
        Assert.True(CampaignFlowHelpers.Click(game, "Monster scanner"));
        Assert.True(CampaignFlowHelpers.WaitFor(game, () => !workbench.isAnimating()));
        Assert.True(CampaignFlowHelpers.Click(game, "Locate"));
        // Locate puts the workbench in LOCATE, where clicking an upgrade makes it the target
        // instead of building it.
        Assert.Equal(WorkbenchScreenV2.State.LOCATE, workbench.getState());
        Assert.True(CampaignFlowHelpers.Click(game, "Shotgun"));
        Upgrades upgrades = PlayerPersistence.instance.GetComponent<Upgrades>();
        Assert.Equal("Shotgun_L1", upgrades.locateTarget.internalName);

        Assert.True(CampaignFlowHelpers.Turn(game, "Star Map"));
        // Two PartArrow pictures show: one for the progress part and one for the located part.
        Assert.Equal(2, Pictures(game, "PartArrow"));
        Campaign.PartPlacementInfo info = Run.getLocatePartInfo();
        Assert.Contains(info.partItem, upgrades.locateTarget.parts);
        // The located ship may lie past the generated columns, so the pod moves on until a
        // location exists at the part's position.
        while (Run.getLocation(info.x, info.y) == null)
            Onward(game);
        var ship = (LevelCampaignLocation)Run.getLocation(info.x, info.y);
        // The ship generated there features the located part.
        Assert.Equal(info.partItem, ship.levelInstance.getFeaturedPart());
    }

    [Fact]
    public void J54_LootRollsLeanTowardWhatThePlayerLacks()
    {
        using GameBoot game = Boot(food: 0);
        // With no food, twenty biased rolls for food all fall between 0.9 and 1.
        float[] lacking = Enumerable.Range(0, 20).Select(_ => DifficultyManager.getBiasedRandomValue(Content.Food)).ToArray();
        SetCount(Content.Food, 20);
        // With 20 food, the same rolls all fall between 0 and 0.1.
        float[] plenty = Enumerable.Range(0, 20).Select(_ => DifficultyManager.getBiasedRandomValue(Content.Food)).ToArray();

        Assert.All(lacking, roll => Assert.InRange(roll, 0.9f, 1f));
        Assert.All(plenty, roll => Assert.InRange(roll, 0f, 0.1f));
    }

    [Fact]
    public void J37_TheOlderMapScreenMovesTheShipAlongARoad()
    {
        // The older map screen is opened from the start menu with the upgrades set up and 3 fuel
        // and food, without StarMapHelpers.Boot.
        using var game = StartMenuHelpers.Boot();
        Run.getUpgrades().init();
        SetCount(Content.Fuel, 3); SetCount(Content.Food, 3);
        StartMenuHelpers.Open(game, "campaignmap");
        LocationButton button = Object.FindObjectsOfType<LocationButton>().First(b => b.getLocation().distanceFromPlayer == 1);
        CampaignLocation target = button.getLocation();

        // The location's button is a picture: the mouse on it, the button pressed.
        button.GetComponent<UnityEngine.UI.Image>().ScreenRect(out Rect picture);
        // The mouse is put on the centre of the button's image and a frame runs before Mouse0 is
        // pressed, so the press lands on the button.
        Input.mousePosition = new Vector3(picture.center.x, picture.center.y, 0f);
        game.Host.Frames(1);
        game.Host.Press("Mouse0");
        game.Host.Frames(1);
        Assert.True(Click(game, "Travel"));

        Assert.Equal(target, Run.currentLocation);
        // The trip costs a fuel and a food, shown as 2 of each.
        Assert.True(StartMenuHelpers.Shows(game, "Fuel: 2"));
        Assert.True(StartMenuHelpers.Shows(game, "Food: 2"));

        // The clone's profile beside the map takes its tabs.
        ProfileDisplay profile = Object.FindObjectsOfType<ProfileDisplay>().Single(p => p.GetComponentInParent<CampaignMapScreen>() != null);
        Assert.True(Click(game, "Bio"));
        Assert.Equal(ProfileDisplay.Tab.BIO, profile.currentTab);
    }

    [Fact]
    public void Upgrade_TheScannersLetTheOlderMapNameAShipsClassAndItsPart()
    {
        using var game = StartMenuHelpers.Boot();
        Run.getUpgrades().init();
        StartMenuHelpers.Open(game, "campaignmap");
        // A ship in view with a part, its button clicked (a picture: the mouse on it, pressed).
        LocationButton button = Object.FindObjectsOfType<LocationButton>().First(b => b.getLocation() is LevelCampaignLocation l && l.levelInstance.getFeaturedPart() != null);
        var ship = (LevelCampaignLocation)button.getLocation();
        // Pick repeats the point-and-press, so the same button can be chosen again after the
        // scanners are built.
        void Pick()
        {
            button.GetComponent<UnityEngine.UI.Image>().ScreenRect(out Rect picture);
            Input.mousePosition = new Vector3(picture.center.x, picture.center.y, 0f);
            game.Host.Frames(1);
            game.Host.Press("Mouse0");
            game.Host.Frames(1);
        }
        Pick();
        string shipClass = ship.getDisplayShipClass() + " " + ship.getTitle();
        // Before the scanners the panel hides the ship's class and title and says its parts are
        // out of scan range.
        Assert.False(StartMenuHelpers.Shows(game, shipClass));
        Assert.True(StartMenuHelpers.Shows(game, "Parts out of scan range"));

        // With ShipScan_L1 and PartsScan_L1 built, picking again shows the class and title and the
        // featured part's name.
        Build("ShipScan_L1");
        Build("PartsScan_L1");
        Pick();
        Assert.True(StartMenuHelpers.Shows(game, shipClass));
        Assert.True(StartMenuHelpers.Shows(game, ship.levelInstance.getFeaturedPart().singularName));
        Assert.False(StartMenuHelpers.Shows(game, "Parts out of scan range"));
    }

    [Fact]
    public void ActionPanels_DrawTheirIllustrationsAtTheirOwnSize()
    {
        using GameBoot game = Boot(food: 4);
        Arrive(game, AheadOf<LevelCampaignLocation>());
        Texture board = Map.boardIllustration;
        // DrawsOf reads each draw's width and height from the scale of its matrix, so the board
        // illustration's one draw must match its texture's pixel size.
        Rect drawn = DrawsOf(board).Single();
        Assert.Equal((board.width, board.height), ((int)drawn.width, (int)drawn.height));

        var hermit = Place(MapContent.Hermit, AheadOf<CampaignLocation>());
        Arrive(game, hermit);
        // The hermit's own illustration is checked the same way after arriving at it.
        drawn = DrawsOf(hermit.illustration).Single();
        Assert.Equal((hermit.illustration.width, hermit.illustration.height), ((int)drawn.width, (int)drawn.height));
    }

    // The entities' rules: what each does when the pod meets it.

    [Fact]
    public void Entities_AFollowingPirateIsTorpedoedForItsLoot()
    {
        using GameBoot game = Boot();
        SetCount(Content.Torpedo, 1);
        CampaignLocation at = AheadOf<CampaignLocation>();
        var pirate = (PirateStarMapEntity)Run.addStarMapEntity(MapContent.Pirate, at);
        // The loot is generated before the trip so lootCount is fixed before it is handed over.
        pirate.ensureLootGenerated();
        // The baselines are one below the current counts, since the jump burns a fuel and eats a
        // food.
        int fuel = Count(Content.Fuel) - 1, food = Count(Content.Food) - 1;

        TravelTo(game, at, "Jump");
        // The first Continue leaves the arrival popup; the torpedo popup follows once the map
        // settles.
        Click(game, "Continue");
        Settle(game);
        Assert.True(StartMenuHelpers.Shows(game, "Pirate torpedo"));
        Click(game, "Continue");

        Assert.True(pirate.destroyed);
        Assert.Equal(0, Count(Content.Torpedo));
        // Fuel and food gained beyond the baselines add up to the pirate's lootCount.
        Assert.Equal(pirate.lootCount, Count(Content.Fuel) - fuel + Count(Content.Food) - food);
    }

    [Fact]
    public void Entities_AWhaleKillsAPodWithoutATorpedo()
    {
        using GameBoot game = Boot();
        CampaignLocation at = AheadOf<CampaignLocation>();
        Run.addStarMapEntity(MapContent.Whale, at);

        TravelTo(game, at, "Jump");
        // The whale's popup ends in death, and Continue clears the map and starts the respawn
        // load.
        Assert.True(StartMenuHelpers.Shows(game, "Whale attack") && StartMenuHelpers.Shows(game, "• You die."));
        Click(game, "Continue");

        Assert.Null(Run.currentLocation);
        Assert.True(Run.respawning && LoadScreen.instance.isLoading);
    }

    [Fact]
    public void Entities_ATwisterSwapsOneOfTheClonesTraits()
    {
        using GameBoot game = Boot();
        Character clone = PlayerPersistence.instance.GetComponent<Character>();
        CharacterTrait puny = Run.characterTraits.traits.First(t => t.tag == CharacterTrait.Tag.PUNY);
        // PUNY is added before the trip so the swap can be seen.
        clone.addTrait(puny);
        CampaignLocation at = AheadOf<CampaignLocation>();
        Run.addStarMapEntity(MapContent.Twister, at);

        TravelTo(game, at, "Jump");
        Assert.True(StartMenuHelpers.Shows(game, "Twister"));
        Proceed(game);

        // Afterwards the clone holds one trait, and it is not PUNY.
        Assert.Single(clone.data.traits);
        Assert.NotEqual(puny, clone.data.traits[0]);
    }

    [Fact]
    public void Entities_ATwistersNeutralDrawGivesColorBlindUnderTheNegativePopup()
    {
        using GameBoot game = Boot();
        Character clone = PlayerPersistence.instance.GetComponent<Character>();
        CampaignLocation at = AheadOf<CampaignLocation>();
        var twister = (TwisterStarMapEntity)Run.addStarMapEntity(MapContent.Twister, at);
        // With the good and bad chances at 0 the twister takes its neutral draw.
        twister.goodTraitChance = twister.badTraitChance = 0f;
        // The positive config is replaced by a copy of the negative one, so Assert.Same can tell
        // by reference which config was chosen although both look alike.
        twister.positiveInterruptDisplayConfig = Object.Instantiate(twister.negativeInterruptDisplayConfig);

        TravelTo(game, at, "Jump");
        Assert.True(StartMenuHelpers.Shows(game, "Twister") && StartMenuHelpers.Shows(game, "Continue"));
        Assert.Same(twister.negativeInterruptDisplayConfig, twister.getStarMapInterruptionDisplayConfig());
        Proceed(game);

        Assert.True(clone.hasTrait(CharacterTrait.Tag.COLOR_BLIND));

        // Color Blind is the only neutral trait, so a second twister's neutral draw finds none:
        // it takes the negative config and removes a trait with no replacement.
        int traits = clone.data.traits.Count;
        CampaignLocation next = AheadOf<CampaignLocation>();
        var second = (TwisterStarMapEntity)Run.addStarMapEntity(MapContent.Twister, next);
        // moveChance 0 keeps the second twister where it was put, so it is still beside the pod
        // for the rest below.
        second.goodTraitChance = second.badTraitChance = second.moveChance = 0f;
        second.positiveInterruptDisplayConfig = twister.positiveInterruptDisplayConfig;
        TravelTo(game, next, "Jump");
        // The popup lists a trait removed and no trait added.
        Assert.Contains(game.Host.Texts(), t => t.text.StartsWith("• Trait removed: ") && !t.text.Contains("Trait added"));
        Assert.True(StartMenuHelpers.Shows(game, "Continue"));
        Assert.Same(second.negativeInterruptDisplayConfig, second.getStarMapInterruptionDisplayConfig());
        Proceed(game);

        // The clone ends one trait short.
        Assert.Equal(traits - 1, clone.data.traits.Count);

        // Resting beside it rearms the second twister, which stays put: with no trait left to take, it only adds one.
        Click(game, "Rest");
        Settle(game);
        // The rest meets the second twister again: no trait is removed this time, and COLOR_BLIND
        // is held afterwards.
        Assert.True(StartMenuHelpers.Shows(game, "Twister"));
        Assert.DoesNotContain(game.Host.Texts(), t => t.text.Contains("Trait removed"));
        Proceed(game);
        Assert.True(clone.hasTrait(CharacterTrait.Tag.COLOR_BLIND));
        // NoExceptions fails the test if the run logged any exception.
        game.NoExceptions();
    }

    [Fact]
    public void Entities_AWhirlpoolEmptiesTheLocationsItPasses()
    {
        // A map whose location beyond the next has a road in from one a whirlpool may enter (not
        // a tutorial ship).
        using GameBoot game = Boot(seed: 1);
        CampaignLocation next = AheadOf<CampaignLocation>();
        // beyond is taken from the locations past the next one and must have a road in.
        CampaignLocation beyond = next.outRoads.First(l => l.inRoads.Count > 0);
        var whirlpool = (WhirlpoolStarMapEntity)Run.addStarMapEntity(MapContent.Whirlpool, beyond);
        // Placing the whirlpool turns its location into empty space.
        Assert.IsType<EmptyCampaignLocation>(Run.getLocation(beyond.x, beyond.y));
        // moveChance 1 makes the whirlpool move on the day's rest.
        whirlpool.moveChance = 1f;

        Click(game, "Rest");
        Settle(game);

        CampaignLocation passed = whirlpool.getLocation();
        // Positions are compared as x * 100 + y, so the whirlpool must have left the square it
        // started on.
        Assert.NotEqual(beyond.x * 100 + beyond.y, passed.x * 100 + passed.y);
        Assert.IsType<EmptyCampaignLocation>(passed);
        // The location it moved to is empty space and is the one the map holds at that position.
        Assert.Same(passed, Run.getLocation(passed.x, passed.y));
    }

    [Fact]
    public void Entities_TreasureAndSupplyShipsHandOverTheirCargo()
    {
        using GameBoot game = Boot(fuel: 3, food: 3);
        CampaignLocation first = AheadOf<CampaignLocation>();
        var treasure = Run.addStarMapEntity(MapContent.Treasure, first);
        Arrive(game, first);
        // The treasure ship gives exactly one part in all and is done afterwards.
        Assert.Equal(1, Content.Parts.Sum(p => Count(p)));
        Assert.True(treasure.done());

        CampaignLocation second = AheadOf<CampaignLocation>();
        Run.addStarMapEntity(MapContent.Supply, second);
        Arrive(game, second);
        // Two jumps leave 1 fuel and 1 food from 3; the supply ship adds 2 of each, giving 3 and
        // 3.
        Assert.Equal((1 + 2, 1 + 2), (Count(Content.Fuel), Count(Content.Food)));
    }

    [Fact]
    public void Entities_ASupplyShipReadFromASaveCarriesTheSavedPayloadAlone()
    {
        using GameBoot game = Boot();
        StarMapEntity ship = Run.addStarMapEntity(MapContent.Supply, AheadOf<CampaignLocation>());
        var save = new SaveData("supply");
        // The entity is written at index 0 and read back from that index; fromSaveData adds what
        // it reads to currentStarMapEntities.
        Assert.True(ship.save(save, 0));
        StarMapEntity.fromSaveData(save, 0);
        var loaded = (SupplyStarMapEntity)Run.currentStarMapEntities.Last();
        Assert.NotSame(ship, loaded);
        // The loaded ship carries only the saved payload, 2 fuel and 2 food, in that order.
        Assert.Equal(new[] { "Fuel 2", "Food 2" }, loaded.supplies.Select(u => u.unitType.name + " " + u.count));
    }

    [Fact]
    public void Trade_StopsOfOneKindReadFromASaveKeepTheirOwnRolls()
    {
        using GameBoot game = Boot();
        CampaignLocation next = Ahead()[0];
        // Two fuel stops are placed, one ahead and one a road further, and saved at indexes 0 and
        // 1.
        List<SimpleTransactionCampaignLocation> stops = new[] { next, next.outRoads[0] }.Select(l => Place(MapContent.FuelStop, l)).ToList();
        var save = new SaveData("stops");
        for (int i = 0; i < stops.Count; i++) Assert.True(stops[i].save(save, i));
        (int, int) Rolls(SimpleTransactionCampaignLocation s) => (s.cost.units[0].getRolledCount(s), s.benefit.units[0].getRolledCount(s));
        List<(int, int)> saved = stops.Select(Rolls).ToList();
        // The two rolls differ, so a load that shared one roll between the stops would fail the
        // last assert.
        Assert.NotEqual(saved[0], saved[1]);
        // Each stop read back from its index keeps its own cost and benefit rolls.
        Assert.Equal(saved, Enumerable.Range(0, stops.Count).Select(i => Rolls((SimpleTransactionCampaignLocation)CampaignLocation.fromSaveData(save, i))));
    }

    // The trade stops' rules: what they take when the clone is short, and what they cost in health.

    [Fact]
    public void Trade_ACostTheCloneCannotPayTakesWhatThereIs()
    {
        using GameBoot game = Boot(fuel: 3, food: 1);
        var stop = Place(MapContent.FuelStop, AheadOf<CampaignLocation>());
        int fuel = stop.benefit.units[0].getRolledCount(stop);

        Arrive(game, stop);

        // With 1 food and the jump's day to eat, food ends at 0 and the stop still gives its full
        // rolled fuel on top of the 2 left after the jump.
        Assert.Equal((0, 2 + fuel), (Count(Content.Food), Count(Content.Fuel)));
    }

    [Fact]
    public void Trade_AHazardCostingTheLastHealthKillsTheClone()
    {
        using GameBoot game = Boot();
        var rocks = Place(MapContent.Asteroids, AheadOf<CampaignLocation>());
        // The asteroids' cost is fixed at exactly 60 health.
        rocks.cost.minHealth = rocks.cost.maxHealth = 60;
        // The day's food on the way heals some of it back.
        Health.CurrentHealth = 20f;

        TravelTo(game, rocks, "Jump");
        Assert.True(StartMenuHelpers.Shows(game, "Asteroids"));
        // Even with the day's healing, 60 health is more than the clone has, so the popup ends in
        // death and Continue leads to the respawn.
        Assert.Contains(game.Host.Texts(), t => t.text.StartsWith("• Lose 60 health • You die."));
        Click(game, "Continue");

        Assert.Null(Run.currentLocation);
        Assert.True(Run.respawning && LoadScreen.instance.isLoading);
    }

    [Fact]
    public void Trade_AnAcePilotTakesNoHarmFromAHazard()
    {
        using GameBoot game = Boot();
        // ACE_PILOT is given through the console; the hazard then costs no health and still pays
        // its rolled Duranium.
        game.Host.Run("console trait ACE_PILOT");
        var rocks = Place(MapContent.Asteroids, AheadOf<CampaignLocation>());
        int gain = rocks.benefit.units[0].getRolledCount(rocks);

        TravelTo(game, rocks, "Jump");
        Assert.True(StartMenuHelpers.Shows(game, "You weave through the rocks and pick some up."));
        Proceed(game);

        Assert.Equal(Health.MaxHealth, Health.CurrentHealth);
        Assert.Equal(gain, Count(Content.Duranium));
    }

    // The map's generation rules.

    [Fact]
    public void Generation_APartIsUsefulNowForAnUpgradeOpenToBuildOrOneStepOnWhenTooFewAre()
    {
        using GameBoot game = Boot();
        Upgrades upgrades = Run.getUpgrades();
        // At depth 1: the gearbox builds the shotgun now; the wiring diagram only the depth
        // progress after the one open now, looked for when fewer than the minimum are found.
        var now = upgrades.getCurrentlyUsefulPartsAtDepth(1);
        // At depth 1 the gearbox is useful now, and the next depth's first progress part is not.
        Assert.Contains(Content.Gearbox, now);
        PartItem next = Content.ProgressParts[1][0];
        Assert.DoesNotContain(next, now);
        // The second argument is the minimum count: asking for as many as are useful now changes
        // nothing, and asking for one more adds the next progress part.
        Assert.Equal(now, upgrades.getCurrentlyUsefulPartsAtDepth(1, now.Count));
        Assert.Contains(next, upgrades.getCurrentlyUsefulPartsAtDepth(1, now.Count + 1));
    }

    [Fact]
    public void Generation_TheFirstColumnsAreAllShips()
    {
        using GameBoot game = Boot();
        // Columns 1 and 2, rows 0 to 14, are scanned, leaving out empty squares and the start.
        var early = Enumerable.Range(1, 2).SelectMany(x => Enumerable.Range(0, 15).Select(y => Run.getLocation(x, y)))
            .Where(l => l != null && !(l is StartCampaignLocation)).ToList();
        Assert.NotEmpty(early);
        Assert.All(early, l => Assert.IsType<LevelCampaignLocation>(l));
    }

    /// <summary>
    /// Scans columns 0 to 11 and rows 0 to 7, returning every square that holds a location.
    /// </summary>
    static List<CampaignLocation> Placed() => Enumerable.Range(0, 12)
        .SelectMany(x => Enumerable.Range(0, 8).Select(y => Run.getLocation(x, y))).Where(l => l != null).ToList();

    [Fact]
    public void Generation_FlotsamKeepsToEachDepthsTopLaneAndBringsItsPartsClose()
    {
        using GameBoot game = Boot(mode: "Flotsam");
        List<CampaignLocation> placed = Placed();
        // Depths two lanes deep, the second lane empty; the first part three columns on.
        Assert.All(Run.depths, d => Assert.Equal(2, d.size));
        Assert.All(placed.Where(l => l.y % 2 == 1), l => Assert.IsType<EmptyCampaignLocation>(l));
        Assert.Contains(placed, l => l.y == 2 && l is LevelCampaignLocation);
        Campaign.PartPlacementInfo part = Run.getProgressPartInfo();
        // The first progress part is placed at column 3, row 0.
        Assert.Equal((3, 0), (part.x, part.y));
        // One or two major parts a ship, one part an upgrade (progress upgrades keep theirs).
        Assert.All(placed.OfType<LevelCampaignLocation>(), s => Assert.InRange(s.levelInstance.majorParts.Count, 1, 2));
        Upgrades upgrades = Run.getUpgrades();
        Assert.All(upgrades.upgrades.Where(u => !u.isProgress), u => Assert.True(u.parts.Count <= 1));
        Assert.Single(upgrades.findUpgrade("Shotgun_L1").parts);
        Assert.Equal(2, upgrades.findUpgrade("DepthProgress_L1").parts.Count);

        // A later part, of a depth not yet generated, comes to the nearest column.
        foreach (string progress in new[] { "DepthProgress_L1", "DepthProgress_L2" })
            upgrades.findUpgrade(progress).craft(PlayerPersistence.instance, null);
        Run.populateMap();
        part = Run.getProgressPartInfo();
        Assert.Equal((Run.currentLocation.x + 1, Run.getDepthStartY(2)), (part.x, part.y));
    }

    [Fact]
    public void Generation_UnchartedPutsEmptySpaceAndWormholesAnywhereAndCutsRoadsBetweenDepths()
    {
        using GameBoot game = Boot(mode: "Uncharted");
        List<CampaignLocation> placed = Placed();
        // In Uncharted a location other than a ship or the start appears before column 3, and a
        // wormhole appears somewhere.
        Assert.Contains(placed, l => l.x < 3 && !(l is LevelCampaignLocation) && !(l is StartCampaignLocation));
        Assert.Contains(placed, l => l is WormholeCampaignLocation);
        // Some pair of neighbours on either side of a depth's bottom edge has no road.
        var crossings = placed.Where(l => l.y == Run.getDepthStartY(1) - 1 && Run.getLocation(l.x, l.y + 1) != null).ToList();
        // At least one such pair has no road between them in either direction.
        Assert.Contains(crossings, l => !l.allOutRoads.Concat(l.allInRoads).Contains(Run.getLocation(l.x, l.y + 1)));
    }

    [Fact]
    public void Select_ABlindJumpsDetailPanelHidesTheCrewAndTheTraitsAndATwisterLeavesTheFixedTrait()
    {
        // A map with a ship of some traits one jump away.
        using GameBoot game = Boot(mode: "BlindJump", seed: 4);
        // Seed 4 gives a ship one jump away with at least one trait, and every enemy group on it
        // is hidden.
        LevelCampaignLocation ship = Placed().OfType<LevelCampaignLocation>()
            .First(l => l.distanceFromPlayer == 1 && l.levelInstance.traitTags.Count > 0);
        Assert.All(ship.levelInstance.getEnemyPopulation(), p => Assert.True(p.hidden));

        Select(game, ship);
        // The panel shows "Unknown" and "?" and none of the ship's trait names.
        Assert.True(StartMenuHelpers.Shows(game, "Unknown") && StartMenuHelpers.Shows(game, "?"));
        foreach (ShipTrait.Tag trait in ship.levelInstance.traitTags)
            Assert.False(StartMenuHelpers.Shows(game, I2.Loc.ScriptLocalization.Get("Ship Trait/" + trait)));

        // A twister leaves the clone's fixed trait: with nothing else to take, it gives one.
        Character clone = PlayerPersistence.instance.GetComponent<Character>();
        // The clone is left with DISORIENTED alone before meeting the twister.
        clone.clearTraits();
        clone.addTrait(Run.characterTraits.getFromTag(CharacterTrait.Tag.DISORIENTED));
        CampaignLocation at = AheadOf<CampaignLocation>();
        Run.addStarMapEntity(MapContent.Twister, at);
        TravelTo(game, at, "Jump");
        Assert.True(StartMenuHelpers.Shows(game, "Twister"));
        Proceed(game);
        // After the twister the clone holds two traits with DISORIENTED still first.
        Assert.Equal(2, clone.data.traits.Count);
        Assert.Equal(CharacterTrait.Tag.DISORIENTED, clone.data.traits[0].tag);
    }

    [Fact]
    public void Generation_EveryTraitTheGameActsOnIsRolledOnlyOnShipsWithTheModulesItActsOn()
    {
        using GameBoot game = Boot();
        // A trait for each tag but those no code acts on (BLASTERS_ONLY's enemy is not in the game),
        // each with its tooltip, and the console gives each by its name.
        var untraited = new[] { ShipTrait.Tag.NONE, ShipTrait.Tag.BLASTERS_ONLY, ShipTrait.Tag.MERIT_MONSTERS, ShipTrait.Tag.HURT_SENTINELS, ShipTrait.Tag.NO_ANNOUNCEMENTS };
        Assert.Equal(System.Enum.GetValues(typeof(ShipTrait.Tag)).Cast<ShipTrait.Tag>().Except(untraited), Run.shipTraits.traits.Select(t => t.tag).OrderBy(t => t));
        foreach (ShipTrait trait in Run.shipTraits.traits)
        {
            Assert.True(I2.Loc.ScriptLocalization.Get("Ship Trait Tooltip/" + trait.tag) != "", trait.tag + " has a tooltip");
            // Running shiptrait with no name first, then with the trait's name, must leave that
            // trait as the only test trait.
            game.Host.Run("console shiptrait");
            game.Host.Run("console shiptrait " + trait.getName());
            Assert.Same(trait, Run.testShipTraits.Single());
        }

        // Rolled for each ship: a trait that acts on modules only where one is aboard, the
        // alternative exit only with two airlocks, and never two of a group.
        var rolled = new System.Collections.Generic.HashSet<ShipTrait.Tag>();
        var aboard = new System.Collections.Generic.HashSet<string>();
        foreach (LevelSummary ship in LevelSummaryCollection.getAll())
        {
            var modules = ship.getModuleNames();
            aboard.UnionWith(modules);
            // Each ship is rolled 300 times for both alignments, with the depth cycling through i
            // % DEPTH_COUNT.
            for (int i = 0; i < 300; i++)
                foreach (ShipTrait.Alignment alignment in new[] { ShipTrait.Alignment.POSITIVE, ShipTrait.Alignment.NON_POSITIVE })
                {
                    ShipTrait first = Run.shipTraits.getRandom(modules, alignment, i % Campaign.DEPTH_COUNT, new System.Collections.Generic.List<ShipTrait>());
                    // The second roll is passed the first as already taken.
                    ShipTrait second = Run.shipTraits.getRandom(modules, alignment, i % Campaign.DEPTH_COUNT, new System.Collections.Generic.List<ShipTrait> { first });
                    foreach (ShipTrait trait in new[] { first, second })
                    {
                        Assert.True(trait.requiresModule.Count == 0 || trait.requiresModule.Any(modules.Contains), trait.tag + " on " + ship.scene);
                        // ALT_EXIT may only be rolled on a ship with exactly two ShipEntry
                        // modules.
                        Assert.True(trait.tag != ShipTrait.Tag.ALT_EXIT || modules.Count(m => m == "ShipEntry") == 2);
                        rolled.Add(trait.tag);
                    }
                    // The two traits of a roll never share a tag group.
                    Assert.Empty(first.tagGroups.Intersect(second.tagGroups));
                }
        }
        // Every trait rolled must be one that is not tutorial-only and whose required modules some
        // ship has, and every such trait must have been rolled at least once.
        Assert.Equal(Run.shipTraits.traits.Where(t => !t.tutorialOnly && (t.requiresModule.Count == 0 || t.requiresModule.Any(aboard.Contains))).Select(t => t.tag).OrderBy(t => t),
            rolled.OrderBy(t => t));
    }

    [Fact]
    public void Generation_BombSlugsOnlyCrewsEveryShipWithTheDepthsBombSlugs()
    {
        using GameBoot game = Boot();
        // The console trait is set before the map is cleared and regenerated, so every new ship is
        // rolled with it.
        game.Host.Run("console shiptrait Bombslugs Only");
        Run.clearMap();
        Run.populateMap();
        // Non-tutorial ships (tutorial below 0) from columns 0 to 7 and rows 0 to 14 must each
        // have only "BombSlug L1" enemies and at least one of them.
        var ships = Enumerable.Range(0, 8).SelectMany(x => Enumerable.Range(0, 15).Select(y => Run.getLocation(x, y))).OfType<LevelCampaignLocation>()
            .Select(l => l.levelInstance).Where(l => l.tutorial < 0).ToList();
        Assert.NotEmpty(ships);
        Assert.All(ships, l => Assert.Equal(new[] { "BombSlug L1" }, l.getEnemyPopulation().Select(p => p.getPrefab().name).Distinct()));
        Assert.All(ships, l => Assert.True(l.getEnemyPopulation().Sum(p => p.count) > 0));
        Assert.Equal("Bomb Slug", ships[0].getEnemyPopulation()[0].getDisplayName());
    }

    [Fact]
    public void Generation_DlcEntitiesAppearOnlyWhenTheDlcIsOn()
    {
        using GameBoot game = Boot();
        foreach (Campaign.DepthInfo depth in Run.depths)
            foreach (Campaign.DepthInfo.StarMapEntitySpawn spawn in depth.starMapEntities)
                spawn.chance = spawn.dlc == PlatformManager.DLC.TYDY ? 1f : 0f;
        foreach (bool enabled in new[] { false, true })
        {
            Run.enableTydy = enabled;
            Run.clearMap();
            Run.populateMap();
            // With the DLC off no entity is placed; with it on some are, and all of them are
            // TydyStarMapEntity.
            Assert.Equal(enabled, Run.currentStarMapEntities.Count > 0);
            Assert.All(Run.currentStarMapEntities, e => Assert.IsType<TydyStarMapEntity>(e));
        }
    }
}
