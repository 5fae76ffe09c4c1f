// The whole start of a run, through the clicks on what the pages show: New Game, the
// cold open and its scripted death, the campaign flow's pages, the star map, a boarded ship and its
// loadout, the ship itself, and the debrief of what was brought back.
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

            // The printer taken and the ambush sprung, the pirates' shots hit the clone (as their
            // sphere casts would) until it dies and the campaign flow takes over.
            Assert.True(WaitFor(game, () => coldOpen.currentPhase > ColdOpenMission.Phase.Start_Delay));
            Enter("ContainerPromptZone");
            Assert.True(Use(Find<ContainerButton>("PrinterContainerButton")));
            Enter("AmbushPromptZone");
            var body = PlayerPersistence.instance.GetComponent<CharacterController>();
            Assert.True(WaitFor(game, () =>
            {
                foreach (Projectile shot in Object.FindObjectsOfType<Projectile>())
                    if (ThePlayer.Health.CurrentHealth > 0f) Combat.Hit(shot, body);
                return Scene == CampaignFlowScenes.Name;
            }, 3600));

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

            // A jump to the ship ahead and boarding it; the loadout: the pistol and the dart gun.
            LevelCampaignLocation ship = StarMapHelpers.AheadOf<LevelCampaignLocation>();
            StarMapHelpers.Arrive(game, ship);
            Assert.True(Turn(game, "Board"));
            ClickAt(game, 776f, 205f);
            ClickAt(game, 776f, 540f);
            game.Host.Frames(30);
            Assert.True(Click(game, "Start"));

            // The ship: its map closed, a locker emptied, the STEV taken back.
            string level = ship.levelInstance.getSummary().scene;
            Assert.True(WaitFor(game, () => Scene == level && StartMenuHelpers.Shows(game, "Exit map")));
            Assert.True(StartMenuHelpers.Click(game, "Exit map"));
            Container locker = Container.all.First(c => !c.getIsLocked() && c.GetComponent<vp_Inventory>().InternalUnitBanks.Any(b => b.Count > 0));
            Assert.True(Use(locker.GetComponentInChildren<ContainerButton>()));
            Assert.NotEmpty(ThePlayer.Inventory.missionInventory);
            Assert.True(Use(Object.FindObjectsOfType<ExitButton>()[0]));

            // The debrief takes in the haul.
            Assert.True(UntilFlow(game, 10f));
            Settle(game);
            Assert.Equal("debriefV2", Pages()[0]);
            Assert.True(WaitFor(game, () => DebriefV2.instance.getState() == DebriefV2.State.STOWED));
            Assert.True(Click(game, "Recycle"));
            Assert.True(WaitFor(game, () => DebriefV2.instance.getState() == DebriefV2.State.FINISHED));
            Assert.Empty(ThePlayer.Inventory.missionInventory);
            game.NoExceptions();
        }
    }
}
