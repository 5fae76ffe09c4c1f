using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static CampaignFlowHelpers;

/// A desktop platform that also keeps the presence that the game hands it (the desktop platform has
/// nowhere to show it).
public class RecordingPlatform : DesktopPlatform
{
    public readonly List<string> presence = new List<string>();
    public override void SetPresence(string location) => presence.Add(location);
}

public class CampaignSaveJobTests
{
    /// Puts a platform manager bound to a recording platform in place of the running one.
    static RecordingPlatform Record(GameBoot game)
    {
        Object.Destroy(PlatformManager.Instance.gameObject);
        game.Host.Frames(1);
        GameObject prefab = EngineLoop.Asset(() => new GameObject("Recording", typeof(RecordingPlatform)));
        PlatformManager manager = null;
        game.Build(() =>
        {
            manager = new GameObject("Platform").AddComponent<PlatformManager>();
            manager.platforms.Add(new PlatformBinding { platform = PlatformManager.PlatformType.DESKTOP, platformPrefab = prefab.GetComponent<Platform>() });
        });
        return manager.GetComponentInChildren<RecordingPlatform>();
    }

    /// Continue from the main menu on a run saved as it was left: safe between missions (it comes
    /// back whole, its haul debriefed first), unsafe in a mission (the map and the haul are lost, a
    /// new clone comes), an ironman run unsafe (it is over: the save goes) or before the first clone
    /// died (the cold open again). Each resume posts its session event.
    [Fact]
    public void J11_J89_J92_TheSavedRunContinuesAsItWasLeft()
    {
        foreach (string left in new[] { "safe", "unsafe", "ironman", "first clone" })
            using (GameBoot game = Boot())
            {
                Campaign campaign = Campaign.instance;
                Upgrades upgrades = campaign.getUpgrades();
                upgrades.craft(upgrades.findUpgrade("Shotgun_L1"), campaign.getPlayer(), campaign);
                FL_PlayerInventory inventory = campaign.getInventory();
                inventory.TryGiveUnits(Content.Lens, 2);
                inventory.TryGiveUnits(Content.Plastic, 3);
                inventory.missionInventory.Add(Content.Scrap);
                campaign.days = 7;
                campaign.isSafe = left == "safe";
                campaign.ironman = left == "ironman";
                if (left == "first clone") campaign.respawns = 0;
                Character.CharacterData clone = campaign.getPlayer().GetComponent<Character>().data;
                string guid = campaign.guid;
                campaign.Save();

                StartMenuHelpers.ReturnToMainMenu(game);
                Assert.True(StartMenuHelpers.Click(game, "Continue"));
                WaitFor(game, () => !LoadScreen.instance.isLoading);
                game.Host.Frames(2);
                Assert.Contains(game.Log, l => l.StartsWith("Analytics event session:") && l.Contains("type=resume"));
                Campaign loaded = Campaign.instance;
                string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
                switch (left)
                {
                    case "safe":
                        Settle(game);
                        Assert.NotSame(campaign, loaded);
                        Assert.Equal(guid, loaded.guid);
                        Assert.Equal(7, loaded.days);
                        Character.CharacterData back = loaded.getPlayer().GetComponent<Character>().data;
                        Assert.Equal((clone.firstName, clone.surname, clone.ID, clone.photo, clone.gender), (back.firstName, back.surname, back.ID, back.photo, back.gender));
                        Assert.Equal(clone.traits.Select(t => t.tag), back.traits.Select(t => t.tag));
                        FL_PlayerInventory inventoryBack = loaded.getInventory();
                        Assert.Equal(2, inventoryBack.GetUnitCount("Lens"));
                        Assert.Equal(3, inventoryBack.GetUnitCount("Plastic"));
                        // The first clone's care package (the tutorial ships ahead) held one fuel.
                        Assert.Equal(1, inventoryBack.GetUnitCount("Fuel"));
                        Assert.Equal(1, loaded.getUpgrades().getLevel("Shotgun"));
                        Assert.Equal(new FL_UnitType[] { Content.Scrap }, inventoryBack.missionInventory);
                        Assert.Equal("debriefV2", Pages()[0]);
                        break;
                    case "unsafe":
                        Settle(game);
                        Assert.Empty(loaded.getInventory().missionInventory);
                        Assert.Equal(new[] { "cutscene_death_1", "characterV2", "cutscene_death_2" }, Pages().Take(3));
                        Assert.Equal(2, loaded.respawns);
                        break;
                    case "ironman":
                        Assert.Equal(StartMenuScene.Name, scene);
                        Assert.False(PlatformManager.Instance.SaveExists());
                        Assert.False(StartMenuHelpers.Shows(game, "Continue"));
                        break;
                    case "first clone":
                        Assert.Equal(ShipScenes.ColdOpen, scene);
                        break;
                }
            }
    }

