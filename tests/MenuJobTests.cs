/*
 * Drives the start menu's jobs through a fully booted game. Each test boots with
 * StartMenuHelpers.Boot inside a using block, so the game is disposed even when an assert fails.
 * It then clicks, slides or runs console commands and advances frames through game.Host. Finally
 * it checks Campaign.instance, StartMenuLanding's state, saves, the active scene and the log.
 * Campaign fields set by hand act as setup, so they must change before the frame or click that
 * reads them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuJobTests
{
    [Fact]
    public void J10_TheRunsChoicesReachTheCampaignAndTheSaveAndTheColdOpenLoads()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            MenuJobHelpers.Click(game, "New Game");
            // The slide with true must end on Insane, and the sound check below shows the menu
            // reacted to that selection through AkSoundEngine's posted record.
            MenuJobHelpers.Slide(game, "Difficulty", true);
            Assert.Equal("Insane", MenuJobHelpers.SliderValue(game, "Difficulty"));
            // The add-on isn't owned, so its switch isn't offered.
            Assert.False(StartMenuHelpers.Shows(game, "Add-on content"));
            Assert.True(AkSoundEngine.posted.ContainsKey("Play_Hard_Bastard_Selected"));

            MenuJobHelpers.Click(game, "Next");
            // The 130 frames give Next time to create the campaign and switch to the cold-open
            // scene before anything below is read.
            game.Host.Frames(130);

            Campaign campaign = Campaign.instance;
            Assert.Equal(Campaign.Difficulty.INSANE, campaign.difficulty);
            // The floor matches the chosen difficulty, so picking Insane also fixes the run's
            // minimum.
            Assert.Equal(Campaign.Difficulty.INSANE, campaign.minDifficulty);
            Assert.True(campaign.inMission);
            Assert.False(campaign.enableTydy);
            // The run save stores difficulty as an int, and INSANE reads back as 4 here.
            Assert.Equal(4, MenuJobHelpers.ReadSave(game).GetValue<int>("campaign.difficulty"));
            Assert.Equal("ColdOpen_Ship", MenuJobHelpers.ActiveScene);
            // Single fails on zero or on several matches, so starting the game must log exactly
            // one session event.
            string session = game.Log.Single(l => l.StartsWith("Analytics event session:"));
            Assert.EndsWith("type=newgame", session);
            // Splitting on "player=" must leave exactly one piece beginning with the player GUID,
            // so that id appears once in the event.
            Assert.Single(session.Split("player="), p => p.StartsWith(Analytics.playerGUID));
        }
    }

    [Fact]
    public void J09_AChallengeIsPickedOnlyOnceUnlockedAndBecomesTheRunsMode()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Campaign campaign = Campaign.instance;
            // One completion plus the already-shown flag skip the unlock announcement, and the
            // single frame lets the menu take in both values before Challenges is clicked.
            campaign.completions = 1;
            campaign.challengeUnlockShown = true;
            game.Host.Frames(1);
            MenuJobHelpers.Click(game, "Challenges");
            Assert.True(StartMenuHelpers.Shows(game, "Workplace Challenges"));

            // Slippery wants 3 points first: it can be read about, not chosen.
            MenuJobHelpers.Click(game, "Slippery");
            Assert.True(StartMenuHelpers.Shows(game, "Points required to unlock: 3"));
            MenuJobHelpers.Click(game, "Next");
            // Next on a locked challenge leaves the state at SELECT_CHALLENGE instead of
            // advancing.
            Assert.Equal(StartMenuLanding.State.SELECT_CHALLENGE, StartMenuLanding.instance.state);

            MenuJobHelpers.Click(game, "Brittle");
            Assert.True(StartMenuHelpers.Shows(game, "Score: 0/5"));
            MenuJobHelpers.Click(game, "Next");
            Assert.Equal(StartMenuLanding.State.SELECT_DIFFICULTY, StartMenuLanding.instance.state);
            // After Brittle, the slider reads Hard and the weapon restriction is not offered.
            Assert.Equal("Hard", MenuJobHelpers.SliderValue(game, "Difficulty"));
            Assert.False(StartMenuHelpers.Shows(game, "Weapon restriction"));

            MenuJobHelpers.Click(game, "Next");
            Assert.Equal("Brittle", Campaign.mode.internalName);
        }
    }

    [Fact]
    public void J13_TheOlderMenusDeveloperLoadAsksBeforeOverwritingThenStartsAtItsDepth()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // Saving first gives the developer load something to overwrite, which is what brings
            // up the question below.
            Campaign.instance.Save();
            StartMenuHelpers.Open(game, "startmenu");

            MenuJobHelpers.Click(game, "Depth 2");
            Assert.True(StartMenuHelpers.Shows(game, "Overwrite the saved game with a developer save?"));
            Assert.False(StartMenuHelpers.Shows(game, "Depth 2"));
            MenuJobHelpers.Click(game, "Confirm");

            Campaign campaign = Campaign.instance;
            // The button labelled Depth 2 yields startDepth 1 and a DepthProgress level of 1,
            // together with ten Nanobot units.
            Assert.Equal(1, campaign.startDepth);
            Assert.Equal(10, campaign.getInventory().GetUnitCount("Nanobot"));
            Assert.Equal(1, campaign.getUpgrades().getLevel("DepthProgress"));
            // Loaded as a respawn: the flow opens with a new clone of the save's depth.
            CampaignFlowHelpers.Settle(game);
            Assert.Equal("campaignflow", MenuJobHelpers.ActiveScene);
            Assert.Equal(new[] { "cutscene_short_death", "character_1" }, CampaignFlowHelpers.Pages().Take(2));
            Assert.Equal(2, campaign.respawns);
        }
    }

    [Fact]
    public void J12_AfterAnIronmanInsaneWinTheMenuAnnouncesTheFoonThenTheChallengesOnce()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Campaign run = Campaign.instance;
            // Insane, its floor and ironman must all be set before complete() for the win to count
            // toward the ironman completion total checked below.
            run.difficulty = Campaign.Difficulty.INSANE;
            run.minDifficulty = Campaign.Difficulty.INSANE;
            run.ironman = true;
            run.complete();
            StartMenuHelpers.ReturnToMainMenu(game);

            // The announcements come one per Next, the Foon first and the challenges second, and
            // only then the main menu.
            Assert.True(StartMenuHelpers.Shows(game, "Foon unlocked"));
            MenuJobHelpers.Click(game, "Next");
            Assert.True(StartMenuHelpers.Shows(game, "Challenges unlocked"));
            MenuJobHelpers.Click(game, "Next");
            Assert.True(StartMenuHelpers.Shows(game, "New Game"));

            // These flags live in VB_Persist rather than the run save, so clearing showFoonUnlock
            // and setting challengeUnlockShown keeps the announcements from returning.
            SaveData progress = MenuJobHelpers.ReadSave(game, "VB_Persist");
            Assert.False(progress.GetValue<bool>("campaign.showFoonUnlock"));
            Assert.True(progress.GetValue<bool>("campaign.challengeUnlockShown"));
            Assert.Equal(1, progress.GetValue<int>("campaign.ironmanHardBastardCompletions"));
        }
    }

    [Fact]
    public void J05_PressingStartSignsTheUserInAndOpensTheMainMenu()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // Nothing in the game enters this state on a desktop: a console build's start would.
            StartMenuLanding.instance.state = StartMenuLanding.State.USER_ENGAGEMENT;
            game.Host.Frames(1);
            Assert.False(StartMenuHelpers.Shows(game, "New Game"));

            MenuJobHelpers.Click(game, "Start");
            // Start moves the state straight to MAIN_MENU.
            Assert.Equal(StartMenuLanding.State.MAIN_MENU, StartMenuLanding.instance.state);
            Assert.True(StartMenuHelpers.Shows(game, "New Game"));
        }
    }

    [Fact]
    public void J98_ADemoDeathOffersARestartThatLoadsTheDemoRunAgain()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // After console demo the menu offers a Demo button instead of New Game.
            game.Host.Run("console demo");
            game.Host.Frames(1);
            Assert.False(StartMenuHelpers.Shows(game, "New Game"));
            MenuJobHelpers.Click(game, "Demo");
            CampaignFlowHelpers.Settle(game);
            Assert.Equal("campaignflow", MenuJobHelpers.ActiveScene);
            // Runs started from the demo carry a guid beginning with "demo-".
            Assert.StartsWith("demo-", Campaign.instance.guid);

            // A death between missions (the console's, as the star map's hazards deal it).
            game.Host.Run("console die");
            game.Host.Frames(2);
            Assert.True(StartMenuHelpers.Shows(game, "The demo will restart."));
            // Setting startDepth to 3 before Restart lets the reset to 0 below show that the demo
            // run is loaded again rather than kept.
            Campaign.instance.startDepth = 3;

            MenuJobHelpers.Click(game, "Restart");
            game.Host.Frames(3);
            // The dialog counts as closed if its instance is gone or is no longer showing.
            Assert.False(DemoRestartDialog.instance != null && DemoRestartDialog.instance.isShowing);
            Assert.Equal(0, Campaign.instance.startDepth);
            Assert.Equal("campaignflow", MenuJobHelpers.ActiveScene);
        }
    }
}
