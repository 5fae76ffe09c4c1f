// The rules and error paths the mission jobs rest on, grouped by what they belong to: hack
// weights, loot estimates and the PAL's slots, the cold open, the mission's end, the level's
// generation and loot, the guide, the HUD, the Void Ark and the level scripts.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static ShipTestHelpers;
using static ThePlayer;

/// <summary>
/// The unqualified helpers used throughout, such as Location, Board, BoardAndPlay, Enter, Use,
/// Seconds, Prompt and Hud, come from the static imports of ShipTestHelpers and ThePlayer. Most
/// tests boot a fresh game, place a location, board it and then act in the level.
/// </summary>
public class MissionRuleTests
{
    // ---- Hack weights, loot estimates and the PAL's slots ----

    [Fact]
    public void Level_ClosetHackPanelsTakeTheDepthsHackWeight()
    {
        // The closet is built as an asset with a NORMAL hack panel and placed in a random-prefab
        // slot whose listed weight is 0. The slot still gets an instance because
        // modifyInstantiateRandomWeight swaps the closet's weight for the depth table's. That is
        // normalHackWeightByDepth at index 0 for the normal panel, and hardHackWeightByDepth once
        // the same panel is made HARD.
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            GameObject closet = EngineLoop.Asset(() =>
            {
                var go = new GameObject("Closet");
                HackPanel panel = go.AddComponent<HackPanel>();
                panel.hackClass = HackPanel.HackClass.CLOSET;
                panel.hackDifficulty = HackPanel.HackDifficulty.NORMAL;
                return go;
            });
            // The closet's own weight is nothing; the depth's weight for a normal hack picks it.
            InstantiateRandomPrefab slot = null;
            game.Build(() =>
            {
                slot = new GameObject("ClosetSlot").AddComponent<InstantiateRandomPrefab>();
                slot.prefabs.Add(new InstantiateRandomPrefab.PrefabOption { prefab = closet, weight = 0f });
            });
            Assert.NotNull(slot.instance);
            Assert.Equal(Campaign.instance.normalHackWeightByDepth[0], Campaign.instance.modifyInstantiateRandomWeight(slot.prefabs[0]));
            closet.GetComponent<HackPanel>().hackDifficulty = HackPanel.HackDifficulty.HARD;
            Assert.Equal(Campaign.instance.hardHackWeightByDepth[0], Campaign.instance.modifyInstantiateRandomWeight(slot.prefabs[0]));
        }
    }

    [Fact]
    public void Level_LootEstimatesScaleAmmoAsOnEasyWhateverTheDifficulty()
    {
        // The difficulty is Hard, yet the ammo estimates use the EASY multiplier. Each bound is
        // the instance count times the rounded count per instance. For example, with 3 instances
        // of 4 and a multiplier of 1.5, the maximum is 3 × round(6) = 18.
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Campaign.instance.difficulty = Campaign.Difficulty.HARD;
            float easy = Campaign.instance.difficultyAmmoCountMultipliers[(int)Campaign.Difficulty.EASY];
            var bullets = new Module.LootTableEntry { unitType = Content.PistolBullet, frequency = LootDropRates.Frequency.Plentiful };
            LootDropRates.DropRate rate = LootDropRates.getInstance().getDropRate(Content.PistolBullet, LootDropRates.Frequency.Plentiful, 0);
            // The minimum takes minInstances and minCountPerInstance in the same way. Food is not
            // ammo and gives its own maximum of 2 at depth 0.
            Assert.Equal(rate.maxInstances * Mathf.RoundToInt(rate.maxCountPerInstance * easy), bullets.getMaxPossible(0));
            Assert.Equal(rate.minInstances * Mathf.RoundToInt(rate.minCountPerInstance * easy), bullets.getMinPossible(0));
            // Not ammo: the rate's own counts.
            var food = new Module.LootTableEntry { unitType = Content.Food, frequency = LootDropRates.Frequency.Plentiful };
            Assert.Equal(2, food.getMaxPossible(0));
        }
    }

    [Fact]
    public void VoidArk_ThePALHandsBackTheSlotsSelectedOnThawOnlyForOwnedItems()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // Loading the Void Ark clears all three slots to -1, including the first slot's
            // earlier choice. Once the introduction has been quieted and the PAL used, only the
            // second slot comes back, at index 0.
            EquipmentSlots slots = PlayerPersistence.instance.GetComponent<EquipmentSlots>();
            slots.slots[0].selectedIndex = 1; // the shotgun, not built yet
            StartMenuHelpers.Load(game, ShipScenes.VoidArk);
            Assert.Equal(new[] { -1, -1, -1 }, slots.slots.Select(s => s.selectedIndex));
            // Walking up to the PAL plays its introduction; it answers once that is over.
            Enter(game, "PALPromptZone");
            StarMapHelpers.Quiet(game);
            Use(game, Find<FL_Interactable>("PALButton"));
            Assert.Equal(new[] { -1, 0, -1 }, slots.slots.Select(s => s.selectedIndex));
        }
    }

    // ---- The cold open ----

    [Fact]
    public void ColdOpen_ZonesWaitForTheOpeningAndTheDangerForTheContainer()
    {
        // The zones below are entered out of order. The danger zone must not move the phase to
        // Danger_1, and the exit zone must not show its prompt.
        using (GameBoot game = NewGame())
        {
            var mission = (ColdOpenMission)Mission.instance;
            // Walked into while the opening counts down, the door's zone gives no hint.
            Enter(game, "OpenPromptZone");
            Assert.Null(Prompt);
            Seconds(game, 1.1f);
            // Before the container, the danger zone further on is passed over...
            Enter(game, "DangerPromptZone");
            // The phase is passed as the message, so a failure reports where the mission stood.
            Assert.True(mission.currentPhase < ColdOpenMission.Phase.Danger_1, mission.currentPhase.ToString());
            // ... and the exit's hint (after the container, until the secure door is used) too.
            Enter(game, "ExitPromptZone");
            Assert.NotEqual(I2.Loc.ScriptLocalization.Get("Mission/ExitPrompt"), Prompt);
        }
    }

    [Fact]
    public void ColdOpen_AHintIsClearedOnlyByWhatItAskedFor()
    {
        // The door hint shows first and is then replaced by the unlock hint. Using the cryo door's
        // panel clears only the door hint, so the unlock hint stays. The map hint takes over 6.1
        // seconds after its zone is entered, and pressing Map clears it, leaving no prompt.
        using (GameBoot game = NewGame())
        {
            Seconds(game, 1.1f);
            Enter(game, "OpenPromptZone");
            string open = Prompt;
            Assert.NotNull(open);
            Enter(game, "UnlockPromptZone");
            string unlock = Prompt;
            Assert.NotEqual(open, unlock);
            // Using a door clears the door hint, which is no longer the one showing.
            Use(game, Find<Door>("CryoDoor").GetComponentInChildren<DoorPanel>());
            Assert.Equal(unlock, Prompt);
            // The map hint goes when the map is opened.
            Enter(game, "MapPromptZone");
            Seconds(game, 6.1f);
            Assert.NotEqual(unlock, Prompt);
            game.Host.Press("Map");
            Assert.Null(Prompt);
        }
    }

    [Fact]
    public void ColdOpen_ABriefingDueAfterTheNextZoneIsReachedDoesNotWindTheMissionBack()
    {
        // The map zone and the combat warning zone are entered back to back, so the phase is
        // already CombatWarning when the briefing falls due 6.1 seconds later. The phase must stay
        // there, and nothing may throw.
        using (GameBoot game = NewGame())
        {
            var mission = (ColdOpenMission)Mission.instance;
            Seconds(game, 1.1f);
            Enter(game, "MapPromptZone");
            Enter(game, "CombatWarningPromptZone");
            Assert.Equal(ColdOpenMission.Phase.CombatWarning, mission.currentPhase);
            Seconds(game, 6.1f);
            Assert.Equal(ColdOpenMission.Phase.CombatWarning, mission.currentPhase);
            game.NoExceptions();
        }
    }

    // ---- The mission's end ----

    [Fact]
    public void Mission_DyingOnAShipEndsTheMissionAndMovesTheCampaignOnLater()
    {
        // A single pirate on the ship kills the player with 10000 bullet damage. Within a second,
        // the level_end analytics event reports DIED and the mission inventory, seeded with a
        // teapot, is emptied. The move to the flow does not come at once: UntilFlow is false for 0
        // and true for 3, and the campaign is then respawning.
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Location(MissionPrefabs.Get("Pirate"), 1);
            BoardAndPlay(game);
            Inventory.TryGiveUnits(Content.Teapot, 1);
            Assert.NotEmpty(Inventory.missionInventory);
            PirateController pirate = Object.FindObjectOfType<PirateController>();
            PlayerPersistence.instance.GetComponent<FL_PlayerDamageHandler>().Damage(new vp_DamageInfo(10000f, pirate.transform, vp_DamageInfo.DamageType.Bullet));
            Seconds(game, 1f);
            Assert.Contains(game.Log, l => l.StartsWith("Analytics event level_end") && l.Contains("reason=DIED"));
            Assert.Empty(Inventory.missionInventory);
            Assert.False(UntilFlow(game, 0f));
            Assert.True(UntilFlow(game, 3f));
            Assert.True(Campaign.instance.respawning);
        }
    }

    [Fact]
    public void Mission_KillsCountUnderTheEnemysKindWhetherCopiedOrPlaced()
    {
        // One copy of the pirate prefab is named first with Unity's (Clone) suffix and then
        // without it. Both kills land on one key, heavy_ogre_killed, so its count is 2. That key
        // is the name lowercased, with spaces as underscores and _killed added.
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            var stats = new Mission.Stats();
            GameObject copy = Object.Instantiate(MissionPrefabs.Get("Pirate"));
            copy.name = "Heavy Ogre(Clone)";
            stats.onEnemyKilled(copy.GetComponent<NPCController>());
            copy.name = "Heavy Ogre";
            stats.onEnemyKilled(copy.GetComponent<NPCController>());
            Assert.Equal(2, stats.enemiesKilled["heavy_ogre_killed"]);
        }
    }

    // ---- The level: its generation and loot ----

    [Fact]
    public void Level_AConsoleSeedServesTheNextLevelOnly()
    {
        // The console seed of 42 is used by the next generated level. levelSeed is back at -1
        // afterwards, so a later level does not get it too.
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            game.Host.Run("console setseed 42");
            Location();
            Board(game);
            Assert.Equal(42, LevelGenerator.getCurrent().seed);
            Assert.Equal(-1, ConsoleCommands.levelSeed);
        }
    }

    [Fact]
    public void Level_EnemiesBeyondTheSpawnPointsAreLeftOutWithAWarning()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // The location asks for one pirate more than the modules' enemy points hold. At three
            // points per module, the modules take 3 × DerelictModules.Length pirates, and the
            // extra one is logged as lacking spawn points.
            LevelInstance level = Location(MissionPrefabs.Get("Pirate"), 3 * LevelContent.DerelictModules.Length + 1);
            // Pirates followed the pod: their raiders' spawner has a point of its own.
            level.pirateSpawnerCount = 1;
            level.pirateSpawnerPrefab = "PirateSpawner";
            Board(game);
            // Three enemy points a module.
            Assert.Equal(3 * LevelContent.DerelictModules.Length, Object.FindObjectsOfType<PirateController>().Length);
            Assert.Contains(game.Log, l => l.Contains("could not find spawn points for 1x Pirate"));
            Assert.DoesNotContain(game.Log, l => l.Contains("x PirateSpawner"));
            Assert.Single(Object.FindObjectsOfType<NPCSpawner>(), s => s.name.StartsWith("PirateSpawner"));
        }
    }

    [Fact]
    public void Level_AnInfestedShipsEnemySpawnerSpawnsSoonWithSparks()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // Infestation mode plus addSpawnersToLevelInstance at the first depth gives the level
            // exactly one spawner, checked before boarding.
            Campaign campaign = Campaign.instance;
            campaign.setMode(campaign.getModeByName("Infestation"));
            LevelInstance level = Location(MapContent.Gremlin, 1);
            campaign.addSpawnersToLevelInstance(campaign.depths[0], level);
            Assert.Equal(1, level.spawnerCount);
            BoardAndPlay(game);
            game.Host.Run("console god");
            Assert.Single(Object.FindObjectsOfType<NPCSpawner>(), s => s.name.StartsWith("NPCSpawner"));
            int npcs = NPCController.all.Count;

            // The first gremlin comes 5 seconds and 10 to 15 more after boarding (half a second
            // of sparks first), not 20 and 30 to 60.
            Seconds(game, 14f);
            // From the timing above, the first gremlin arrives between 5 + 10 + 0.5 = 15.5 and 5 +
            // 15 + 0.5 = 20.5 seconds. So none is there at 14 seconds, and one has arrived by 21.
            // The longer timing would bring none before 50.
            Assert.Equal(npcs, NPCController.all.Count);
            Seconds(game, 7f);
            Assert.Equal(npcs + 1, NPCController.all.Count);
            // Exactly one spark sound has been posted for that spawn.
            Assert.Equal(1, StarMapHelpers.Posted("Play_NPC_Spawn_Sparks"));
        }
    }

    [Fact]
    public void Level_AStevFriendMeetsTheFarExitTooAndABiscuitScroungerFindsABiscuitInTheBreakroom()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // The trait commands run before the location is placed, so the level is generated with
            // both traits. It has two exit buttons, and in the Breakroom a container holding
            // exactly one biscuit.
            game.Host.Run("console trait");
            game.Host.Run("console trait BISCUIT_SCROUNGER");
            game.Host.Run("console trait STEV_FRIEND");
            Location(LevelContent.FreighterScene);
            BoardAndPlay(game);
            Assert.Equal(2, Object.FindObjectsOfType<ExitButton>().Length);
            Module breakroom = Object.FindObjectsOfType<Module>().Single(m => m.moduleName == "Breakroom");
            Assert.Contains(breakroom.GetComponentsInChildren<Container>(), c => c.GetComponent<vp_Inventory>().GetUnitCount(Content.Biscuit) == 1);
        }
    }

    [Fact]
    public void Level_TheLabsExitIsInItsAirlockByTheArrivalOrWithAnAltExitInTheFarOne()
    {
        // Each layout runs in its own fresh boot. The ShipEntry airlocks are ordered by x. The
        // single exit must lie within 5 units of the lower-x airlock by default, and of the other
        // one when ALT_EXIT is set.
        foreach (bool alternative in new[] { false, true })
            using (GameBoot game = StartMenuHelpers.Boot())
            {
                LevelInstance lab = Location(LevelContent.LabScene);
                if (alternative) lab.setTraitTag(ShipTrait.Tag.ALT_EXIT);
                BoardAndPlay(game);
                Module airlock = Object.FindObjectsOfType<Module>().Where(m => m.moduleName == "ShipEntry").OrderBy(m => m.transform.position.x).ElementAt(alternative ? 1 : 0);
                Assert.InRange(Object.FindObjectsOfType<ExitButton>().Single().transform.position.x - airlock.transform.position.x, -5f, 5f);
            }
    }

    [Fact]
    public void Level_UnknownSummariesAndDropsFallBack()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // An unknown ship name still returns a summary, one with no scene, and logs that it
            // was not found.
            LevelSummary missing = LevelSummaryCollection.getSummary("NoSuchShip");
            Assert.Null(missing.scene);
            Assert.Contains(game.Log, l => l.Contains("LevelSummary not found: NoSuchShip"));
            // No level drops a STEV key: the player's inventory knows it.
            Assert.Same(Content.STEVKey, LevelSummaryCollection.getDrop("STEVKey"));
        }
    }

    [Fact]
    public void Level_DropRatesFollowDifficultyDepthAndCertainty()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // On Hard, the normal food rate at depth 2 is the very object held in
            // difficultyNormalFoodDropRate for Hard. A depth of 99 gets the same object as the
            // last depth. Asking for a certain drop returns a rate with chance 1 while the table's
            // own rate stays below 1. A frequency with no entry, Plentiful for lenses, returns
            // null.
            LootDropRates rates = LootDropRates.getInstance();
            Campaign.instance.difficulty = Campaign.Difficulty.HARD;
            Assert.Same(Campaign.instance.difficultyNormalFoodDropRate[(int)Campaign.Difficulty.HARD], rates.getDropRate(Content.Food, LootDropRates.Frequency.Normal, 2));
            // Depths past the table take its last; a certain drop is a copy, the table keeps its chance.
            Assert.Same(rates.getDropRate(Content.Lens, LootDropRates.Frequency.Normal, LevelContent.Depths - 1), rates.getDropRate(Content.Lens, LootDropRates.Frequency.Normal, 99));
            LootDropRates.DropRate certain = rates.getDropRate(Content.Lens, LootDropRates.Frequency.Normal, 0, true);
            Assert.Equal(1f, certain.chance);
            Assert.True(rates.getDropRate(Content.Lens, LootDropRates.Frequency.Normal, 0).chance < 1f);
            Assert.Null(rates.getDropRate(Content.Lens, LootDropRates.Frequency.Plentiful, 0));
        }
    }

    [Fact]
    public void Level_AnAmmoUpgradeStocksTheModuleItNames()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // The six first-level ammo upgrades are crafted through the campaign's Upgrades before
            // any level is planned or boarded.
            Upgrades upgrades = Campaign.instance.getUpgrades();
            foreach (string upgrade in new[] { "ShotgunAmmo_L1", "GrenadeThrowerAmmo_L1", "DartGunAmmo_L1", "TeleporterAmmo_L1", "ZapperAmmo_L1", "RadDartGunAmmo_L1" })
                upgrades.craft(upgrades.findUpgrade(upgrade), PlayerPersistence.instance, Campaign.instance);
            // The freighter as a level instance plans it: rad darts in its bomb bay, power packs in
            // its powerplant.
            var freighter = new LevelInstance(LevelSummaryCollection.getSummary(LevelContent.FreighterScene), 0);
            freighter.moduleStates = Module.generateStates(freighter, 0, freighter.majorParts);
            // Planned finds the module's key by name in the summary, then totals the unit's
            // planned count across that module's container states. It compares unit names, because
            // the plan stores each type by name.
            int Planned(string module, vp_UnitType unit) => freighter.moduleStates[freighter.getSummary().moduleSummaries.Single(m => m.Value.name == module).Key]
                .containerStates.SelectMany(c => c.contents).Where(i => i.unitType == unit.name).Sum(i => i.count);
            Assert.True(Planned("Bomb", Content.RadDart) > 0);
            Assert.True(Planned("Powerplant", Content.PowerPack) > 0);

            // Aboard the tug: shells in the surgery, grenades in the detention block, darts in the
            // cabins, teleporter charges in the ion engine.
            Location();
            BoardAndPlay(game);
            // Held counts what the named module's containers actually hold once aboard.
            int Held(string module, vp_UnitType unit) => Object.FindObjectsOfType<Module>().Single(m => m.moduleName == module)
                .GetComponentsInChildren<Container>().Sum(c => c.GetComponent<vp_Inventory>().GetUnitCount(unit));
            Assert.True(Held("Surgery", Content.ShotgunShell) > 0);
            Assert.True(Held("Detention", Content.Grenade) > 0);
            Assert.True(Held("Cabins", Content.PoisonDart) > 0);
            Assert.True(Held("Ion Engine", Content.TeleporterCharge) > 0);
            game.NoExceptions();
        }
    }

    [Fact]
    public void Level_NanoProbesAndAJanitorsCacheStockNanobotsInTheModulesTheyName()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // The freighter is placed with both traits, and then the Probe Bay and the Janitorial
            // module must each hold nanobots, with nothing thrown.
            Ship(LevelContent.FreighterScene, null, 0, ShipTrait.Tag.NANO_PROBES, ShipTrait.Tag.JANITOR_CACHE);
            BoardAndPlay(game);
            int Held(string module) => Object.FindObjectsOfType<Module>().Single(m => m.moduleName == module)
                .GetComponentsInChildren<Container>().Sum(c => c.GetComponent<vp_Inventory>().GetUnitCount(Content.Nanobot));
            Assert.True(Held("Probe Bay") > 0);
            Assert.True(Held("Janitorial") > 0);
            game.NoExceptions();
        }
    }

    [Fact]
    public void Level_AnAmmoCacheLiesInOneContainerMarkedAsACache()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            LevelInstance level = Ship(LevelContent.FreighterScene, null, 0, ShipTrait.Tag.AMMO_CACHE);
            BoardAndPlay(game);
            // Assert.Single with a predicate fails unless exactly one container state has cache
            // items. Each of that container's cache items must resolve to an AmmoItem drop.
            LevelInstance.ContainerState cache = Assert.Single(level.moduleStates.Values.SelectMany(m => m.containerStates), c => c.contents.Any(i => i.isCache));
            Assert.All(cache.contents.Where(i => i.isCache), i => Assert.IsAssignableFrom<AmmoItem>(LevelSummaryCollection.getDrop(i.unitType)));
            game.NoExceptions();
        }
    }

    [Fact]
    public void Level_AnAmmoCacheIsLeftOutWhenTheWeaponRestrictionLeavesNoAmmoUsable()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // The FOON restriction is set and the upgrades are reinitialised before the ship is
            // placed. The level still loads, as the active scene shows, but no container holds a
            // cache.
            Campaign.instance.weaponRestriction = Campaign.WeaponRestriction.FOON;
            Campaign.instance.getUpgrades().init();
            LevelInstance level = Ship(LevelContent.FreighterScene, null, 0, ShipTrait.Tag.AMMO_CACHE);
            BoardAndPlay(game);
            Assert.Equal(LevelContent.FreighterScene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.DoesNotContain(level.moduleStates.Values.SelectMany(m => m.containerStates), c => c.contents.Any(i => i.isCache));
            game.NoExceptions();
        }
    }

    [Fact]
    public void Level_LockedContentsGatherInOneLockedContainer()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Location();
            BoardAndPlay(game);
            Module cargo = Object.FindObjectsOfType<Module>().First(m => m.moduleName == "Cargo");
            // The cargo containers are emptied first, so the plan below is all they hold.
            foreach (Container c in cargo.GetComponentsInChildren<Container>()) c.removeItems();
            LevelInstance.ContainerState Holding(vp_UnitType type, bool locked) => new LevelInstance.ContainerState
            {
                locked = locked, contents = new List<LevelInstance.ContainerItem> { new LevelInstance.ContainerItem { unitType = type.name, count = 1 } },
            };
            // Two locked states and one unlocked state are handed in. The locked contents, a lens
            // and a battery, end up together in a single locked container.
            cargo.populateContainers(new LevelInstance.ModuleState
            {
                containerStates = new List<LevelInstance.ContainerState> { Holding(Content.Lens, true), Holding(Content.Battery, true), Holding(Content.Scrap, false) },
            });
            Container[] locked = cargo.GetComponentsInChildren<Container>().Where(c => c.getIsLocked()).ToArray();
            Container box = Assert.Single(locked);
            Assert.Equal(1, box.GetComponent<vp_Inventory>().GetUnitCount(Content.Lens));
            Assert.Equal(1, box.GetComponent<vp_Inventory>().GetUnitCount(Content.Battery));
            // The locked one refuses to open.
            Use(game, box.GetComponentInChildren<ContainerButton>());
            Assert.True(box.getIsLocked());
            Assert.False(box.getIsOpen());
        }
    }

    // ---- The guide ----

    [Fact]
    public void Guide_LinesAboutOxygenAndPiratesPlayOnce()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // With the Sentinels flag set, the first half-oxygen event sets LowOxygen and starts a
            // line. Once the dialogue is quieted, the same event a second time starts nothing.
            CampaignDialog.setFlag("Sentinels");
            Location();
            BoardAndPlay(game);
            Mission.instance.onOxygenState(OxygenSupply.STATE.HALF);
            Assert.True(CampaignDialog.isFlagSet("LowOxygen"));
            Assert.True(DialogManager.instance.isBusy());
            StarMapHelpers.Quiet(game);
            Mission.instance.onOxygenState(OxygenSupply.STATE.HALF);
            Assert.False(DialogManager.instance.isBusy());
        }
    }

    // ---- The HUD ----

    [Fact]
    public void HUD_LogLinesComeInTurnAndTheOldestGivesWayWhenTheBoxesRunOut()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Location();
            BoardAndPlay(game);
            FL_NewHUD hud = Hud;
            // Five log lines are sent at once and appear in turn: only the first after two frames,
            // the second by 0.6 seconds. About 2.4 seconds after boarding, the fifth has taken the
            // first one's box.
            for (int i = 0; i < 5; i++) Events.LogMessage.Send(new FL_NewHUD.LogInfo("Salvaged", "Item" + i));
            game.Host.Frames(2);
            Assert.Equal(new[] { "ITEM0" }, Shown(hud));
            Seconds(game, 0.6f);
            Assert.Equal(new[] { "ITEM0", "ITEM1" }, Shown(hud));
            Seconds(game, 1.8f);
            // Four boxes: the fifth line takes the box of the first, still within its time.
            Assert.Equal(new[] { "ITEM1", "ITEM2", "ITEM3", "ITEM4" }, Shown(hud).OrderBy(t => t));
        }
    }

    [Fact]
    public void HUD_ADownloadedMapOpensAsTheMapMachine()
    {
        using (GameBoot game = NewGame())
        {
            // Using a terminal in the cold open downloads the map: HasFullMap is set and the phase
            // moves to Supply_Delay. Map then opens the HUD in its map machine mode.
            Use(game, Object.FindObjectOfType<TerminalButton>());
            Assert.True(Events.HasFullMap.Get());
            Assert.Equal(ColdOpenMission.Phase.Supply_Delay, ((ColdOpenMission)Mission.instance).currentPhase);
            game.Host.Press("Map");
            Assert.Equal(FL_NewHUD.MODE.MODE_MAP_MACHINE, Hud.getMode());
        }
    }

    [Fact]
    public void HUD_ADeathWithAHeartStarterShowsItBeingAppliedOverTheScreenUntilTheRevival()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Location();
            BoardAndPlay(game);
            // With a heart starter given and the player killed, the first wait shows the
            // [PreResurrect] art and the applying text. After the second wait, the player is alive
            // and the art is gone.
            game.Host.Run("console heart");
            game.Host.Run("console die");
            game.Host.Run("wait 200");
            Assert.Contains(game.Host.Shown(), t => t.text == "[PreResurrect]");
            Assert.True(StartMenuHelpers.Shows(game, "Applying heart starter"));
            game.Host.Run("wait 200");
            Assert.False(Events.Dead.Active);
            Assert.DoesNotContain(game.Host.Shown(), t => t.text == "[PreResurrect]");
        }
    }

    [Fact]
    public void HUD_TheConsolesToggleHidesTheHUDWithItsCamera()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Location();
            BoardAndPlay(game);
            Assert.True(StartMenuHelpers.Shows(game, "PISTOL"));
            // The HUD's PISTOL label is the check. After the toggle and one wait step, the label
            // is no longer shown.
            game.Host.Run("console togglehud");
            game.Host.Run("wait 1");
            Assert.False(StartMenuHelpers.Shows(game, "PISTOL"));
        }
    }

    [Fact]
    public void HUD_TheShipMapShowsThePopupOfTheIconUnderThePointerAndNoneElsewhere()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Location();
            Board(game);
            // Popup points at a screen position, lets one frame pass and returns the popup's text,
            // or null when no popup is active. Icon finds an icon by its art's bracketed name, and
            // the point 960, 200 holds no icon.
            string Popup(Vector2 at)
            {
                game.Host.Point(at.x, at.y);
                game.Host.Frames(1);
                return Hud.mapPopup.activeSelf ? Hud.mapPopup.GetComponentInChildren<UnityEngine.UI.Text>().text : null;
            }
            Vector2 Icon(string art) => game.Host.Shown().First(t => t.text == "[" + art + "]").point;
            Assert.Equal("Exit: back to the STEV", Popup(Icon("Exit")));
            Assert.Equal("Locker: may hold loot", Popup(Icon("Locker")));
            Assert.Null(Popup(new Vector2(960f, 200f)));
        }
    }

    [Fact]
    public void HUD_ATraitGivenBetweenMissionsGradesTheViewTheCloneBoardsWith()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // The clone is fetched before the trait is given. After boarding, the main camera's
            // post-processing profile is that clone's colorBlindProfile, the same object.
            Character clone = PlayerPersistence.instance.getCharacter();
            game.Host.Run("console trait COLOR_BLIND");
            Location();
            BoardAndPlay(game);
            Assert.Same(clone.colorBlindProfile, Camera.main.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().profile);
        }
    }

    /// <summary>
    /// Shown collects the text of the active log boxes, the TextMeshPro objects named Object whose
    /// text starts with ITEM. The HUD shows the sent names in capitals, so Item0 reads ITEM0.
    /// </summary>
    static string[] Shown(FL_NewHUD hud) => hud.GetComponentsInChildren<TMPro.TextMeshProUGUI>()
        .Where(t => t.name == "Object" && t.gameObject.activeInHierarchy && t.text.StartsWith("ITEM")).Select(t => t.text).ToArray();

    [Fact]
    public void HUD_ObjectivesFillTheSlotsAndSecurityCountsDown()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Location();
            BoardAndPlay(game);
            FL_NewHUD hud = Hud;
            // Six goals are sent on top of the first objective, which is more than the slots hold,
            // so every slot is active. Removing Goal0 takes it off the active texts. A two-second
            // security shutdown shows its panel with 2, and the panel is hidden after 2.1 seconds.
            for (int i = 0; i < 6; i++) Events.AddObjective.Send(new FL_NewHUD.ObjectiveInfo("Goal" + i, null));
            game.Host.Frames(1);
            // The fuel objective came first; the slots hold the first goals, the rest wait.
            Assert.Equal(hud.objectiveObjects.Length, hud.objectiveObjects.Count(o => o.activeSelf));
            Events.RemoveObjective.Send("Goal0");
            game.Host.Frames(1);
            Assert.DoesNotContain(hud.objectiveTexts, t => t.text == "Goal0" && t.gameObject.activeInHierarchy);

            Events.SecurityDeactivate.Send(2f);
            game.Host.Frames(1);
            Assert.True(hud.securityDown.activeSelf);
            Assert.Equal("2", hud.securityCountText.text);
            Seconds(game, 2.1f);
            Assert.False(hud.securityDown.activeSelf);
        }
    }

    // ---- The Void Ark ----

    [Fact]
    public void VoidArk_TheLaunchConsoleWantsAKeyAndBACSsGoAhead()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            StartMenuHelpers.Load(game, ShipScenes.VoidArk);
            // Without a STEV key, the launch console is not active and gives no interact info.
            // With a key it gives info, and using it starts BACS's dialogue instead of loading
            // campaignflow.
            FL_Interactable stev = Find<FL_Interactable>("STEVButton");
            Assert.False(Mission.instance.interactIsActive(stev));
            Assert.Null(stev.getInteractInfo(Events));
            Inventory.TryGiveUnits(Content.STEVKey, 1);
            Assert.NotNull(stev.getInteractInfo(Events));
            Use(game, stev);
            game.Host.Frames(2);
            // Not sent yet: BACS asks the clone to stay.
            Assert.True(DialogManager.instance.isBusy());
            Assert.DoesNotContain(game.Log, l => l.Contains("campaignflow"));
        }
    }

    // ---- Level scripts ----

    [Fact]
    public void Scripts_TheFurnaceKeyHidesInAClosedContainerOrTheDoorOpens()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Location();
            BoardAndPlay(game);
            // The first door found is locked and used as the furnace door. With the containers
            // closed, the script hides the key in exactly one container, adds the key's objective
            // and keeps the door locked. Once every container is open, a fresh run of the script
            // unlocks the door instead.
            Door furnace = Object.FindObjectsOfType<Door>().First();
            furnace.setIsLocked(true);
            FurnaceKeyScript Script() => FurnaceKey(game, furnace);

            Script();
            Assert.Single(Container.all, c => c.GetComponent<vp_Inventory>().GetUnitCount(Content.FurnaceKey) == 1);
            Assert.Contains(Hud.customObjectives, o => o.text == I2.Loc.ScriptLocalization.Get("Item/FurnaceKey"));
            Assert.True(furnace.getIsLocked());
            // The key salvaged is held for the mission, and its objective goes.
            Inventory.TryGiveUnits(Content.FurnaceKey, 1);
            game.Host.Frames(1);
            // The mission inventory holds the key and nothing else.
            Assert.Equal(new[] { Content.FurnaceKey }, Inventory.missionInventory);
            Assert.DoesNotContain(Hud.customObjectives, o => o.text == I2.Loc.ScriptLocalization.Get("Item/FurnaceKey"));

            foreach (Container c in Container.all) c.setState(Container.State.OPEN);
            Script();
            Assert.False(furnace.getIsLocked());
        }
    }

    /// <summary>
    /// FurnaceKey builds the script inside game.Build with the key, the door and an empty hack
    /// panel list. It then runs one frame, so the script has acted before it is returned.
    /// </summary>
    static FurnaceKeyScript FurnaceKey(GameBoot game, Door door)
    {
        FurnaceKeyScript script = null;
        game.Build(() =>
        {
            script = new GameObject("FurnaceKey").AddComponent<FurnaceKeyScript>();
            script.furnaceKey = Content.FurnaceKey;
            script.FurnaceDoor = door;
            script.HackPanels = new List<HackPanel>();
        });
        game.Host.Frames(1);
        return script;
    }

    [Fact]
    public void Scripts_PromptZonesAnswerOnlyThePlayer()
    {
        // A robot standing in the prompt zone sets off nothing. The player walking in gets Mind
        // the gap, and moving 2.5 units past the zone's centre clears it. The once-only zone sets
        // the HUD's prompt action to Map and deactivates itself.
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Location();
            BoardAndPlay(game);
            // A prompt zone ahead of the player, a robot standing in it; a once-only one further on.
            GameObject zone = null, once = null;
            game.Build(() =>
            {
                zone = ShipParts.Make("PromptZone", null, new Vector3(0f, 0f, 3f));
                MissionPrefabs.Volume(zone, 1f);
                zone.AddComponent<PromptTrigger>().PromptToSend = "Mind the gap";
                once = ShipParts.Make("OncePrompt", null, new Vector3(0f, 0f, 8f));
                MissionPrefabs.Volume(once, 1f);
                TriggeredPrompt prompt = once.AddComponent<TriggeredPrompt>();
                prompt.message = "TabMap";
                prompt.action = "Map";
            });
            // The robot is spawned inside the zone two frames before the check, so a zone that
            // answered any body would already be showing its prompt.
            Object.Instantiate(MissionPrefabs.Get("SecurityRobot"), new Vector3(0f, 0f, 3f), Quaternion.identity);
            game.Host.Frames(2);
            Assert.Null(Prompt);
            WalkTo(game, new Vector3(0f, 0f, 3f));
            Assert.Equal("Mind the gap", Prompt);
            WalkTo(game, new Vector3(0f, 0f, 5.5f));
            Assert.Null(Prompt);

            WalkTo(game, new Vector3(0f, 0f, 8f));
            Assert.Equal("Map", Hud.currentPrompt.action);
            Assert.False(once.activeSelf);
        }
    }
}