    [Fact]
    public void J90_AccountProgressIsReadBackByTheNextRunsCampaign()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            campaign.ironman = true;
            campaign.minDifficulty = Campaign.Difficulty.INSANE;
            campaign.complete();
            campaign.challengeModes[1].score = 2;
            campaign.savePersistentData();

            StartMenuHelpers.ReturnToMainMenu(game);
            Campaign next = Campaign.instance;
            Assert.NotSame(campaign, next);
            Assert.Equal(1, next.completions);
            Assert.Equal(1, next.ironmanHardBastardCompletions);
            Assert.True(next.showFoonUnlock);
            Assert.Equal(2, next.challengeModes[1].score);
            Assert.Equal(StartMenuLanding.State.UNLOCK_FOON, StartMenuLanding.instance.state);
        }
    }

    [Fact]
    public void J91_ADeveloperSaveIsReadFromStreamingAssetsIntoTheFlow()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // The older start menu's quick-load of depth 3 (no save to overwrite, so nothing asks).
            StartMenuHelpers.Open(game, "startmenu");
            Assert.True(StartMenuHelpers.Click(game, "Depth 3"));
            Settle(game);
            Campaign campaign = Campaign.instance;
            Assert.Equal(2, campaign.startDepth);
            Assert.Equal(20, campaign.days);
            Assert.True(campaign.getUpgrades().findUpgrade("DepthProgress_L2").crafted);
            Assert.Equal(6, campaign.levelAttempts);
            // Loaded as a respawn: the short death and a new clone of the save's depth.
            Assert.Equal(new[] { "cutscene_short_death", "character_2" }, Pages().Take(2));
            Assert.Equal(3, campaign.respawns);
        }
    }

    [Fact]
    public void J95_NewClonesAndBuiltUpgradesCountTowardsAchievementsAndTheConsoleClearsThem()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            campaign.getInventory().TryGiveUnits(Content.Gearbox, 1);
            campaign.getInventory().TryGiveUnits(Content.Lens, 1);
            Enter(game, () => campaign.respawning = true);
            Assert.True(Turn(game, "New Clone"));
            Assert.True(WaitFor(game, () => CharacterScreenV2.instance.getState() >= CharacterScreenV2.State.CARE_PACKAGE_ANIM));
            Assert.Equal(1, PlayerPrefs.GetInt("achievements.clients"));

            // On past the care package and the comic to the workbench.
            Assert.True(WaitFor(game, () => CharacterScreenV2.instance.getState() == CharacterScreenV2.State.CARE_PACKAGE_CLICKBREAK));
            Assert.True(Click(game, "Receive"));
            Assert.True(WaitFor(game, () => CharacterScreenV2.instance.getState() == CharacterScreenV2.State.FINISHED));
            Assert.True(Turn(game, "Continue") && Turn(game, "Workbench"));
            Assert.True(WaitFor(game, () => !WorkbenchScreenV2.instance.isAnimating()));
            Assert.True(Click(game, "Shotgun"));
            Assert.Equal(1, PlayerPrefs.GetInt("achievements.upgrades"));
            Assert.Equal(new[] { "FIRST_UPGRADE" }, Unlocked(game));

            // The desktop platform keeps no achievements of its own, and says so when asked to
            // clear them.
            game.Host.Run("console clearachs");
            Assert.Equal(0, PlayerPrefs.GetInt("achievements.upgrades"));
            Assert.Empty(Unlocked(game));
            Assert.Single(game.Log, "Clear achievements not implemented for this platform");
        }
    }

    /// The achievements that the player prefs file in the data folder holds unlocked.
    static string[] Unlocked(GameBoot game) =>
        File.ReadAllLines(Path.Combine(game.DataDir, "PlayerPrefs.txt")).Select(l => l.Split('\t'))
            .Where(p => p[0].StartsWith("achievements.unlocked.") && p[1] != "0").Select(p => p[0].Substring("achievements.unlocked.".Length)).ToArray();

    [Fact]
    public void J96_SigningInFromTheEngagementScreenSetsThePresence()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            RecordingPlatform platform = Record(game);
            StartMenuLanding.instance.state = StartMenuLanding.State.USER_ENGAGEMENT;
            game.Host.Frames(2);
            Assert.True(StartMenuHelpers.Click(game, "Start"));
            Assert.Equal(StartMenuLanding.State.MAIN_MENU, StartMenuLanding.instance.state);
            Assert.Equal(new[] { "star_map" }, platform.presence);
        }
    }
}
