// The mission's jobs: terminals, hack panels, doors, containers, the player's health, oxygen and
// weapons, hazards, projectiles and the NPCs: what a ship level or the cold open places, or the
// console makes, found there; timed bombs, which nothing of the game delivers, on the prefabs of
// host/MissionPrefabs.cs.
using System.Linq;
using UnityEngine;
using Xunit;
using static ThePlayer;
using static ShipTestHelpers;

/// <summary>
/// Each test boots or boards its own game inside a using block, so one test's game is disposed
/// before the next test starts. ShipTestHelpers, imported statically, supplies Find, Use, WalkTo,
/// Face, Location, Ship and NewGame. Most tests board the derelict tug at depth 0, where full
/// health is 500, and run frames at 60 to a second of play.
/// </summary>
public class CombatJobTests
{
    /// Builds an upgrade of the player's workbench, as the workbench's build does.
    static void Build(string upgrade)
    {
        // The upgrade set is the one on the player object, not one kept by the campaign. It is
        // crafted with the player's persistence and the running campaign, so a test can build
        // after boarding and the placed player has the upgrade. Upgrade names carry their level
        // suffix, as in "Rebreather_L1".
        Upgrades upgrades = Combat.Player.GetComponent<Upgrades>();
        upgrades.craft(upgrades.findUpgrade(upgrade), PlayerPersistence.instance, Campaign.instance);
    }

