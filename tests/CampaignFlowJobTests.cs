using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static CampaignFlowHelpers;

public class CampaignFlowJobTests
{
    static readonly string[] MissionPages = { "workbenchV2", "starmap", "loadoutV2" };

    [Fact]
    public void J83_ANewRunQueuesTheIntroTheCloneAndThePagesBeforeTheMissionAndSavesWhenAllStarted()
    {
        using (GameBoot game = Boot())
        {
            Assert.Equal(new[] { "cutscene_intro_1", "cutscene_intro_2", "characterV2", "cutscene_intro_3" }.Concat(MissionPages), Pages());
            Assert.Contains("cs0_1a", CampaignDialog.instance.flags);
            Assert.True(Campaign.instance.isSafe);
            Assert.True(PlatformManager.Instance.SaveExists());

            // One screen a page: the next page's button scrolls it into view.
            Assert.Equal(0f, PageManager.master.scroll);
            Assert.True(Turn(game, "Continue"));
            Assert.Equal(1f, PageManager.master.scroll);
            Assert.Equal(1f, Page("cutscene_intro_1").scroll);
        }
    }

    [Theory]
    [InlineData("haul", "debriefV2")]
    [InlineData("empty", "")]
    [InlineData("first death", "cutscene_death_1,characterV2,cutscene_death_2")]
    [InlineData("deep death", "cutscene_short_death,character_2")]
    [InlineData("progress", "cutscene_one,care_one")]
    [InlineData("demo", "character_0")]
    public void J83_BetweenMissionsTheFlowOpensWithWhatTheRunAsksFor(string run, string firstPages)
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            Enter(game, () =>
            {
                switch (run)
                {
                    case "haul": campaign.getInventory().missionInventory.Add(Content.Scrap); break;
                    case "first death": campaign.respawning = true; break;
                    case "deep death": campaign.respawning = true; campaign.startDepth = 2; break;
                    case "progress": CampaignDialog.instance.flags.Add("want_cutscene_one"); break;
                    case "demo": campaign.demoMode = true; break;
                }
            });
            string[] first = firstPages.Length == 0 ? new string[0] : firstPages.Split(',');
            Assert.Equal(first.Concat(MissionPages), Pages());
            Assert.DoesNotContain("want_cutscene_one", CampaignDialog.instance.flags);
        }
    }

    [Fact]
    public void J83_TheEndCutsceneEndsTheFlowAndARequestedCutsceneDoesNotSave()
    {
        using (GameBoot game = Boot())
        {
            PlatformManager.Instance.DeleteData("VB");
            Enter(game, () => CampaignDialog.instance.flags.Add("want_cutscene_end"));
            Assert.Equal(new[] { "cutscene_end_1", "cutscene_end_2" }, Pages());
            Assert.True(Campaign.instance.isSafe);
            Assert.False(PlatformManager.Instance.SaveExists());
        }
    }

    [Fact]
    public void J84_ACutscenePagePlaysItsComicOnceAndHoldsThePageUntilItEnds()
    {
        using (GameBoot game = Boot())
        {
            CutsceneAnimation first = Page("cutscene_intro_1").GetComponentInChildren<CutsceneAnimation>();
            CutsceneAnimation second = Page("cutscene_intro_2").GetComponentInChildren<CutsceneAnimation>();
            Assert.True(first.isPlaying());
            Assert.False(second.hasPlayed);
            Assert.Equal("TITLES", WiseMusic.getLastPageState());

            // While the comic plays the page's buttons don't answer.
            Assert.True(Click(game, "Continue"));
            game.Host.Frames(20);
            Assert.Equal(0f, PageManager.master.scroll);

            WaitFor(game, () => !first.isPlaying());
            Assert.True(Turn(game, "Continue"));
            Assert.True(second.isPlaying());

            // Back to the first page: its comic has played and doesn't play again.
            WaitFor(game, () => !second.isPlaying());
            Assert.True(Turn(game, "Back", -1));
            Assert.Equal(0f, PageManager.master.scroll);
            Assert.True(first.hasPlayed);
            Assert.False(first.isPlaying());
        }
    }

    [Fact]
    public void J43_TheCloneOfANewRunIsGeneratedWithTraitsAndAPhotoAndCountsAsANewCharacter()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            Character clone = campaign.getPlayer().GetComponent<Character>();
            Assert.Equal(1, campaign.respawns);
            Assert.NotEqual(string.Empty, clone.data.firstName);
            Assert.Equal(new[] { CharacterTrait.Alignment.POSITIVE, CharacterTrait.Alignment.NEGATIVE }, clone.data.traits.Select(t => t.alignment));
            Assert.Contains(clone.data.photo, campaign.photos.SelectMany(p => p.male.Concat(p.female)).Select(t => t.name));

            Assert.True(Turn(game, "Continue"));
            Assert.True(Turn(game, "New Clone"));
            Assert.Equal(0, PlayerPrefs.GetInt("achievements.clients"));
            Assert.True(WaitFor(game, () => CharacterScreenV2.instance.getState() >= CharacterScreenV2.State.CARE_PACKAGE_ANIM));
            Assert.True(Shows(game, clone.getName()));
            Assert.Equal(1, PlayerPrefs.GetInt("achievements.clients"));
        }
    }

    [Fact]
    public void J44_ARespawnedCloneGetsACarePackageThatFliesIntoTheProfileWhenReceived()
    {
        using (GameBoot game = Boot())
        {
            FL_PlayerInventory inventory = Campaign.instance.getInventory();
            inventory.TryGiveUnits(Content.Fuel, 5);
            Enter(game, () => { Campaign.instance.respawning = true; Campaign.instance.startDepth = 2; });
            Assert.Equal(2, Campaign.instance.respawns);
            Assert.False(Campaign.instance.respawning);
            // The crate replaces the consumables: 2 fuel, 2 food, 3 nanobots, and ammo for the
            // weapons built (pistol and dart gun), none for the others.
            Assert.Equal(2, inventory.GetUnitCount("Fuel"));
            Assert.Equal(2, inventory.GetUnitCount("Food"));
            Assert.Equal(3, inventory.GetUnitCount("Nanobot"));
            Assert.Equal(12, inventory.GetUnitCount("PistolBullet"));
            Assert.Equal(4, inventory.GetUnitCount("PoisonDart"));
            Assert.Equal(0, inventory.GetUnitCount("ShotgunShell"));
            Assert.Equal(0, inventory.GetUnitCount("Resurrect"));

            Assert.True(Turn(game, "New Clone"));
            CharacterScreenV2 screen = CharacterScreenV2.instance;
            Assert.True(WaitFor(game, () => screen.getState() == CharacterScreenV2.State.CARE_PACKAGE_CLICKBREAK));
            Assert.Equal(2, screen.countUnawardedCarePackageItems(Content.Fuel, 2));

            Assert.True(Click(game, "Receive"));
            Assert.True(WaitFor(game, () => screen.getState() == CharacterScreenV2.State.FINISHED));
            Assert.Equal(0, screen.countUnawardedCarePackageItems(Content.Fuel, 2));
            Assert.Equal(ProfileDisplay.Tab.STATUS, Page("character_2").getProfileDisplay().currentTab);
            Assert.True(Shows(game, "2 fuel"));
            Assert.True(Turn(game, "Workbench"));
        }
    }
}
