// The rules and error paths that the start menu's and the pause menu's jobs rest on.
using System;
using System.IO;
using System.Linq;
using Rewired;
using UnityEngine;
using Xunit;

public class MenuRuleTests
{
    static string OptionsFile(GameBoot game) => Path.Combine(game.DataDir, "options.xml");

    [Fact]
    public void AppliedGraphicsRevertAfterTenSecondsUnlessKeptAndBackWaitsForApplyOrCancel()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            MenuJobHelpers.Click(game, "Options");
            MenuJobHelpers.Click(game, "Graphics");
            MenuJobHelpers.Slide(game, "Field of view", false);

            // A change not applied holds Back (the key too) until it is applied or cancelled.
            game.Host.Press("Cancel");
            game.Host.Frames(1);
            Assert.True(StartMenuHelpers.Shows(game, "Field of view"));
            MenuJobHelpers.Click(game, "Cancel");
            Assert.Equal("60°", MenuJobHelpers.SliderValue(game, "Field of view"));

            MenuJobHelpers.Slide(game, "Field of view", false);
            MenuJobHelpers.Click(game, "Apply");
            game.Host.Frames(590);
            Assert.True(StartMenuHelpers.Shows(game, "Keep changes?"));
            Assert.True(StartMenuHelpers.Shows(game, "Reverting in 1 seconds"));
            Assert.Equal(45f, Options.instance.fov);
            game.Host.Frames(12);
            Assert.True(StartMenuHelpers.Shows(game, "Field of view"));
            Assert.Equal(60f, Options.instance.fov);
            Assert.False(File.Exists(OptionsFile(game)));

