// The whole start of a run, through the clicks on what the pages show: New Game, the cold open and
// its scripted death, the campaign flow's pages, the star map, a boarded ship and its loadout, the
// ship itself, and the debrief of what was brought back; nothing throws on the way.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static CampaignFlowHelpers;
using static ShipTestHelpers;

public class EndToEndTests
{
    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void Loop_NewGameColdOpenFlowStarMapShipAndDebrief()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Assert.True(StartMenuHelpers.Click(game, "New Game"));
            Assert.True(StartMenuHelpers.Click(game, "Next"));
            Assert.True(WaitFor(game, () => StartMenuHelpers.Shows(game, "Continue")));
            Assert.True(StartMenuHelpers.Click(game, "Continue"));
            var coldOpen = Assert.IsType<ColdOpenMission>(Mission.instance);

            // The printer taken and the ambush sprung, a pirate's shot kills the clone (as J60's)
            // and the campaign flow takes over.
            Assert.True(WaitFor(game, () => coldOpen.currentPhase > ColdOpenMission.Phase.Start_Delay));
            Enter(game, "ContainerPromptZone");
            Use(game, Find<ContainerButton>("PrinterContainerButton"));
            Enter(game, "AmbushPromptZone");
            PirateController pirate = Object.FindObjectsOfType<PirateController>()[0];
            ThePlayer.Health.Damage(new vp_DamageInfo(10000f, pirate.transform, vp_DamageInfo.DamageType.Bullet));
            Assert.True(UntilFlow(game, 30f));

            // The intro's pages, the new clone and its care package, the workbench, the star map.
            Settle(game);
            Assert.True(Turn(game, "Continue"));
            Assert.True(Turn(game, "New Clone"));
            Assert.True(WaitFor(game, () => CharacterScreenV2.instance.getState() == CharacterScreenV2.State.CARE_PACKAGE_CLICKBREAK));
            Assert.True(Click(game, "Receive"));
            Assert.True(WaitFor(game, () => CharacterScreenV2.instance.getState() == CharacterScreenV2.State.FINISHED));
            Assert.True(Turn(game, "Continue"));
            Assert.True(Turn(game, "Workbench"));
            Assert.True(Turn(game, "Star Map"));

            // Jumps to a ship ahead (a jump may end elsewhere) and boarding it; the loadout: the
            // pistol and the dart gun.
            for (int i = 0; i < 3 && !(Campaign.instance.currentLocation is LevelCampaignLocation); i++)
                StarMapHelpers.Arrive(game, StarMapHelpers.AheadOf<LevelCampaignLocation>());
            var ship = Assert.IsType<LevelCampaignLocation>(Campaign.instance.currentLocation);
            Assert.True(Turn(game, "Board"));
            Assert.True(Click(game, "Pistol_L1"));
            Assert.True(Click(game, "DartGun_L1"));
            game.Host.Frames(30);
            Assert.True(Click(game, "Start"));

            // The ship: its map closed, its NPCs' brains off (the clone can die again), its open
            // lockers emptied and its loot picked up, the STEV taken back.
            string level = ship.levelInstance.getSummary().scene;
            Assert.True(WaitFor(game, () => Scene == level && StartMenuHelpers.Shows(game, "Exit map")));
            Assert.True(StartMenuHelpers.Click(game, "Exit map"));
            game.Host.Run("console no_ai");
            foreach (Container locker in Container.all.Where(c => !c.getIsLocked()).ToArray())
                Use(game, locker.GetComponentInChildren<ContainerButton>());
            foreach (InteractivePickup loot in Object.FindObjectsOfType<InteractivePickup>())
                Use(game, loot);
            Assert.NotEmpty(ThePlayer.Inventory.missionInventory);
            Use(game, Object.FindObjectsOfType<ExitButton>()[0]);

            Assert.True(UntilFlow(game, 10f));
            Settle(game);
            Assert.Equal("debriefV2", Pages()[0]);
            // The debrief takes in the haul.
            Assert.True(Debrief(game));
            Assert.Empty(ThePlayer.Inventory.missionInventory);
            game.NoExceptions();
        }
    }
}
