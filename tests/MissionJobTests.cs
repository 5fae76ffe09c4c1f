using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static ShipTestHelpers;

public class MissionJobTests
{
    [Fact]
    public void J55_ALevelInstancePlansTheShipsLootFromItsSummary()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            LevelSummary summary = LevelSummaryCollection.getSummary(LevelContent.DerelictScene);
            Assert.Equal(new[] { "Crew", "Cargo", "Bridge" }, summary.getModuleNames());
            Assert.Same(Content.Lens, LevelSummaryCollection.getDrop("Lens"));

            var level = new LevelInstance(summary, 0);
            level.majorParts.Add("Lens");
            level.featuredPartName = "Lens";
            level.moduleStates = Module.generateStates(level, 0, level.majorParts);

            // Every module has its containers; the forced major part sits in one, unlocked as the
            // featured part, and the star map counts it.
            Assert.Equal(new[] { 2, 3, 2 }, level.moduleStates.Values.Select(m => m.containerStates.Count));
            LevelInstance.ContainerState lens = level.findItemContainer(Content.Lens);
            Assert.False(lens.locked);
            Assert.Equal(1, level.countMajorParts());
            Assert.Contains(level.getMajorPartDropCounts(), d => d.unitType == Content.Lens && d.count == 1);
            Assert.Same(Content.Lens, level.getFeaturedPart());
            // A WCG ship is named after a town.
            Assert.False(string.IsNullOrEmpty(level.getTitle()));
            Assert.Equal("SS " + level.getTitle(), level.getFullTitle());
        }
    }

    [Fact]
    public void J56_BoardingADerelictPopulatesItFromTheLevelInstance()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            LevelInstance level = Location(ShipScenes.PiratePrefab, 2, Content.Lens);
            Board(game);

            Assert.Equal(LevelContent.DerelictScene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(level.seed < 0 ? LevelGenerator.getCurrent().seed : level.seed, LevelGenerator.getCurrent().seed);
            Assert.False(LevelGenerator.getCurrent().enabled);
            // The enemies of the plan, the fuel and the exit are at their spawn points, the kept
            // player at its arrival point.
            Assert.Equal(2, Object.FindObjectsOfType<PirateController>().Length);
            Assert.Equal(level.getFuelCount(), Object.FindObjectsOfType<InteractivePickup>().Count(p => p.ItemTypeObject == Content.Fuel));
            Assert.Single(Object.FindObjectsOfType<ExitButton>());
            SpawnPoint arrival = Object.FindObjectsOfType<Module>().First(m => m.id == 0).GetComponentsInChildren<SpawnPoint>(true).First(p => p.categories.Contains(SpawnPoint.Category.Player));
            Assert.Equal(arrival.transform.position, PlayerPersistence.instance.transform.position);
            // The containers hold the module states saved on boarding: the featured part in one.
            Assert.Contains(Container.all, c => c.GetComponent<vp_Inventory>().GetUnitCount(Content.Lens) == 1 && c.state == Container.State.CLOSED);
            int planned = level.getDropCounts(true).Sum(d => d.count);
            Assert.Equal(planned, Container.all.Sum(c => c.GetComponent<vp_Inventory>().InternalUnitBanks.Sum(b => b.Count)));
        }
    }

    [Fact]
    public void J60_NewGameStartsTheColdOpenAndItsScriptedDeathHandsOnToTheCampaign()
    {
        using (GameBoot game = NewGame())
        {
            var mission = Assert.IsType<ColdOpenMission>(Mission.instance);
            Assert.Equal(ShipScenes.ColdOpen, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Seconds(game, 1.1f);
            Assert.Equal(ColdOpenMission.Phase.Start_1, mission.currentPhase);
            Assert.True(DialogManager.instance.isDisplaying());

            // The map zone briefs the map 6 seconds on, with the key to press.
            Enter("MapPromptZone");
            Assert.Equal(ColdOpenMission.Phase.MapInstruct_Delay, mission.currentPhase);
            Seconds(game, 6.1f);
            Assert.Equal(ColdOpenMission.Phase.MapInstruct, mission.currentPhase);
            Assert.StartsWith("Press", Prompt);

            // The printer is found and taken; the ambush spawns the pirates and makes death possible.
            Enter("ContainerPromptZone");
            Assert.True(Use(Find<ContainerButton>("PrinterContainerButton")));
            Assert.Equal(ColdOpenMission.Phase.ContainerOpened, mission.currentPhase);
            Assert.Contains(Content.ProgressParts[0][0], Inventory.missionInventory);
            Enter("AmbushPromptZone");
            Assert.Equal(2, Object.FindObjectsOfType<PirateController>().Length);
            Assert.True(mission.secureDoor.getIsLocked());

            PirateController pirate = Object.FindObjectsOfType<PirateController>()[0];
            PlayerPersistence.instance.GetComponent<FL_PlayerDamageHandler>().Damage(new vp_DamageInfo(10000f, pirate.transform, vp_DamageInfo.DamageType.Bullet));
            Seconds(game, 1f);
            Assert.Equal(ColdOpenMission.Phase.Death_Delay, mission.currentPhase);
            Assert.False(mission.allowGameplayInput());
            Assert.True(Hud.death.activeSelf);
            Seconds(game, 20f);
            Assert.Equal(ColdOpenMission.Phase.End, mission.currentPhase);
            Assert.True(Campaign.instance.respawning);
            Assert.Contains(game.Log, l => l.Contains("campaignflow"));
        }
    }

    [Fact]
    public void J61_TheVoidArkThawsTheCloneHandsBackItsLoadoutAndLaunchesTheSTEV()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            StartMenuHelpers.Load(game, ShipScenes.VoidArk);
            var mission = Assert.IsType<VoidArkMission>(Mission.instance);
            EquipmentSlots slots = PlayerPersistence.instance.GetComponent<EquipmentSlots>();
            Assert.Equal(VoidArkMission.State.Initial, mission.state);
            Assert.Equal(mission.cryoSpawn.transform.position, PlayerPersistence.instance.transform.position);
            // The clone's loadout waits in the property locker; the slots are empty till the PAL.
            Assert.All(slots.slots, slot => Assert.Equal(-1, slot.selectedIndex));
            var locker = Find<Container>("PropertyLocker");
            Assert.Equal(12, locker.GetComponent<vp_Inventory>().GetUnitCount(Content.PistolBullet));

            // The thaw's lines, then the prompt to open the door.
            Seconds(game, 1.1f);
            UntilQuiet(game);
            Assert.StartsWith("Press", Prompt);

            Assert.True(Use(Find<FL_Interactable>("PALButton")));
            Assert.Equal(0, slots.slots[0].selectedIndex);
            Assert.Equal(1, Inventory.getUnitCount(Content.STEVKey));
            game.Host.Frames(1);
            Assert.True(mission.PAL == null);

            // BACS sends the clone to the FTL drive, which fails, and then to the STEV.
            Assert.True(Use(Find<FL_Interactable>("BACSButton")));
            UntilQuiet(game);
            Assert.True(Use(Find<FL_Interactable>("FTLButton")));
            UntilQuiet(game);
            Assert.True(Use(Find<FL_Interactable>("BACSButton")));
            UntilQuiet(game);
            Assert.Equal(Door.State.OPEN, mission.STEVDoor.state);

            Assert.True(Use(Find<FL_Interactable>("STEVButton")));
            game.Host.Frames(3);
            Assert.True(Campaign.instance.isSafe);
            Assert.False(Campaign.instance.pendingProgress);
            Assert.Contains(game.Log, l => l.Contains("campaignflow"));
        }
    }
}