    [Fact]
    public void J69_HealthTerminalHealsFromItsPoolAndRefusesAtFullHealth()
    {
        // The tug's layout places exactly one health terminal; Placed throws if it finds none or
        // more than one.
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            var terminal = Combat.Placed<HealthTerminal>();
            GameObject go = terminal.gameObject;
            // The pool is read before any press, so the asserts below are relative to whatever
            // amount the terminal started with.
            float pool = terminal.healthAvailable;
            // 450 of the 500 full health leaves a gap of 50. The first press is expected to heal
            // exactly that gap (450 → 500) and to take the same 50 from the pool, not a fixed
            // dose.
            Events.Health.Set(450f);

            Combat.Press(game, go);
            Assert.Equal(500f, Health.CurrentHealth);
            Assert.Equal(pool - 50f, terminal.healthAvailable);
            // At full health the second press is refused: the pool stays at pool − 50.
            Combat.Press(game, go);
            Assert.Equal(pool - 50f, terminal.healthAvailable);
            // Posted counts the audio events sent under a name. A count above zero shows the
            // refusal cue played, and that cue is the same one a door that won't open uses.
            Assert.True(StarMapHelpers.Posted("Play_Door_Cant_Open") > 0);
        }
    }

    [Fact]
    public void J68_OxygenRunsDownAndTheTerminalRefillsItFromItsPool()
    {
        using (var game = Combat.Board(LevelContent.FreighterScene))
        {
            // OxygenSupply keeps its oxygen as a fraction, where 1 is a full tank that lasts
            // defaultTimeSeconds.
            var oxygen = Combat.Player.GetComponent<OxygenSupply>();
            var terminal = Combat.Placed<OxygenTerminal>();
            // A quarter tank, well away from both empty and full, so one second of drain can be
            // measured on its own.
            oxygen.oxygen = 0.25f;
            // 60 frames make one second, so the fraction drops by one second's share. For example,
            // with a 600-second tank, 0.25 → 0.25 − 1/600 ≈ 0.24833, compared to four decimals.
            game.Host.Frames(60);
            Assert.Equal(0.25f - 1f / oxygen.defaultTimeSeconds, oxygen.oxygen, 4);

            // The refill tops the tank up to 1 and draws only what was missing from the terminal's
            // pool, so the pool still holds something afterwards.
            Combat.Press(game, terminal.gameObject);
            Assert.Equal(1f, oxygen.oxygen);
            // The pool held one tank: the first refill took what the walk there left missing, the
            // second the rest (the time left that the terminal shows, rounded up to a second).
            string[] time = terminal.getFollowupText().Split(' ')[0].Split(':');
            // Minutes times 60 plus seconds gives seconds of oxygen; dividing by the tank's
            // duration turns that into a fraction of a tank. In the example, 150 / 600 = 0.25.
            float left = (int.Parse(time[0]) * 60 + int.Parse(time[1])) / oxygen.defaultTimeSeconds;
            // At half a tank the next refill wants more than the pool has left, so the pool, not
            // the tank, limits how much comes in.
            oxygen.oxygen = 0.5f;
            Combat.Press(game, terminal.gameObject);
            // The displayed time is rounded up to a whole second, so the real amount can only be
            // less than shown. The range therefore allows 0.02 below 0.5 + left and nothing above
            // it.
            Assert.InRange(oxygen.oxygen, 0.5f + left - 0.02f, 0.5f + left);
            // Once the pool is spent, the terminal stops offering itself for use.
            Assert.False(terminal.isUsable());
        }
    }

    [Fact]
    public void ARebreatherMakesTheOxygenLastHalfAsLongAgain()
    {
        using (var game = Combat.Board(LevelContent.FreighterScene))
        {
            var oxygen = Combat.Player.GetComponent<OxygenSupply>();
            // The duration is read before the build, so the expected drain comes from the
            // unupgraded value whatever the build does to the field.
            float time = oxygen.defaultTimeSeconds;
            Build("Rebreather_L1");
            oxygen.oxygen = 0.5f;
            game.Host.Frames(60);
            // "Half as long again" is a factor of 1.5. A 600-second tank drains as if it held 900,
            // so one second takes 1/900 of the tank.
            Assert.Equal(0.5f - 1f / (time * 1.5f), oxygen.oxygen, 4);
        }
    }

    [Fact]
    public void J42_BuyTerminalSpendsMeritsOnAPickupAndRefusesWithoutThem()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            var terminal = Combat.Placed<BuyTerminal>();
            GameObject go = terminal.gameObject;
            // The pickups the level already placed are kept, so that Except can single out the one
            // pickup the purchase spawns.
            var loot = Object.FindObjectsOfType<InteractivePickup>();
            // GiveMerits adds to the current count, so topping up by 4 − Merits leaves exactly 4
            // whatever the level handed out.
            Combat.GiveMerits(4 - Combat.Merits);

            // Button 1 costs 3 (4 → 1). It spawns a pickup of four shotgun shells and leaves the
            // terminal with two uses.
            Combat.Press(game, go, 1);
            Assert.Equal(1, Combat.Merits);
            InteractivePickup bought = Object.FindObjectsOfType<InteractivePickup>().Except(loot).Single();
            Assert.Equal(Content.ShotgunShell, bought.ItemTypeObject);
            Assert.Equal(4, bought.Amount);
            Assert.Equal(2, terminal.usesRemaining);

            // Button 0 costs more than the single merit left, so it is refused: no merit is taken,
            // no second pickup appears, and the uses stay at two.
            Combat.Press(game, go, 0);
            Assert.Equal(1, Combat.Merits);
            Assert.Single(Object.FindObjectsOfType<InteractivePickup>().Except(loot));
            Assert.Equal(2, terminal.usesRemaining);
        }
    }

    [Fact]
    public void BuyMaterialsTerminalGivesMaterialsScaledByDepthAndLogsThePurchase()
    {
        using (var game = Combat.Board(LevelContent.FreighterScene))
        {
            GameObject go = Combat.Placed<BuyMaterialsTerminal>().gameObject;
            // The catcher is registered before the press, because it only sees log messages sent
            // after it is registered.
            var log = Combat.CatchLog();
            // Exactly 3 merits, and the purchase spends all of them.
            Combat.GiveMerits(3 - Combat.Merits);
            int plastic = Inventory.GetUnitCount(Content.Plastic);

            Combat.Press(game, go, 0);
            // The amount doubles with each level of depth: 5 at depth 0, 10 at depth 1, 20 at
            // depth 2.
            int scale = 1 << Campaign.instance.getCurrentDepth();
            Assert.Equal(plastic + 5 * scale, Inventory.GetUnitCount(Content.Plastic));
            Assert.Equal(0, Combat.Merits);
            // The caught line is the action text followed by the object text, so only the prefix
            // "Bought" and the count are checked.
            Assert.Contains(log, l => l.StartsWith("Bought " + 5 * scale));
        }
    }

    [Fact]
    public void J77_HackPanelChargesNanobotsAndUnlocksTheDoorWhenTheHackEnds()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            // Find looks the door up by its object name in the boarded level.
            var door = Find<Door>("CrewDoor");
            // The door is locked by hand, so the test does not depend on how the level's random
            // start left it.
            door.setIsLocked(true);
            // With a zero crit chance no critical roll comes into the hack. Every hack test here
            // does the same.
            Combat.Player.GetComponent<Stats>().baseCritChance = 0f;
            Combat.GiveMerits(5 - Combat.Merits);
            var log = Combat.CatchLog();

            // The hack charges 2 as it starts (5 → 3), but the door stays locked while the hack
            // runs.
            Combat.Hack(game, door.gameObject);
            Assert.Equal(3, Combat.Merits);
            Assert.True(door.getIsLocked());
            // 80 frames, about a second and a third, let the hack finish. At its end the door is
            // not only unlocked but open, and the log says so.
            game.Host.Frames(80);
            Assert.Equal(Door.State.OPEN, door.state);
            Assert.Contains("Unlocked Door", log);
        }
    }

    [Fact]
    public void J79_DoorPanelTogglesTheDoorAndTheLeafSlidesOpen()
    {
        // A level seed that leaves the tug's crew door shut (a door may start open or locked).
        using (var game = Combat.Board(() => Location(LevelContent.DerelictScene), 4))
        {
            // The leaf is the sliding part of the door, found as a child by name. Its local height
            // shows how far it has opened.
            var door = Find<Door>("CrewDoor");
            Transform leaf = door.transform.Find("Leaf");

            // The panel switches the door's state to open at once, while the leaf only starts to
            // move.
            Use(game, door.GetComponentInChildren<DoorPanel>());
            Assert.Equal(Door.State.OPEN, door.state);
            game.Host.Frames(60);
            // After one second the leaf has reached its open height of 2.8 (to three decimals),
            // and the door's Portal child no longer reports itself locked.
            Assert.Equal(2.8f, leaf.localPosition.y, 3);
            Assert.False(door.GetComponentInChildren<Portal>().locked);
        }
    }

    [Fact]
    public void Handyman_ReachesTwoUnitsFurtherWithSparksOpensDoorsFastAndKeepsTheTorchOn()
    {
        using (var game = Combat.Board(() =>
        {
            // The mode is set inside the make step, before boarding, so the level is built and
            // played with the mode in force.
            Campaign.instance.setMode(Campaign.instance.getModeByName("Handyman"));
            return Location(LevelContent.DerelictScene);
        }))
        {
            // The tug's rooms are lit, yet the torch is on.
            Assert.True(PlayerPersistence.instance.GetComponentInChildren<Light>().enabled);

            // The crew door's panel answers from three and a half units away.
            var door = Find<Door>("CrewDoor");
            // The door has more than one panel; the front one is picked by name.
            DoorPanel panel = door.GetComponentsInChildren<DoorPanel>().First(p => p.name == "PanelFront");
            // From this spot the panel is three and a half units away. That is beyond a bare reach
            // of 1.5 but within the mode's extra two units.
            WalkTo(game, new Vector3(2.2f, 0f, -1.3f));
            Face(panel.GetComponent<Collider>().bounds.center);
            // Two frames let the player's aim pick the panel as its target before the selection is
            // checked.
            game.Host.Frames(2);
            Assert.True(panel.selected);
            // Interact is pressed through input, not through Use, so the extended reach is what
            // makes the press land.
            game.Host.Press("Interact");
            Assert.Equal(Door.State.OPEN, door.state);
            // The mode's sparks show up as a particle system whose name starts with "Sparks",
            // within half a unit of the panel.
            Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name.StartsWith("Sparks")
                && Vector3.Distance(p.transform.position, panel.transform.position) < 0.5f);
            // Open in a quarter of a second, a third of the door's own time.
            game.Host.Frames(15);
            // 15 frames are a quarter of a second, and the leaf is already at its full open height
            // of 2.8.
            Assert.Equal(2.8f, door.transform.Find("Leaf").localPosition.y, 3);
        }
    }

    [Fact]
    public void J80_ContainerGivesItsContentsAsItemsAndMerits()
    {
        // The tug with a lens among its loot: the locker the module state put it in.
        using (var game = Combat.Board(() => Location(null, 0, Content.Lens)))
        {
            // Asking the location for one lens puts it in a single locker; the locker is found by
            // that lens count. Single throws if no locker or several hold one.
            var locker = Container.all.Single(c => c.GetComponent<vp_Inventory>().GetUnitCount(Content.Lens) == 1);
            // Nanobots are the merits, so the locker's nanobots are expected to add to the merit
            // count rather than go into the haul.
            int merits = Combat.Merits + locker.GetComponent<vp_Inventory>().GetUnitCount(Content.Nanobot);
            var log = Combat.CatchLog();

            // Opening the locker should move the lens into the mission inventory and log the
            // salvage as "Salvaged Lens".
            Use(game, locker.GetComponentInChildren<ContainerButton>());
            Assert.True(locker.getIsOpen());
            Assert.Equal(merits, Combat.Merits);
            Assert.Contains(Content.Lens, Inventory.missionInventory);
            Assert.Contains("Salvaged Lens", log);
        }
    }

    [Fact]
    public void AScavengerSometimesFindsSomethingMoreInAContainerOpened()
    {
        // A level seed whose random numbers let one of the tug's first lockers give something more.
        using (var game = Combat.Board(() => Location(LevelContent.DerelictScene), 5))
        {
            // Built after boarding, so the upgrade is in place before the first locker is opened.
            Build("Scavenger_L1");
            var log = Combat.CatchLog();
            // The tug's lockers opened one by one, until one gave something more (one in two do).
            foreach (Container locker in Container.all.Where(c => !c.getIsLocked()).OrderBy(c => c.transform.position.x).ToArray())
            {
                Use(game, locker.GetComponentInChildren<ContainerButton>());
                // Stop at the first extra find. Any later locker would only use up more random
                // numbers.
                if (log.Any(l => l.StartsWith("Scavenged "))) break;
            }
            Assert.Contains(log, l => l.StartsWith("Scavenged "));
            // Some lockers may hold little or nothing, so the test also checks that opening them
            // threw no exception.
            game.NoExceptions();
        }
    }

    [Fact]
    public void J82_TorpedoTerminalSpawnsATorpedoAndAnotherOnlyAfterPickupAndHack()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            GameObject go = Combat.Placed<TorpedoTerminal>().gameObject;
            // Crit chance is set to zero so each hack costs and does exactly the same.
            Combat.Player.GetComponent<Stats>().baseCritChance = 0f;
            Combat.GiveMerits(10 - Combat.Merits);
            // A local function queries the scene again on each call, so every check sees the
            // torpedo pickups that exist at that moment.
            InteractivePickup[] Torpedoes() => Object.FindObjectsOfType<InteractivePickup>().Where(p => p.ItemTypeObject == Content.Torpedo).ToArray();
            // Assert.Single both checks that the level placed exactly one torpedo and returns that
            // torpedo.
            InteractivePickup torpedo = Assert.Single(Torpedoes());
            Combat.Hack(game, go);
            // While the level's own torpedo still lies there, the hack is refused and charges
            // nothing: merits stay at 10.
            Assert.Equal(10, Combat.Merits);

            Use(game, torpedo);
            game.Host.Frames(1);
            // Picked up, the torpedo goes into the mission inventory, and its pickup leaves the
            // scene a frame later.
            Assert.Equal(new[] { Content.Torpedo }, Inventory.missionInventory);
            Assert.Empty(Torpedoes());
            Combat.Hack(game, go);
            // With no torpedo lying around, the hack goes through and charges 2 (10 → 8). Once it
            // has run, a fresh torpedo pickup appears.
            Assert.Equal(8, Combat.Merits);
            game.Host.Frames(80);
            Assert.Single(Torpedoes());
        }
    }

    [Fact]
    public void J67_HeartStarterFromItsTerminalRevivesThePlayerAfterALethalHit()
    {
        // The run's clone died in the cold open before the freighter is boarded.
        using (var game = NewGame())
        {
            // Dying in the cold open sends the run to the campaign flow. UntilFlow waits for that,
            // with 30 given as its limit.
            game.Host.Run("console die");
            Assert.True(UntilFlow(game, 30f));
            // The freighter is made the campaign's current location and then boarded. This is the
            // same path that Combat.Board takes, but starting from a run that has already died.
            Location(LevelContent.FreighterScene);
            BoardAndPlay(game);
            GameObject go = Combat.Placed<HeartstarterTerminal>().gameObject;
            // The freighter places one pickup of the resurrect item, and using it puts one heart
            // starter in the inventory.
            Use(game, Object.FindObjectsOfType<InteractivePickup>().Single(p => p.ItemTypeObject == Content.Resurrect));
            Assert.Equal(1, Inventory.GetUnitCount(Content.Resurrect));

            // 1000 explosion damage is far more than the 500 health, so the hit is lethal. The
            // player is marked dead and the heart starter is used up at once.
            Health.Damage(new vp_DamageInfo(1000f, go.transform, vp_DamageInfo.DamageType.Explosion));
            Assert.True(Events.Dead.Active);
            Assert.Equal(0, Inventory.GetUnitCount(Content.Resurrect));
            // 320 frames, over five seconds, let the revive finish. The player comes back alive at
            // full health.
            game.Host.Frames(320);
            Assert.False(Events.Dead.Active);
            Assert.Equal(Health.MaxHealth, Health.CurrentHealth);
        }
    }

    [Fact]
    public void DeathWithoutAHeartStarterClearsTheHaulAndReturnsToTheCampaignFlow()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            // Both ends of the death delay are set to half a second, so the reload that follows
            // death starts at a known time.
            Health.MinDeathDelay = Health.MaxDeathDelay = 0.5f;
            // A spring in the haul shows whether death clears the mission inventory.
            Inventory.missionInventory.Add(Content.Spring);
            game.Host.Run("console die");
            Assert.Equal(0f, Health.CurrentHealth);
            // 40 frames, inside the half-second delay, are enough for the haul to be emptied,
            // before any loading starts.
            game.Host.Frames(40);
            Assert.Empty(Inventory.missionInventory);
            // The death delay over, the run is saved unsafe as the campaign flow loads.
            Assert.True(CampaignFlowHelpers.WaitFor(game, () => LoadScreen.instance.isLoading, 200));
            // The run is saved for a respawn and marked unsafe, so the next run starts from a new
            // clone.
            Assert.True(Campaign.instance.respawning);
            Assert.False(Campaign.instance.isSafe);
            Assert.True(ShipTestHelpers.UntilFlow(game, 1f));
        }
    }

    [Fact]
    public void PlayerDamageIsScaledByDifficultyAndRoundedUpButOwnBulletsDoNoHarm()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            // The gremlin made by the console serves as an enemy source for the damage below.
            Transform enemy = Combat.Npc<GremlinController>(game, "Gremlin").transform;
            // The difficulty is set after boarding; the damage below is expected to use it.
            Campaign.instance.difficulty = Campaign.Difficulty.CAKEWALK;
            Health.Damage(new vp_DamageInfo(10.2f, enemy, vp_DamageInfo.DamageType.Bullet));
            // 10.2 bullet damage from an enemy on cakewalk costs exactly 3. The amount is scaled
            // down and then rounded up to a whole number.
            Assert.Equal(500f - 3f, Health.CurrentHealth);

            // With the player's own transform as the source, 50 bullet damage leaves health at
            // 497, unchanged.
            Health.Damage(new vp_DamageInfo(50f, Combat.Player.transform, vp_DamageInfo.DamageType.Bullet));
            Assert.Equal(497f, Health.CurrentHealth);
        }
    }

    [Fact]
    public void J78_MapTerminalButtonOffersTheDownloadThenSaysItIsDone()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            GameObject go = Combat.Placed<MapTerminal>().gameObject;
            // Map terminals register themselves in Terminal.all once they have started.
            Assert.Contains(go.GetComponent<Terminal>(), Terminal.all);
            // Facing its button, the HUD offers the download; pressing Interact downloads the map.
            Approach(game, go.GetComponentInChildren<TerminalButton>());
            // The HUD prompt is looked up among all texts the host currently shows.
            Assert.Contains(game.Host.Texts(), t => t.text == "Download map");

            Combat.Press(game, go);
            // Pressing the button gives the player the full map and plays the terminal-use sound.
            Assert.True(Events.HasFullMap.Get());
            Assert.True(StarMapHelpers.Posted("Play_Terminal_Use") > 0);
            // One frame passes so the HUD can redraw the prompt with the finished state.
            game.Host.Frames(1);
            Assert.Contains(game.Host.Texts(), t => t.text == "Map downloaded");
        }
    }

    [Fact]
    public void J81_LowPowerOpensDoorsAndStopsTerminalsUntilThePlayerSwitchesItBackOn()
    {
        // A freighter the campaign rolled low power for: its powerplant's terminal applies it.
        using (var game = Combat.Board(() =>
        {
            LevelInstance ship = ShipTestHelpers.Location(LevelContent.FreighterScene);
            // The power state is set on the level instance before boarding, so the powerplant's
            // terminal applies it when the level loads.
            ship.powerState = PowerTerminal.PowerState.LOW;
            return ship;
        }))
        {
            var door = Find<Door>("BreakroomDoor");
            GameObject health = Combat.Placed<HealthTerminal>().gameObject;
            GameObject power = Combat.Placed<PowerTerminal>().gameObject;
            // The power state is static on PowerTerminal, so one value covers the whole level.
            Assert.Equal(PowerTerminal.PowerState.LOW, PowerTerminal.powerState);
            // Low power leaves the breakroom door open.
            Assert.Equal(Door.State.OPEN, door.state);
            Assert.False(health.GetComponentInChildren<Light>().enabled);
            // An unpowered terminal has its light off and its button drawn with the unpowered
            // material.
            Assert.Equal(MissionPrefabs.UnpoweredMaterial, health.GetComponentInChildren<TerminalButton>().GetComponent<MeshRenderer>().material);
            Events.Health.Set(100f);
            Combat.Press(game, health);
            // Pressing the unpowered health terminal heals nothing: health stays at the 100 just
            // set.
            Assert.Equal(100f, Health.CurrentHealth);

            // Pressing the power terminal restores normal power. The door shuts, the health
            // terminal's light comes back on, and the power-on sound plays.
            Combat.Press(game, power);
            Assert.Equal(PowerTerminal.PowerState.NORMAL, PowerTerminal.powerState);
            Assert.Equal(Door.State.CLOSED, door.state);
            Assert.True(health.GetComponentInChildren<Light>().enabled);
            Assert.True(StarMapHelpers.Posted("Play_Power_On") > 0);
        }
    }

    [Fact]
    public void J70_FireBurnsThePlayerOnEntryThenEverySecondInside()
    {
        // A flammable ship: its hazards are fires.
        using (var game = Combat.Board(() => Ship(LevelContent.DerelictScene, null, 0, ShipTrait.Tag.FLAMMABLE)))
        {
            // NORMAL difficulty keeps the fire's damage unscaled, so the expected losses are the
            // zone's own figures.
            Campaign.instance.difficulty = Campaign.Difficulty.NORMAL;
            Vector3 here = Combat.Player.transform.position;
            PeriodicDamageZone[] fires = Object.FindObjectsOfType<PeriodicDamageZone>();
            Assert.All(fires, f => Assert.Equal(vp_DamageInfo.DamageType.Fire, f.damageType));
            // The fire nearest the player's arrival is the one used.
            Vector3 fire = fires.Select(f => f.transform.position).OrderBy(p => (p - here).sqrMagnitude).First();
            // A unit direction from the fire towards the player. The walks below move along this
            // line at set distances from the fire.
            Vector3 way = (here - fire).normalized;

            // Its reach (1.5) begins a step away; entering burns, then every second inside.
            WalkTo(game, fire + way * 3f);
            // Health is read at three units from the fire, outside its reach, so the losses below
            // are counted from here.
            float health = Health.CurrentHealth;
            WalkTo(game, fire + way * 1.8f);
            // At 1.8 units the player counts as inside. Entering costs 20.
            Assert.Equal(health - 20f, Health.CurrentHealth);
            game.Host.Frames(61);
            // 61 frames are just over a second, and one more second inside costs 10 more, for 30
            // in all.
            Assert.Equal(health - 30f, Health.CurrentHealth);
            WalkTo(game, fire + way * 4f);
            float left = Health.CurrentHealth;
            game.Host.Frames(120);
            // At four units, outside the reach, two seconds pass without any loss.
            Assert.Equal(left, Health.CurrentHealth);
            game.NoExceptions();
        }
    }

    [Fact]
    public void FireResistanceHalvesWhatFireDoes()
    {
        using (var game = Combat.Board(() => Ship(LevelContent.DerelictScene, null, 0, ShipTrait.Tag.FLAMMABLE)))
        {
            Campaign.instance.difficulty = Campaign.Difficulty.NORMAL;
            // Built after boarding and before the walk, so the resistance is in place when the
            // fire first burns.
            Build("FireResist_L1");
            Vector3 here = Combat.Player.transform.position;
            Vector3 fire = Object.FindObjectsOfType<PeriodicDamageZone>().Select(f => f.transform.position).OrderBy(p => (p - here).sqrMagnitude).First();
            Vector3 way = (here - fire).normalized;
            WalkTo(game, fire + way * 3f);
            float health = Health.CurrentHealth;
            WalkTo(game, fire + way * 1.8f);
            // Halved: entering costs 10 instead of 20, and after a second the total is 15 instead
            // of 30.
            Assert.Equal(health - 10f, Health.CurrentHealth);
            game.Host.Frames(61);
            Assert.Equal(health - 15f, Health.CurrentHealth);
            game.NoExceptions();
        }
    }

    [Fact]
    public void RadiationResistanceHalvesWhatRadiationDoes()
    {
        using (var game = Combat.Board(() => Ship(LevelContent.DerelictScene, null, 0, ShipTrait.Tag.IRRADIATED)))
        {
            Campaign.instance.difficulty = Campaign.Difficulty.NORMAL;
            Build("RadResist_L1");
            // The radiation zone nearest the arrival is the one used.
            PeriodicDamageZone zone = Combat.Nearest<PeriodicDamageZone>();
            // The player stands at the zone's centre.
            WalkTo(game, zone.transform.position);
            // Standing in it, each second's unit of radiation does half the zone's damage (rounded up).
            var hits = new System.Collections.Generic.List<float>();
            // Every loss over three seconds is recorded, one frame at a time, so single hits can
            // be compared with the zone's damage.
            for (int i = 0; i < 180; i++)
            {
                float health = Health.CurrentHealth;
                game.Host.Frames(1);
                if (Health.CurrentHealth < health) hits.Add(health - Health.CurrentHealth);
            }
            Assert.Equal(vp_DamageInfo.DamageType.Radiation, zone.damageType);
            Assert.True(hits.Count >= 2);
            // A later hit is checked against half the zone's damage rounded up. For example, a
            // zone damage of 15 gives CeilToInt(7.5) = 8.
            Assert.Equal(Mathf.CeilToInt(zone.damage * 0.5f), hits.Last());
            // The halved hit must also come out below the zone's full damage, which would fail if
            // no resistance applied.
            Assert.True(hits.Last() < zone.damage);
            game.NoExceptions();
        }
    }

    [Fact]
    public void ToxicAndOilResistanceHalveHowLongGasAndOilLast()
    {
        // The hazardous tug of the next test: gas in the crew room, oil in the cargo hold.
        using (var game = Combat.Board(() => Ship(LevelContent.DerelictScene, null, 0, ShipTrait.Tag.HAZARDOUS), 895))
        {
            // Both resistances are built before any zone is entered.
            Build("ToxicResist_L1");
            Build("OilResist_L1");
            Vector3 start = Combat.Player.transform.position;
            WalkTo(game, Combat.Nearest<ToxicZone>().transform.position);
            WalkTo(game, start);
            // Walking into the gas and back out leaves the player nauseous after leaving the gas.
            Assert.True(Events.IsNauseous.Get());
            Seconds(game, 7.5f);
            // With the resistance, the nausea has worn off within seven and a half seconds.
            Assert.False(Events.IsNauseous.Get());

            WalkTo(game, Combat.Nearest<OilZone>().transform.position);
            WalkTo(game, start);
            // The oily mark likewise stays after leaving the oil, and with the resistance it is
            // gone within ten seconds.
            Assert.True(Events.IsOily.Get());
            Seconds(game, 10f);
            Assert.False(Events.IsOily.Get());
            game.NoExceptions();
        }
    }

    [Fact]
    public void RadiationKeepsHurtingAfterLeavingAndGasAndOilMarkThePlayerUnlessSanitised()
    {
        // A hazardous tug, by a level seed that puts radiation and gas in the crew room along with
        // the sanitation terminal, and oil in the cargo hold.
        using (var game = Combat.Board(() => Ship(LevelContent.DerelictScene, null, 0, ShipTrait.Tag.HAZARDOUS), 895))
        {
            Campaign.instance.difficulty = Campaign.Difficulty.NORMAL;
            Vector3 start = Combat.Player.transform.position;
            // The level seed decides where the zones are; each one is taken as the zone of its
            // kind nearest the arrival.
            Vector3 radiation = Combat.Nearest<PeriodicDamageZone>().transform.position;
            Vector3 gas = Combat.Nearest<ToxicZone>().transform.position;
            Vector3 oil = Combat.Nearest<OilZone>().transform.position;
            // The damage zone used here is checked to be radiation, since a hazardous ship's
            // damage zones could be of another kind.
            Assert.Equal(vp_DamageInfo.DamageType.Radiation, Combat.Nearest<PeriodicDamageZone>().damageType);

            WalkTo(game, radiation);
            WalkTo(game, start);
            // 200 frames after leaving the radiation the player has lost health, so the radiation
            // goes on hurting outside the zone.
            game.Host.Frames(200);
            Assert.True(Health.CurrentHealth < 500f);
            WalkTo(game, gas);
            WalkTo(game, oil);
            Assert.True(Events.IsNauseous.Get());
            // Standing in the oil, IsInOil is set. Back at the start it is cleared, while the
            // nausea from the gas passes along the way.
            Assert.True(Events.IsInOil.Get());
            WalkTo(game, start);
            Assert.False(Events.IsInOil.Get());

            // Sanitising clears the nausea at once.
            Combat.Press(game, Combat.Placed<SanitationTerminal>().gameObject);
            Assert.False(Events.IsNauseous.Get());
            float health = Health.CurrentHealth;
            WalkTo(game, radiation);
            WalkTo(game, gas);
            game.Host.Frames(120);
            // Back through the radiation and the gas, two seconds then pass with no health lost
            // and no nausea.
            Assert.Equal(health, Health.CurrentHealth);
            Assert.False(Events.IsNauseous.Get());
            game.NoExceptions();
        }
    }

    /// Boards the lab with a bomb slug for its crew, which a level seed puts in the powerplant at
    /// (15, 1, -3), facing +z (it does not see the arrival); the slug.
    static GameBoot SlugInLab(out BombSlugController slug)
    {
        // The lab is given BombSlug L1 as its enemy with a count of one. Level seed 20 puts the
        // slug in the powerplant.
        GameBoot game = Combat.Board(() => Location(LevelContent.LabScene, MissionPrefabs.Get("BombSlug L1"), 1), 20);
        // If more than one slug is found, the one with the lowest x is used.
        slug = Object.FindObjectsOfType<BombSlugController>().OrderBy(n => n.transform.position.x).First();
        return game;
    }

    [Fact]
    public void SmokeFillsASmokyShipsHazardPointsAndBlindsTheNpcsInsideIt()
    {
        using (var game = Combat.Board(() => Ship(LevelContent.DerelictScene, null, 0, ShipTrait.Tag.SMOKY)))
        {
            // Eight of its floor points (two a module), the level's hazard count under the trait,
            // and the map's legend names it.
            VisionBlocker[] smoke = Object.FindObjectsOfType<VisionBlocker>().Where(b => b.name.StartsWith("Smoke")).ToArray();
            // Eight smoke blockers, whose names start with "Smoke", and no damage zones, since the
            // smoky trait puts smoke where other hazards would go.
            Assert.Equal(8, smoke.Length);
            Assert.Empty(Object.FindObjectsOfType<PeriodicDamageZone>());
            // The map legend's localized entry reads "Smoke".
            Assert.Equal("Smoke", I2.Loc.ScriptLocalization.Get("Legend/Smoke"));

            var gremlin = Combat.Npc<GremlinController>(game, "Gremlin");
            VisionState sight = gremlin.GetComponent<VisionState>();
            Assert.False(sight.isVisionBlocked());
            // Moved a unit above the first smoke point, the gremlin's sight counts as blocked. Its
            // visibility of the player then drops to 0 whatever way it faces.
            gremlin.transform.position = smoke[0].transform.position + Vector3.up;
            game.Host.Frames(2);
            Assert.True(sight.isVisionBlocked());
            Assert.Equal(0f, gremlin.getRotationIndependentVisibility(gremlin.playerTarget));
            // Moved two units ahead of the player, out of the smoke, the gremlin's sight clears
            // again.
            gremlin.transform.position = Combat.Player.transform.position + new Vector3(0f, 1f, 2f);
            game.Host.Frames(2);
            Assert.False(sight.isVisionBlocked());
            game.NoExceptions();
        }
    }

    [Fact]
    public void ABossHasTenTimesTheHealthAndItsHealthBarNamesItByItsOwnName()
    {
        // Every NPC has a health bar: the share of its health left, and its kind, or a boss's name.
        using (var game = Combat.Board(() => Ship(LevelContent.DerelictScene, MissionPrefabs.Get("Gremlin"), 3, ShipTrait.Tag.BOSS)))
        {
            GremlinController[] gremlins = Object.FindObjectsOfType<GremlinController>();
            // Exactly one of the three gremlins is flagged as a boss on its health bar.
            GremlinController boss = gremlins.Single(g => g.healthBar.isBoss);
            // The boss's 800 max health is ten times a plain gremlin's 80.
            Assert.Equal(800f, boss.GetComponent<NPCDamageHandler>().MaxHealth);
            Assert.Equal(boss.lastName, boss.healthBar.nameText.text);
            // The boss's bar shows its own last name, and every other gremlin's bar shows its
            // kind, "Gremlin".
            Assert.All(gremlins.Where(g => g != boss), g => Assert.Equal("Gremlin", g.healthBar.nameText.text));
            Assert.All(Object.FindObjectsOfType<NPCController>(), n => Assert.NotNull(n.healthBar));

            // 200 damage from the player takes 800 down to 600, a fill of 600 / 800 = 0.75 on the
            // bar's x scale, one frame later.
            boss.GetComponent<NPCDamageHandler>().Damage(new FL_DamageInfo(200f, Combat.Player.transform, Combat.Player.transform, vp_DamageInfo.DamageType.Bullet, null, true));
            game.Host.Frames(1);
            Assert.Equal(0.75f, boss.healthBar.fill.localScale.x, 3);
            game.NoExceptions();
        }
    }

    [Fact]
    public void InBossesEveryEnemyAboardIsABossOnce()
    {
        // ALL_BOSS makes each enemy a boss, and keeps no BOSS trait that would make one twice.
        using (var game = Combat.Board(() =>
        {
            // The mode is set before the ship is made, so the ship's traits are built under it.
            Campaign.instance.setMode(Campaign.instance.getModeByName("Bosses"));
            return Ship(LevelContent.DerelictScene, MissionPrefabs.Get("Gremlin"), 3, ShipTrait.Tag.BOSS);
        }))
        {
            // The BOSS tag passed to Ship is left out of the current location's traits, so no
            // gremlin gets the boss boost twice.
            Assert.DoesNotContain(ShipTrait.Tag.BOSS, ((LevelCampaignLocation)Campaign.instance.currentLocation).levelInstance.traitTags);
            GremlinController[] gremlins = Object.FindObjectsOfType<GremlinController>();
            Assert.Equal(3, gremlins.Length);
            Assert.All(gremlins, g => Assert.True(g.healthBar.isBoss));
            // Each of the three gremlins is a boss at 800 health, the same as a single boss, so
            // none was boosted twice.
            Assert.All(gremlins, g => Assert.Equal(800f, g.GetComponent<NPCDamageHandler>().MaxHealth));
            game.NoExceptions();
        }
    }

    [Fact]
    public void AnAlliesShipsEnemiesOfOneGroupFightOnThePlayersSide()
    {
        // The ship's one group starts scrambled: on the player's side, named in the friendly colour.
        using (var game = Combat.Board(() => Ship(LevelContent.DerelictScene, MissionPrefabs.Get("Gremlin"), 2, ShipTrait.Tag.ALLIES)))
        {
            GremlinController[] gremlins = Object.FindObjectsOfType<GremlinController>();
            // Both gremlins of the single group are on the player's team, and each name is drawn
            // in its bar's friendly colour.
            Assert.Equal(2, gremlins.Length);
            Assert.All(gremlins, g => Assert.Equal(NPCController.Team.PLAYER, g.team));
            Assert.All(gremlins, g => Assert.Equal(g.healthBar.friendlyColor, g.healthBar.nameText.color));
            game.NoExceptions();
        }
    }

    [Fact]
    public void ATreasureBotsContainerGivesItsLoot()
    {
        using (var game = Combat.Board(() => Ship(LevelContent.DerelictScene, null, 0, ShipTrait.Tag.TREASURE_BOT)))
        {
            // Away from the arrival, with a container of the treasure bot's kind.
            SecurityRobotController bot = Object.FindObjectsOfType<SecurityRobotController>().Single(r => r.name.StartsWith("TreasureBot"));
            // The treasure bot stands at least ten units from the arrival.
            Assert.True(Vector3.Distance(bot.transform.position, Combat.Player.transform.position) >= 10f);
            Container hold = bot.GetComponentInChildren<Container>();
            Assert.Equal(Container.Type.TREASURE_BOT, hold.type);
            // The AI is switched off through the console so the bot does not act while its
            // container is used.
            game.Host.Run("console no_ai");
            var log = Combat.CatchLog();

            Use(game, bot.GetComponentInChildren<ContainerButton>());
            Assert.True(hold.getIsOpen());
            // The catcher sees exactly these two salvage lines, in this order, and nothing else.
            Assert.Equal(new[] { "Salvaged 2 Fuel", "Salvaged 2 Food" }, log);
            // Opening a treasure bot's container also counts towards its achievement, kept in
            // player prefs.
            Assert.Equal(1, PlayerPrefs.GetInt("achievements.treasureBots"));
            game.NoExceptions();
        }
    }

    [Fact]
    public void J74_NpcThatSeesThePlayerEnragesThenPursuesIt()
    {
        // The player steps into the slug's sight, twelve units off across the lab.
        using (var game = SlugInLab(out BombSlugController npc))
        {
            // The state list starts with the slug's state at boarding; each later change of state
            // is appended to it.
            var seen = new System.Collections.Generic.List<string> { npc.currentState.GetName() };
            WalkTo(game, new Vector3(4f, 0f, 3f));
            float distance = Vector3.Distance(npc.transform.position, Combat.Player.transform.position);
            // The loop runs for up to three seconds, stopping as soon as Pursue is reached.
            for (int i = 0; i < 180 && seen[seen.Count - 1] != "Pursue"; i++)
            {
                // The null-conditional read covers frames on which the slug has no current state.
                string state = npc.currentState?.GetName();
                if (state != null && seen[seen.Count - 1] != state) seen.Add(state);
                game.Host.Frames(1);
            }
            // 20 more frames of pursuit, so the slug has had time to close in.
            game.Host.Frames(20);
            Assert.Equal(new[] { "Idle", "Investigate", "Enrage", "Pursue" }, seen);
            Assert.True(npc.enraged);
            // The slug is at least half a unit closer than when the player stopped.
            Assert.True(Vector3.Distance(npc.transform.position, Combat.Player.transform.position) < distance - 0.5f, "at " + npc.transform.position);
            // Close by, the slug sets its bomb off, and the blast hurts the player beside it, the
            // slug named as its source.
            float health = Health.CurrentHealth;
            // The wait allows up to 900 frames, fifteen seconds, for the blast to reach the
            // player.
            Assert.True(CampaignFlowHelpers.WaitFor(game, () => Health.CurrentHealth < health, 900));
            Assert.False(npc.gameObject.activeSelf);
            // The slug turns itself off when it blows up, and the damage names the slug's
            // transform as its original source.
            Assert.Same(npc.transform, Health.OriginalSource);
            game.Host.Frames(60);
            // A second later the slug is destroyed. Unity's overloaded == makes the destroyed
            // component compare equal to null.
            Assert.True(npc == null);
            game.NoExceptions();
        }
    }

    [Fact]
    public void CampaignVisionRangeOverrideBlindsOnlyNpcsBelowMediumAlertness()
    {
        // The lab's slug, ten units off past the open door, at first blind to the player; the
        // player's gunfire alerts it.
        using (var game = SlugInLab(out BombSlugController npc))
        {
            // A mode built in code holds just one modifier, which overrides the monsters' vision
            // range with 5.
            var mode = new CampaignMode { internalName = "ShortSight", modifiers = new System.Collections.Generic.List<CampaignMode.Modifier>
                { new CampaignMode.Modifier { key = CampaignMode.Modifier.Key.MONSTER_VISION_RANGE_OVERRIDE, value = 5f } } };
            Campaign.instance.setMode(mode);
            // The pistol is wielded before the door is opened, so the player can fire later
            // without a pause.
            Combat.Wield(game, Content.Pistol, 12);
            Use(game, Find<Door>("LabDoor").GetComponentsInChildren<DoorPanel>().First(p => p.name == "PanelFront"));
            NPCTarget player = npc.playerTarget;
            // The slug is between 8 and 15 units away, beyond the overridden range of 5, so it is
            // idle and sees the player at 0.
            Assert.InRange(Vector3.Distance(npc.transform.position, Combat.Player.transform.position), 8f, 15f);
            Assert.Equal("Idle", npc.currentState.GetName());
            Assert.Equal(0f, npc.getRotationIndependentVisibility(player));

            Face(Combat.Player.transform.position + new Vector3(-1f, 0f, 0f));
            // One frame of fire to the side: the gunshot, not the player's position, is what
            // alerts the slug.
            Combat.HoldFire<FL_FXBullet>(game, 1);
            var seen = new System.Collections.Generic.Dictionary<string, float>();
            for (int i = 0; i < 120 && !seen.ContainsKey("Enrage"); i++)
            {
                game.Host.Frames(1);
                string state = npc.currentState.GetName();
                // For each state, the visibility is recorded on the first frame the slug is in it.
                if (!seen.ContainsKey(state)) seen[state] = npc.getRotationIndependentVisibility(player);
            }
            // Once alerted, the slug sees the player at 100 at the same distance. The override
            // limits only slugs below medium alertness.
            Assert.Equal(100f, seen["Investigate"]);
            Assert.Equal(100f, seen["Enrage"]);
        }
    }

    /// Boards a tug on alert with its security off, by a level seed that puts a turret (4.4, 0, 4.4)
    /// and a security robot (4.4, 1, -4.4) in its first room and the others farther on: turrets,
    /// cameras and robots stay switched off until something switches them on.
    static GameBoot SecureTug() => Combat.Board(() => Ship(LevelContent.DerelictScene, null, 0, ShipTrait.Tag.SECURITY_ALERT, ShipTrait.Tag.SECURITY_DOWN), 10);

    [Fact]
    public void J75_TurretShootsAtThePlayerAndItsShotHurtsThePlayer()
    {
        // The console switches the turrets on; the one in the first room faces the arrival.
        using (var game = SecureTug())
        {
            // NORMAL difficulty keeps the turret's hit at its unscaled 20.
            Campaign.instance.difficulty = Campaign.Difficulty.NORMAL;
            // The turret nearest the arrival is the one in the first room.
            GameObject turret = Combat.Nearest<TurretController>().gameObject;
            game.Host.Run("console ALL_TURRETS");
            Projectile shot = null;
            // The test polls for up to three seconds, until the first projectile appears.
            for (int i = 0; i < 180 && shot == null; i++)
            {
                game.Host.Frames(1);
                shot = Object.FindObjectsOfType<Projectile>().FirstOrDefault();
            }
            Assert.NotNull(shot);
            // The shot heads for the player's position raised one unit. A dot product above 0.99
            // means it is within about 8° of that line.
            Vector3 toPlayer = (Combat.Player.transform.position + Vector3.up - shot.transform.position).normalized;
            Assert.True(Vector3.Dot(shot.transform.forward, toPlayer) > 0.99f);

            // The test waits up to a second for the shot to land. The hit takes 20 (500 → 480),
            // with the turret named as the source.
            for (int i = 0; i < 60 && Health.CurrentHealth == 500f; i++) game.Host.Frames(1);
            Assert.Equal(480f, Health.CurrentHealth);
            Assert.Equal(turret.transform, Health.OriginalSource);
            game.NoExceptions();
        }
    }

    [Fact]
    public void ShotNpcTurnsOnItsAttackerAndDiesWhenItsHealthRunsOut()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            // The console makes a robot three units ahead of the player, its back turned.
            var npc = Combat.Npc<SecurityRobotController>(game, "SecurityRobot");
            GameObject robot = npc.gameObject;
            var health = robot.GetComponent<NPCDamageHandler>();
            game.Host.Frames(2);
            // Two frames after it is made, its alertness is still below 50.
            Assert.True(npc.alertness < 50f);

            health.Damage(new FL_DamageInfo(100f, Combat.Player.transform, Combat.Player.transform, vp_DamageInfo.DamageType.Bullet, null, true));
            // A hit from the player raises alertness to at least the damage threshold, so the
            // robot turns on its attacker. 100 of its 150 health leaves 50.
            Assert.True(npc.alertness >= NPCController.ALERT_DAMAGE);
            Assert.Equal(50f, health.CurrentHealth);
            health.Damage(new FL_DamageInfo(60f, Combat.Player.transform, Combat.Player.transform, vp_DamageInfo.DamageType.Bullet, null, true));
            // 60 more damage is more than the 50 left, so the robot enters its Dying state.
            Assert.Equal("Dying", npc.currentState.GetName());
            game.Host.Frames(120);
            // Two seconds later the robot is destroyed and has left NPCController.all.
            Assert.True(robot == null);
            Assert.DoesNotContain(npc, NPCController.all);
            game.NoExceptions();
        }
    }

    [Fact]
    public void RestoredPowerSwitchesBackOnlyTheSecurityTeamsRobots()
    {
        // The lab on alert with its security off: the console befriends its two robots, then makes a
        // guard of the ship's security team.
        using (var game = Combat.Board(() => Ship(LevelContent.LabScene, null, 0, ShipTrait.Tag.SECURITY_ALERT, ShipTrait.Tag.SECURITY_DOWN)))
        {
            // The lab's own robots are collected before the console makes the guard, so the guard
            // is not among them.
            SecurityRobotController[] turned = Object.FindObjectsOfType<SecurityRobotController>();
            // "friends" puts the robots already aboard on the player's team. The guard made after
            // it stays on the security team.
            game.Host.Run("console friends");
            var guard = Combat.Npc<SecurityRobotController>(game, "SecurityRobot");
            Assert.Equal(NPCController.Team.SECURITY, guard.team);
            Assert.All(turned, r => Assert.Equal(NPCController.Team.PLAYER, r.team));

            game.Host.Run("console power");
            // Cutting the power switches off both the guard and the befriended robots.
            game.Host.Frames(90);
            Assert.Equal(NPCController.ActivationState.DEACTIVATED, guard.activationState);
            Assert.All(turned, r => Assert.Equal(NPCController.ActivationState.DEACTIVATED, r.activationState));

            Combat.Press(game, Combat.Placed<PowerTerminal>().gameObject);
            game.Host.Frames(90);
            // Restoring power at the terminal switches back on only the guard. The robots on the
            // player's team stay off.
            Assert.Equal(NPCController.ActivationState.ACTIVE, guard.activationState);
            Assert.All(turned, r => Assert.Equal(NPCController.ActivationState.DEACTIVATED, r.activationState));
            game.NoExceptions();
        }
    }

    [Fact]
    public void TheFreightersSecurityTerminalSwitchesOffTheSecurityOnAlert()
    {
        using (var game = Combat.Board(() => Ship(LevelContent.FreighterScene, null, 0, ShipTrait.Tag.SECURITY_ALERT, ShipTrait.Tag.NORMAL_POWER)))
        {
            // On alert with normal power, the freighter's two turrets start active.
            TurretController[] turrets = Object.FindObjectsOfType<TurretController>();
            Assert.Equal(2, turrets.Length);
            Assert.All(turrets, t => Assert.Equal(NPCController.ActivationState.ACTIVE, t.activationState));

            Combat.Press(game, Combat.Placed<SecurityTerminal>().gameObject);
            game.Host.Frames(90);
            // After its terminal is pressed, security reports itself off, and every turret and
            // robot is deactivated.
            Assert.True(SecurityTerminal.securityIsDeactivated());
            Assert.All(turrets, t => Assert.Equal(NPCController.ActivationState.DEACTIVATED, t.activationState));
            Assert.All(Object.FindObjectsOfType<SecurityRobotController>(), r => Assert.Equal(NPCController.ActivationState.DEACTIVATED, r.activationState));
            game.NoExceptions();
        }
    }

    [Fact]
    public void DoorsStartOpenOrLockedByChanceAllLockedInALockdownAndNoneWithoutLocks()
    {
        // A level seed that leaves the tug's crew door shut, opens its cargo door and locks its
        // bridge door.
        using (var game = Combat.Board(() => Ship(LevelContent.DerelictScene, null, 0), 130))
        {
            // With seed 130 the three doors start closed, open and locked, in that order.
            Assert.Equal(new[] { Door.State.CLOSED, Door.State.OPEN, Door.State.LOCKED }, new[] { "CrewDoor", "CargoDoor", "BridgeDoor" }.Select(n => Find<Door>(n).state));
            // A locked door is hacked open.
            var bridge = Find<Door>("BridgeDoor");
            Combat.Player.GetComponent<Stats>().baseCritChance = 0f;
            // GiveMerits adds 5 to whatever the level gave, which is enough for the hack's cost.
            Combat.GiveMerits(5);
            Combat.Hack(game, bridge.gameObject);
            game.Host.Frames(80);
            // The hacked door ends up open, not merely unlocked.
            Assert.Equal(Door.State.OPEN, bridge.state);
        }
        using (var game = Combat.Board(() => Ship(LevelContent.DerelictScene, null, 0, ShipTrait.Tag.LOCKDOWN), 3))
            Assert.All(Object.FindObjectsOfType<Door>(), d => Assert.True(d.getIsLocked(), d.name));
        using (var game = Combat.Board(() => Ship(LevelContent.DerelictScene, null, 0, ShipTrait.Tag.NO_DOOR_LOCK), 3))
        {
            // Under NO_DOOR_LOCK no door is locked.
            Assert.All(Object.FindObjectsOfType<Door>(), d => Assert.False(d.getIsLocked(), d.name));
            // A hack request is built by hand, and the door's answer is written into it.
            var data = new HackEventData(null, Events, 1, 0);
            Find<Door>("BridgeDoor").canHack(data);
            // The door refuses the hack: canHack stays false, since there is no lock to hack.
            Assert.False(data.canHack);
        }
    }

    [Fact]
    public void J63_HeldTriggerFiresThePistolAtItsFiringRateFromTheCamera()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            Combat.Wield(game, Content.Pistol, 12);
            // The magazine holds 6 after the reload that Wield runs.
            Assert.Equal(6, Events.CurrentWeaponAmmoCount.Get());
            Transform eye = Combat.Player.GetComponentInChildren<FL_FPCamera>().transform;
            // A gremlin in front of the player, as the console makes one; the bullets' casts hit it.
            var gremlin = Combat.Npc<GremlinController>(game, "Gremlin").GetComponent<NPCDamageHandler>();

            // Holding fire for a second spawns 4 bullets at the pistol's rate, leaving 6 − 4 = 2
            // rounds.
            var bullets = Combat.HoldFire<FL_FXBullet>(game, 60);
            Assert.Equal(4, bullets.Count);
            Assert.Equal(2, Events.CurrentWeaponAmmoCount.Get());
            // Some bullets are already destroyed when checked, so null ones are let through. The
            // rest fly within a tiny angle of the camera's forward direction.
            Assert.All(bullets, b => Assert.True(b == null || Vector3.Dot(b.transform.forward, eye.forward) > 0.999f));
            // The gremlin made ahead has lost health, so the bullets' casts hit it.
            Assert.True(gremlin.CurrentHealth < gremlin.MaxHealth);
            game.NoExceptions();
        }
    }

    [Fact]
    public void DeepPocketsFindsAmmoForAnEmptiedGunOnlyNowAndThen()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            // The trait is given through the console for the whole test.
            game.Host.Run("console trait DEEP_POCKETS");
            var log = Combat.CatchLog();
            // Each last round fired with none spare rolls once: it finds a load or says so.
            for (int i = 0; i < 10; i++)
            {
                // Each round wields the pistol with one spare round, and holding fire for 200
                // frames uses everything.
                Combat.Wield(game, Content.Pistol, 1);
                Combat.HoldFire<FL_FXBullet>(game, 200);
            }
            string[] rolls = log.Where(l => l.StartsWith("Deep Pockets")).ToArray();
            // Every roll logs a line starting "Deep Pockets", and a miss logs exactly "Deep
            // Pockets No ammo".
            int found = rolls.Count(l => l != "Deep Pockets No ammo");
            // At least one find, but fewer finds than misses: it happens now and then, not most of
            // the time.
            Assert.True(found > 0 && found < rolls.Length - found, found + " of " + rolls.Length);
            game.NoExceptions();
        }
    }

    [Fact]
    public void DartGunShootsAMovingDartThatPoisonsAndExpiresOnAHit()
    {
        // The robot in the first room's corner, switched off, shot at from across the room.
        using (var game = SecureTug())
        {
            // The robot nearest the arrival is the switched-off one in the first room's corner.
            var robot = Combat.Nearest<SecurityRobotController>().GetComponent<NPCDamageHandler>();
            WalkTo(game, new Vector3(-3f, 0f, 1f));
            Combat.Wield(game, Content.DartGun, 3);
            Face(robot.GetComponent<Collider>().bounds.center);
            game.Host.Frames(1);
            // One frame of fire spawns exactly one dart.
            PoisonProjectile dart = Combat.HoldFire<PoisonProjectile>(game, 1).Single();
            Vector3 start = dart.transform.position;
            game.Host.Frames(6);
            // After 6 frames, a tenth of a second, the dart has moved 4 units, i.e. about 40 units
            // a second.
            Assert.Equal(4f, (dart.transform.position - start).magnitude, 1);

            for (int i = 0; i < 60 && robot.CurrentHealth == 150f; i++) game.Host.Frames(1);
            // The test waits up to a second for the impact. The hit costs 5 of the robot's 150,
            // and a frame later the dart is gone.
            Assert.Equal(145f, robot.CurrentHealth);
            game.Host.Frames(1);
            Assert.True(dart == null);
            // Its poison: 5 more a second, five times.
            game.Host.Frames(60);
            // The poison takes 5 each second: 145 → 140 after one second, and after five ticks in
            // all 145 − 25 = 120.
            Assert.Equal(140f, robot.CurrentHealth);
            game.Host.Frames(300);
            Assert.Equal(120f, robot.CurrentHealth);
            game.NoExceptions();
        }
    }

    [Fact]
    public void RadDartMakesTheNpcItHitsARadiationSource()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            Combat.Wield(game, Content.RadDartGun, 1);
            var gremlin = Combat.Npc<GremlinController>(game, "Gremlin");
            Face(gremlin.GetComponent<Collider>().bounds.center);
            game.Host.Frames(2);
            // One frame of fire shoots exactly one radiation dart at the gremlin ahead.
            Assert.Single(Combat.HoldFire<RadiationProjectile>(game, 1));
            game.Host.Frames(20);
            Assert.Equal(75f, gremlin.GetComponent<NPCDamageHandler>().CurrentHealth);
            // A third of a second later the gremlin carries a radiation damage zone as a child, so
            // it now irradiates what is near it.
            Assert.Equal(vp_DamageInfo.DamageType.Radiation, gremlin.GetComponentInChildren<PeriodicDamageZone>().damageType);
            game.NoExceptions();
        }
    }

    [Fact]
    public void J64_ShieldRisesWhileHeldUsingAmmoAndReflectsShots()
    {
        using (var game = SecureTug())
        {
            // Wield takes any weapon, so the shield can be equipped and given five spare charges
            // regardless of the loadout.
            Combat.Wield(game, MissionPrefabs.Shield, 5);
            var shield = Combat.Player.GetComponentInChildren<FL_FPWeaponShield>();
            int ammo = Events.CurrentWeaponAmmoCount.Get();
            // Facing the first room's turret.
            Face(Combat.Nearest<TurretController>().GetComponent<Collider>().bounds.center);
            Input.Hold("Attack");
            game.Host.Frames(20);
            // Held for a third of a second, the shield is raised and has used one charge.
            Assert.True(shield.shieldMeshObject.activeSelf);
            Assert.Equal(ammo - 1, Events.CurrentWeaponAmmoCount.Get());

            // Switched on by the console, the turret shoots at the player; its shot meets the shield
            // and flies on the way the player looks.
            game.Host.Run("console ALL_TURRETS");
            Projectile shot = null;
            for (int i = 0; i < 180 && shot == null; i++)
            {
                game.Host.Frames(1);
                shot = Object.FindObjectsOfType<Projectile>().FirstOrDefault();
            }
            // The test waits up to half a second for the shot to turn and fly away from the
            // player.
            for (int i = 0; i < 30 && shot != null && Vector3.Dot(shot.transform.forward, shield.transform.forward) < 0f; i++) game.Host.Frames(1);
            Assert.True(shot != null);
            // The reflected shot flies within about 8° of the shield's facing, and the player is
            // still at 500.
            Assert.True(Vector3.Dot(shot.transform.forward, shield.transform.forward) > 0.99f);
            Assert.Equal(500f, Health.CurrentHealth);

            Input.Release("Attack");
            game.Host.Frames(2);
            // On release the shield drops within two frames.
            Assert.False(shield.shieldMeshObject.activeSelf);

            // The last charge still raises the shield for its period.
            while (Events.CurrentWeaponAmmoCount.Get() > 1) Events.DepleteAmmo.Try();
            Input.Hold("Attack");
            game.Host.Frames(20);
            Assert.True(shield.shieldMeshObject.activeSelf);
            // The last charge raises the shield, and the count falls to 0.
            Assert.Equal(0, Events.CurrentWeaponAmmoCount.Get());
            game.NoExceptions();
        }
    }

    [Fact]
    public void J65_RifterTakesAnNpcAwayAndPutsItBackAheadOfThePlayer()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            // Wield equips the rifter whatever the loadout, with two spare.
            Combat.Wield(game, MissionPrefabs.Rifter, 2);
            var rifter = Combat.Player.GetComponentInChildren<WeaponRifter>();
            // A robot ahead, as the console makes one.
            GameObject robot = Combat.Npc<SecurityRobotController>(game, "SecurityRobot").gameObject;

            Face(robot.GetComponent<Collider>().bounds.center);
            game.Host.Frames(1);
            // One frame of fire rifts the robot away: it is switched off and held as the rifter's
            // NPC.
            Combat.HoldFire<RifterRemover>(game, 1);
            Assert.False(robot.activeSelf);
            Assert.Equal(robot.GetComponent<NPCController>(), rifter.riftedNPC);

            // Turned east, the player puts it back five units ahead, on the room's floor.
            Face(new Vector3(10f, 1.6f, -1f));
            // The test waits 40 frames between the two shots before firing again.
            game.Host.Frames(40);
            Combat.HoldFire<RifterRemover>(game, 1);
            Assert.True(robot.activeSelf);
            Assert.Null(rifter.riftedNPC);
            // The robot is back, placed 5 units ahead of the player on the floor, at (5, 1, -1),
            // to three decimals.
            Assert.Equal(0f, Vector3.Distance(new Vector3(5f, 1f, -1f), robot.transform.position), 3);
            game.NoExceptions();
        }
    }

    [Fact]
    public void J66_ThrownMineArmsThenBlowsUpUnderAMovingPlayer()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            // NORMAL difficulty keeps the blast's damage unscaled, at its 100.
            Campaign.instance.difficulty = Campaign.Difficulty.NORMAL;
            Combat.Wield(game, Content.MineThrower, 1);
            // Thrown from the mine thrower at the floor two units east, it sticks there, in reach
            // (1.5) of the player, who stands still while it arms: nothing goes off.
            Face(new Vector3(2f, 0f, -1f));
            game.Host.Frames(1);
            // One frame of fire throws exactly one mine.
            Assert.Single(Combat.HoldFire<MineProjectile>(game, 1));
            // Two and a half seconds let the mine land and arm. The thrown projectile is then
            // replaced by an armed mine stuck to the floor, one to two units east.
            game.Host.Frames(150);
            MineArmed mine = Object.FindObjectsOfType<MineArmed>().Single();
            Assert.Empty(Object.FindObjectsOfType<MineProjectile>());
            Assert.Equal("Floor", mine.transform.parent.name);
            Assert.InRange(mine.transform.position.x, 1f, 2f);

            // A step towards it sets it off.
            WalkTo(game, new Vector3(0.5f, 0f, -1f));
            // Stepping to x = 0.5 sets the mine off. The mine is then either destroyed or switched
            // off, and the explosion sound plays.
            Assert.True(mine == null || !mine.gameObject.activeSelf);
            Assert.True(StarMapHelpers.Posted("Play_Explosion") > 0);
            // 100 damage falling off over the 4 units of the blast, a unit or two away.
            Assert.InRange(Health.CurrentHealth, 500f - 75f, 500f - 25f);
            game.NoExceptions();
        }
    }

    [Fact]
    public void TimedBombBlowsUpAfterItsFuseHurtingOnlyWhatIsNear()
    {
        // No weapon or level of the game delivers timed bombs: one is placed, by a robot placed beside it.
        using (var game = Combat.Boot())
        {
            // The robot is placed one unit from the bomb and the player is far off, so only the
            // robot is near the blast.
            var robot = Combat.Place(game, "SecurityRobot", new Vector3(0f, 1f, 11f)).GetComponent<NPCDamageHandler>();
            Combat.Place(game, "TimedBomb", new Vector3(0f, 1f, 10f));
            game.Host.Frames(170);
            // After 170 frames the fuse is still burning and the robot is untouched.
            Assert.Equal(150f, robot.CurrentHealth);
            game.Host.Frames(20);
            // By 190 frames the bomb has gone off, taking 75 from the robot and nothing from the
            // player.
            Assert.Equal(150f - 75f, robot.CurrentHealth);
            Assert.Equal(500f, Health.CurrentHealth);
            game.NoExceptions();
        }
    }

    [Fact]
    public void OxygenSuckerDrainsThePlayerAndSendsTheOxygenBackToTheShooter()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            // Oxygen is compared in seconds, fraction times duration, so the suck of 10 can be
            // checked directly.
            var oxygen = Combat.Player.GetComponent<OxygenSupply>();
            // A head, as the console makes one in front of the player (its back turned), shot at:
            // it turns on the player, and its shots are oxygen suckers.
            Combat.Wield(game, Content.Pistol, 12);
            GameObject head = Combat.Npc<HeadController>(game, "Head").gameObject;
            // The shot at the head's back turns it on the player, and its reply is an oxygen
            // sucker.
            Combat.HoldFire<FL_FXBullet>(game, 1);
            // The oxygen in seconds is taken after the shot and before any sucker can land.
            float before = oxygen.oxygen * oxygen.defaultTimeSeconds;
            OxygenProjectile back = null;
            // The test polls for up to ten seconds for a projectile carrying oxygen back.
            for (int i = 0; i < 600 && back == null; i++)
            {
                game.Host.Frames(1);
                back = Object.FindObjectsOfType<OxygenProjectile>().FirstOrDefault();
            }

            Assert.NotNull(back);
            Assert.Equal(10f, back.oxygenSeconds, 2);
            Assert.Equal(head, back.targetObject);
            // The returning projectile carries 10 seconds of oxygen back to the head, and the
            // player has at least that much less.
            Assert.True(oxygen.oxygen * oxygen.defaultTimeSeconds <= before - 10f);
            game.NoExceptions();
        }
    }

    [Fact]
    public void ShotsSparkOnTheSurfaceTheyHitAndMinesDoNotStickToGrating()
    {
        // The tug's cargo hold has a grating panel in its floor.
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            // The level places exactly one surface identifier, the grate in the cargo hold's
            // floor.
            Transform grate = Combat.Placed<FL_SurfaceIdentifier>().transform;
            Combat.Wield(game, Content.Pistol, 12);
            // Footsteps across it (a step every one and a half units) ring as grating; a shot at it
            // sparks as grating, not metal.
            WalkTo(game, grate.position + new Vector3(-2f, 0f, 0f));
            // Walking four units across the grate, at a step every unit and a half, lands at least
            // one footstep on it.
            WalkTo(game, grate.position + new Vector3(2f, 0f, 0f));
            Assert.True(StarMapHelpers.Posted("Play_Footstep_Grate") > 0);
            Face(grate.position);
            game.Host.Frames(2);
            Combat.HoldFire<FL_FXBullet>(game, 1);
            Assert.True(StarMapHelpers.Posted("Play_Impact_Grate") > 0);
            // The single shot leaves exactly one spark effect and plays the grate impact sound,
            // not the metal one.
            Assert.Single(Combat.Named("Sparks(Clone)"));
            Assert.False(StarMapHelpers.Posted("Play_Impact_Metal") > 0);

            // A mine that lands on the grate stays loose; one that lands on the floor beside it sticks.
            game.Build(() => MissionPrefabs.Place("Mine", grate.position + new Vector3(0.5f, 0.22f, 0.5f)));
            game.Host.Frames(2);
            Assert.Empty(Object.FindObjectsOfType<MineArmed>());
            game.Build(() => MissionPrefabs.Place("Mine", grate.position + new Vector3(0f, 0f, 3f)));
            game.Host.Frames(2);
            MineArmed stuck = Object.FindObjectsOfType<MineArmed>().Single();
            Assert.Equal("Floor", stuck.transform.parent.name);
            // One on the floor three units away sticks to the floor with its up axis pointing
            // straight up.
            Assert.True(Vector3.Dot(Vector3.up, stuck.transform.up) > 0.999f);
            game.NoExceptions();
        }
    }

    [Fact]
    public void PlayerBumpingIntoAnNpcThatCannotSeeItMakesItSuspicious()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            // Ahead, its back to the player, as the console makes one.
            var robot = Combat.Npc<SecurityRobotController>(game, "SecurityRobot");
            // Alertness starts more than one below what pursuit needs, so what follows is a
            // suspicion, not a chase.
            Assert.True(robot.alertness < PursueState.DEFAULT_ALERT_ENTER - 1);

            Vector3 ahead = robot.transform.position;
            // Walking to half a unit short of the robot's centre makes the player bump into it
            // from behind, and it starts investigating.
            WalkTo(game, new Vector3(ahead.x, 0f, ahead.z - 0.5f));
            Assert.Equal("Investigate", robot.currentState.GetName());
        }
    }

    [Fact]
    public void HackRefusedWithoutEnoughNanobotsOrSkillAndChargedNothing()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            var door = Find<Door>("CrewDoor");
            door.setIsLocked(true);
            // Exactly one merit, fewer than a hack costs.
            Combat.GiveMerits(1 - Combat.Merits);
            HackPanelButton button = door.GetComponentInChildren<HackPanelButton>();
            // The hack panel already reports the interaction as not possible. Hacking anyway plays
            // the failure sound and charges nothing.
            Assert.Equal(InteractInfo.INTERACT_TYPE.NOT_POSSIBLE, button.getInteractInfo(Events).interactType);
            Combat.Hack(game, door.gameObject);
            Assert.Equal(1, Combat.Merits);
            Assert.True(StarMapHelpers.Posted("Play_Hack_Failure") > 0);

            Combat.GiveMerits(5);
            // With the player's hack skill spoofed to 0 the panel reads "Unskilled", even though 6
            // merits are now enough.
            Events.SpoofHackSkill.Send(0);
            Assert.Equal("Unskilled", button.getInteractInfo(Events).interactText);
            Combat.Hack(game, door.gameObject);
            // The unskilled attempt charges nothing either, and 80 frames later the door is still
            // locked.
            Assert.Equal(6, Combat.Merits);
            game.Host.Frames(80);
            Assert.True(door.getIsLocked());
        }
    }

    [Fact]
    public void LockedDoorsRefuseTheirPanelsAndOnlyOrdinaryOnesUnlockForOpeners()
    {
        // The cold open's cryo door (east of where the player wakes) and secure door (west), locked.
        using (var game = NewGame())
        {
            var door = Find<Door>("CryoDoor");
            var secure = Find<Door>("SecureDoor");
            door.setIsLocked(true);
            secure.setIsLocked(true);
            DoorPanel panel = door.GetComponentsInChildren<DoorPanel>().First(p => p.name == "PanelFront");
            // A locked door's panel reads "Locked". Using it leaves the door locked and plays the
            // can't-open sound.
            Assert.Equal("Locked", panel.getInteractInfo(Events).interactText);
            Use(game, panel);
            Assert.True(door.getIsLocked());
            Assert.True(StarMapHelpers.Posted("Play_Door_Cant_Open") > 0);

            // No opener of the game unlocks doors (its NPCs open only unlocked ones): a body that
            // does comes between the two, near enough to both, then goes.
            GameObject keyholder = null;
            game.Build(() =>
            {
                // A body with an opener that unlocks doors is built in a single step, and placed
                // 20 units away so it touches neither door at first.
                keyholder = new GameObject("Keyholder");
                keyholder.transform.position = new Vector3(0f, 1f, -20f);
                // The 2.5-unit sphere is large enough to reach the cryo door from the origin.
                keyholder.AddComponent<SphereCollider>().radius = 2.5f;
                // A kinematic rigidbody lets the sphere's collider register overlaps while it is
                // moved by hand.
                keyholder.AddComponent<Rigidbody>().isKinematic = true;
                keyholder.AddComponent<DoorOpener>().unlocksDoors = true;
            });
            game.Host.Frames(1);
            // At the origin the body reaches the cryo door, which opens. The secure door stays
            // locked, since the opener unlocks only ordinary doors.
            keyholder.transform.position = new Vector3(0f, 1f, 0f);
            game.Host.Frames(2);
            Assert.Equal(Door.State.OPEN, door.state);
            Assert.True(secure.getIsLocked());

            keyholder.transform.position = new Vector3(0f, 1f, -20f);
            game.Host.Frames(1);
            // Once the body moves away, the door closes again.
            Assert.Equal(Door.State.CLOSED, door.state);
        }
    }

    [Fact]
    public void LockedContainerRefusesUntilHackedAndNoContainerOpensWithoutPower()
    {
        // The lab with a lens (its featured part) and a progress part among its loot: the module
        // state locks the locker that holds the second. The console cuts its power and restores it.
        using (var game = Combat.Board(() => Location(LevelContent.LabScene, null, 0, Content.Lens, Content.ProgressParts[0][0])))
        {
            // The module state locks exactly one locker, the one holding the progress part.
            Container locker = Container.all.Single(c => c.getIsLocked());
            // The locker's nanobots are counted before it is opened. After the hack has spent the
            // player's 2, they are all the merits expected.
            int nanobots = locker.GetComponent<vp_Inventory>().GetUnitCount(Content.Nanobot);
            ContainerButton button = locker.GetComponentInChildren<ContainerButton>();
            Combat.Player.GetComponent<Stats>().baseCritChance = 0f;
            Combat.GiveMerits(2 - Combat.Merits);

            Use(game, button);
            Assert.True(locker.getIsLocked());
            // Using the locked locker plays the locked container's failure sound and leaves it
            // locked.
            Assert.True(StarMapHelpers.Posted("Play_Container_Open_Fail_Locked_Default") > 0);
            Combat.Hack(game, locker.gameObject);
            game.Host.Frames(80);
            // The hack only unlocks the locker; it is left closed.
            Assert.Equal(Container.State.CLOSED, locker.state);

            game.Host.Run("console power");
            Use(game, button);
            // With the power cut, the button reads "No power" and the locker stays shut.
            Assert.Equal("No power", button.getInteractInfo(Events).interactText);
            // The console's power command toggles, so running it a second time restores power.
            game.Host.Run("console power");
            Use(game, button);
            // The hack took the two nanobots; the locker's contents come to the player.
            Assert.Equal(nanobots, Combat.Merits);
            Assert.Contains(Content.ProgressParts[0][0], Inventory.missionInventory);
        }
    }

    [Fact]
    public void EmptyOxygenChokesThePlayerOnlyAfterTheGracePeriod()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            Campaign.instance.difficulty = Campaign.Difficulty.NORMAL;
            var oxygen = Combat.Player.GetComponent<OxygenSupply>();
            // Half a second of oxygen left, so the tank is empty after the next second.
            oxygen.oxygen = 0.5f / oxygen.defaultTimeSeconds;
            game.Host.Frames(60);
            Assert.True(oxygen.isEmpty());
            Assert.Equal("Critical", AkSoundEngine.states["O2"]);
            // Nine more seconds pass with no harm while the oxygen state reads "Critical".
            game.Host.Frames(9 * 60);
            Assert.Equal(500f, Health.CurrentHealth);
            game.Host.Frames(3 * 60);
            // Within three more seconds choking starts: 3 health lost and the state reads
            // "Choking".
            Assert.Equal(500f - 3f, Health.CurrentHealth);
            Assert.Equal("Choking", AkSoundEngine.states["O2"]);
        }
    }

    [Fact]
    public void OxygenDrainedToNothingChokesThePlayerOnlyAfterTheGracePeriod()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            Campaign.instance.difficulty = Campaign.Difficulty.NORMAL;
            var oxygen = Combat.Player.GetComponent<OxygenSupply>();
            // Five seconds of oxygen, then drained by 10: the drain empties the tank rather than
            // going below zero.
            oxygen.oxygen = 5f / oxygen.defaultTimeSeconds;
            oxygen.drain(10f, oxygen.transform);
            game.Host.Frames(60);
            Assert.True(oxygen.isEmpty());
            // A second after the drain, the grace period still holds, so there is no damage yet.
            Assert.Equal(500f, Health.CurrentHealth);
            Assert.Equal("Critical", AkSoundEngine.states["O2"]);
        }
    }

    [Fact]
    public void HackedHealthTerminalGivesExtraHealthOnlyOnce()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            GameObject go = Combat.Placed<HealthTerminal>().gameObject;
            Combat.Player.GetComponent<Stats>().baseCritChance = 0f;
            Combat.GiveMerits(10 - Combat.Merits);
            // Hacking at full health adds the depth's whole pool on top of it: 500 + 200 = 700.
            Combat.Hack(game, go);
            game.Host.Frames(80);
            // The depth's whole amount (200) on top of full health.
            Assert.Equal(500f + 200f, Health.CurrentHealth);
            Combat.Hack(game, go);
            // Only one hack is charged over both attempts: 10 → 8, since the second hack of the
            // terminal is refused.
            Assert.Equal(8, Combat.Merits);
        }
    }

    [Fact]
    public void BuyTerminalCanBeHackedOnlyWhenSoldOutAndThenRestocksOnce()
    {
        using (var game = Combat.Board(LevelContent.DerelictScene))
        {
            var terminal = Combat.Placed<BuyTerminal>();
            GameObject go = terminal.gameObject;
            Combat.Player.GetComponent<Stats>().baseCritChance = 0f;
            Combat.GiveMerits(20 - Combat.Merits);
            // Hacking a terminal that still has stock is refused, and nothing is charged.
            Combat.Hack(game, go);
            // Three presses of button 0 at 2 each sell the terminal out: 20 → 14.
            for (int i = 0; i < 3; i++) Combat.Press(game, go, 0);
            Assert.Equal(0, terminal.usesRemaining);
            game.Host.Frames(1);
            // A fourth press is refused and charges nothing, so merits stay at 14.
            Combat.Press(game, go, 0);
            Assert.Equal(14, Combat.Merits);

            // Sold out, the hack goes through: it charges 2 and restocks three uses.
            Combat.Hack(game, go);
            game.Host.Frames(80);
            Assert.Equal(3, terminal.usesRemaining);
            Combat.Press(game, go, 0);
            // One more purchase brings the total to 14 − 2 − 2 = 10, and the terminal is left with
            // two uses.
            Assert.Equal(10, Combat.Merits);
        }
    }
}