            // Discard reverts at once.
            MenuJobHelpers.Slide(game, "Field of view", false);
            MenuJobHelpers.Click(game, "Apply");
            MenuJobHelpers.Click(game, "Discard");
            Assert.Equal(60f, Options.instance.fov);
            Assert.Equal("60°", MenuJobHelpers.SliderValue(game, "Field of view"));
        }
    }

    [Fact]
    public void OptionsPagesWriteTheFileOnlyWhenSomethingChanged()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            MenuJobHelpers.Click(game, "Options");
            MenuJobHelpers.Click(game, "Audio");
            MenuJobHelpers.Click(game, "Back");
            MenuJobHelpers.Click(game, "Controller");
            MenuJobHelpers.Click(game, "Back");
            Assert.False(File.Exists(OptionsFile(game)));

            // A file that can't be read leaves the defaults, and says so.
            File.WriteAllText(OptionsFile(game), "not a save");
            UnityEngine.Object.Destroy(Options.instance.gameObject);
            game.Host.Frames(1);
            game.Build(() => SceneParts.Options());
            Assert.Equal(100f, Options.instance.volume);
            Assert.Contains(game.Log, l => l.StartsWith("[Options] Could not read"));
        }
    }

    [Fact]
    public void TheLanguageChosenIsTheOneTheNextStartShows()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            try
            {
                MenuJobHelpers.Click(game, "Language");
                MenuJobHelpers.Click(game, "French");
                I2.Loc.LocalizationManager.CurrentLanguage = "English";
                UnityEngine.Object.Destroy(Options.instance.gameObject);
                game.Host.Frames(1);
                game.Build(() => SceneParts.Options());
                Assert.Equal("French", I2.Loc.LocalizationManager.CurrentLanguage);
            }
            finally
            {
                I2.Loc.LocalizationManager.CurrentLanguage = "English";
            }
        }
    }

    /// Saves a run left as set, then continues it from the menu.
    static GameBoot ContinueRun(Action<Campaign> leave)
    {
        GameBoot game = StartMenuHelpers.Boot();
        Campaign run = Campaign.instance;
        leave(run);
        run.Save();
        StartMenuHelpers.ReturnToMainMenu(game);
        MenuJobHelpers.StandIn("campaignflow");
        MenuJobHelpers.StandIn("ColdOpen_Ship");
        MenuJobHelpers.Click(game, "Continue");
        game.Host.Frames(4);
        return game;
    }

    [Fact]
    public void ContinueResumesAsTheRunWasLeft()
    {
        // No clone has died yet: the cold open again.
        using (GameBoot game = ContinueRun(run => run.respawns = 0))
            Assert.Equal("ColdOpen_Ship", MenuJobHelpers.ActiveScene);

        // Left in a mission: the map and the mission's haul are lost, a new clone comes.
        using (GameBoot game = ContinueRun(run =>
        {
            run.respawns = 1;
            run.getInventory().missionInventory.Add(Content.Scrap);
        }))
        {
            Assert.Equal("campaignflow", MenuJobHelpers.ActiveScene);
            Assert.True(Campaign.instance.respawning);
            Assert.Empty(Campaign.instance.getInventory().missionInventory);
        }

        // An ironman run left in a mission is over: the save goes and the menu comes back.
        using (GameBoot game = ContinueRun(run => { run.respawns = 1; run.ironman = true; }))
        {
            Assert.Equal(StartMenuScene.Name, MenuJobHelpers.ActiveScene);
            Assert.False(File.Exists(MenuJobHelpers.SaveFile(game)));
            Assert.False(StartMenuHelpers.Shows(game, "Continue"));
        }
    }

    [Fact]
    public void ContinueOnASaveThatCantBeReadLeavesTheMenuAsItWas()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            File.WriteAllText(MenuJobHelpers.SaveFile(game), "<SaveData name=\"VB\"><int key=\"campaign.respawns\">");
            game.Host.Frames(1);
            MenuJobHelpers.Click(game, "Continue");
            game.Host.Frames(3);
            Assert.Contains(game.Log, l => l.Contains("XmlException"));
            Assert.Equal(StartMenuScene.Name, MenuJobHelpers.ActiveScene);
            Assert.Equal(0, Campaign.instance.respawns);
            Assert.True(StartMenuHelpers.Shows(game, "New Game"));
        }
    }

    [Fact]
    public void ANewGameOverASaveIsConfirmedFirstAndThenDefaultsToHard()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Campaign.instance.Save();
            game.Host.Frames(1);
            MenuJobHelpers.Click(game, "New Game");
            Assert.True(StartMenuHelpers.Shows(game, "Start a new game? The current game will be lost."));
            MenuJobHelpers.Click(game, "Cancel");
            Assert.Equal(StartMenuLanding.State.MAIN_MENU, StartMenuLanding.instance.state);

            MenuJobHelpers.Click(game, "New Game");
            MenuJobHelpers.Click(game, "New Game");
            Assert.Equal("Hard", MenuJobHelpers.SliderValue(game, "Difficulty"));
            Assert.True(StartMenuLanding.instance.showTutorial);
        }
    }

    [Fact]
    public void RunOptionsOpenAfterAFirstCompletionAndSkipTheTutorialToTheFlow()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // Before a completion, ironman can't be switched on.
            MenuJobHelpers.Click(game, "New Game");
            MenuJobHelpers.Slide(game, "Ironman", true);
            Assert.Equal("No", MenuJobHelpers.SliderValue(game, "Ironman"));
            Assert.False(StartMenuHelpers.Shows(game, "Tutorial"));
            MenuJobHelpers.Click(game, "Cancel");

            Campaign.instance.completions = 1;
            Campaign.instance.challengeUnlockShown = true;
            Campaign.instance.tutorialLocations.Add(new Campaign.TutorialLocation());
            MenuJobHelpers.Click(game, "New Game");
            MenuJobHelpers.Slide(game, "Ironman", true);
            MenuJobHelpers.Slide(game, "Time pressure", true);
            MenuJobHelpers.Slide(game, "Weapon restriction", true);
            Assert.Equal("No", MenuJobHelpers.SliderValue(game, "Tutorial"));
            MenuJobHelpers.StandIn("campaignflow");
            MenuJobHelpers.Click(game, "Next");
            game.Host.Frames(130);

            Campaign run = Campaign.instance;
            Assert.True(run.ironman && run.timePressure);
            Assert.Equal(Campaign.WeaponRestriction.ALL, run.weaponRestriction);
            Assert.True(run.tutorialLocations[0].completed);
            Assert.False(run.inMission);
            Assert.Equal("campaignflow", MenuJobHelpers.ActiveScene);
        }
    }
}
