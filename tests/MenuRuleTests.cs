// The rules and error paths that the start menu's and the pause menu's jobs rest on.
using System.IO;
using System.Linq;
using Rewired;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test boots its own game in a using block, so the game is disposed when the test ends and
/// its menu state, options file and save stay within that test.
/// </summary>
public class MenuRuleTests
{
    /// <summary>
    /// The path is built from the booted game's own data directory. A later GameBoot given the same
    /// DataDir therefore reads exactly the file a test wrote, or expects to be absent.
    /// </summary>
    static string OptionsFile(GameBoot game) => Path.Combine(game.DataDir, "options.xml");

    /// <summary>
    /// One step left on the Field of view slider takes it from its default of 60° to 45°, the value
    /// read back once applied. The test tries Back while the change is pending, then lets the
    /// keep-changes countdown run out, and finally presses Discard. Each path ends with both the
    /// value and the slider back at 60.
    /// </summary>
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
            // One frame is enough for the key to be handled. The page still showing proves the
            // pending change held Back instead of leaving the page.
            game.Host.Frames(1);
            Assert.True(StartMenuHelpers.Shows(game, "Field of view"));
            MenuJobHelpers.Click(game, "Cancel");
            // Cancel rolls back the slider's shown text as well as the option, so the page and the
            // option agree before the next step.
            Assert.Equal("60°", MenuJobHelpers.SliderValue(game, "Field of view"));

            MenuJobHelpers.Slide(game, "Field of view", false);
            MenuJobHelpers.Click(game, "Apply");
            // After 590 frames the question is still up with one second left, and the applied 45
            // is still in force.
            game.Host.Frames(590);
            Assert.True(StartMenuHelpers.Shows(game, "Keep changes?"));
            Assert.True(StartMenuHelpers.Shows(game, "Reverting in 1 seconds"));
            Assert.Equal(45f, Options.instance.fov);
            // Twelve more frames, 602 in all, carry the countdown past its end. The page returns
            // and the value goes back to 60. Since the net change is nothing, no options file has
            // been written.
            game.Host.Frames(12);
            Assert.True(StartMenuHelpers.Shows(game, "Field of view"));
            Assert.Equal(60f, Options.instance.fov);
            Assert.False(File.Exists(OptionsFile(game)));

            // Discard reverts at once.
            MenuJobHelpers.Slide(game, "Field of view", false);
            MenuJobHelpers.Click(game, "Apply");
            MenuJobHelpers.Click(game, "Discard");
            Assert.Equal(60f, Options.instance.fov);
            // Both the option and the slider text are checked because the revert has to reach the
            // page as well as Options.instance.
            Assert.Equal("60°", MenuJobHelpers.SliderValue(game, "Field of view"));
        }
    }

    /// <summary>
    /// Opening the Audio and Controller pages and backing straight out is not a change, so the file
    /// must still be missing afterwards. The test then plants an unreadable file to cover the
    /// read-error path.
    /// </summary>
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

            // A file that can't be read leaves the next start's defaults, and says so.
            File.WriteAllText(OptionsFile(game), "not a save");
            // The second boot over the same directory is the next start. It is disposed inside the
            // first game's using block, before the outer game.
            using (GameBoot next = new GameBoot(dataDir: game.DataDir))
            {
                // Options.instance now reflects the second boot. Its volume of 100 is the default,
                // kept because the planted text could not be read.
                Assert.Equal(100f, Options.instance.volume);
                Assert.Contains(next.Log, l => l.StartsWith("[Options] Could not read"));
            }
        }
    }

    /// <summary>
    /// The planted save opens an int element and never closes it, so reading it fails with an
    /// XmlException. The checks show that the failed Continue changed nothing: the scene, the
    /// campaign's respawn count and the main menu are as before.
    /// </summary>
    [Fact]
    public void ContinueOnASaveThatCantBeReadLeavesTheMenuAsItWas()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            File.WriteAllText(MenuJobHelpers.SaveFile(game), "<SaveData name=\"VB\"><int key=\"campaign.respawns\">");
            // A frame passes between writing the save and clicking Continue. Three more frames
            // after the click let the attempt run and fail before the checks.
            game.Host.Frames(1);
            MenuJobHelpers.Click(game, "Continue");
            game.Host.Frames(3);
            Assert.Contains(game.Log, l => l.Contains("XmlException"));
            Assert.Equal(StartMenuScene.Name, MenuJobHelpers.ActiveScene);
            Assert.Equal(0, Campaign.instance.respawns);
            Assert.True(StartMenuHelpers.Shows(game, "New Game"));
        }
    }

    /// <summary>
    /// Campaign.Save puts a save in place, so New Game has a game to lose and asks first, and
    /// Cancel leaves the landing in MAIN_MENU. The second time New Game is clicked twice: the first
    /// click opens the same question and the second answers it. That leads to the run settings,
    /// where Difficulty reads Hard and the tutorial is on.
    /// </summary>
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

    /// <summary>
    /// The first half shows the locked state before any completion: sliding Ironman up leaves it at
    /// No, and there is no Tutorial row. The second half sets a completion and switches on the
    /// three run options, each with one upward step. For Weapon restriction, one step gives ALL, as
    /// checked after the run starts.
    /// </summary>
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
            // The unlock flag is set together with the completion, in the same way
            // BootWithACompletion sets up its campaign.
            Campaign.instance.challengeUnlockShown = true;
            // A tutorial location has to exist for the skipped tutorial to be marked completed,
            // which the run's checks confirm.
            Campaign.instance.tutorialLocations.Add(new Campaign.TutorialLocation());
            MenuJobHelpers.Click(game, "New Game");
            MenuJobHelpers.Slide(game, "Ironman", true);
            MenuJobHelpers.Slide(game, "Time pressure", true);
            MenuJobHelpers.Slide(game, "Weapon restriction", true);
            Assert.Equal("No", MenuJobHelpers.SliderValue(game, "Tutorial"));
            MenuJobHelpers.Click(game, "Next");
            // 130 frames allow the move to the flow scene. The run is then out of a mission, in
            // campaignflow, with the options as picked.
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

public class PauseAndPadRuleTests
{
    /// <summary>
    /// The start menu refuses the pause menu. Inside a mission it opens at once, and the next scene
    /// load closes it within a frame.
    /// </summary>
    [Fact]
    public void ThePauseMenuOpensOnlyWhereAllowedAndIsClosedByALoad()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // The start menu's page denies it.
            game.Host.Press("Menu");
            game.Host.Frames(1);
            Assert.False(PauseMenu.instance.isShowing());

            MenuJobHelpers.LoadMission(game);
            game.Host.Press("Menu");
            Assert.True(PauseMenu.instance.isShowing());
            // Starting an additive load of steamtest closes the open pause menu within one frame.
            LoadScreen.instance.loadScene("steamtest", LoadScreen.POST_LOAD_BEHAVIOUR.NONE, UnityEngine.SceneManagement.LoadSceneMode.Additive);
            game.Host.Frames(1);
            Assert.False(PauseMenu.instance.isShowing());

            // Out of a mission, quitting is worded as quitting the game, which it does.
            game.Host.Frames(3);
            Campaign.instance.inMission = false;
            game.Host.Press("Menu");
            MenuJobHelpers.Click(game, "Quit");
            Assert.True(StartMenuHelpers.Shows(game, "Quit the game?"));
            MenuJobHelpers.Click(game, "Cancel");
            // Cancel on the quit question returns to the Paused page, not out of the menu.
            Assert.True(StartMenuHelpers.Shows(game, "Paused"));
        }
    }

    /// <summary>
    /// Two pads are connected and one is removed; with a pad still there, nothing pauses. The
    /// second removal comes during a load, and even with no pad left WantsPause stays false. Only
    /// the explicit check four frames later brings up the notice.
    /// </summary>
    [Fact]
    public void OnlyLosingTheLastPadPausesAndNotDuringALoad()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            MenuJobHelpers.Pad(game);
            MenuJobHelpers.Pad(game);
            game.Host.Run("pad disconnect");
            Assert.False(PauseMenu.instance.isShowing());
            Assert.False(ControllerWatcher.Instance.WantsPause());

            LoadScreen.instance.loadScene("steamtest", LoadScreen.POST_LOAD_BEHAVIOUR.NONE, UnityEngine.SceneManagement.LoadSceneMode.Additive);
            game.Host.Run("pad disconnect");
            Assert.False(ControllerWatcher.Instance.WantsPause());

            // A check when things settle finds no pad and shows the notice.
            game.Host.Frames(4);
            ControllerWatcher.Instance.DoControllerConnectionCheck();
            game.Host.Frames(1);
            Assert.True(StartMenuHelpers.Shows(game, "Controller Disconnected."));
        }
    }

    /// <summary>
    /// With the rumble option off, even 50 explosion damage leaves motor 0 at rest. With it on, a
    /// charge started by onWeaponCharge(0, 1, 1) ramps motor 1 up to 0.5 after 30 frames. The
    /// shot's 0.8 then replaces the ramp, and 20 frames after the shot the motor is back at zero.
    /// </summary>
    [Fact]
    public void RumbleFollowsTheOptionAndAChargeRampsUpUntilTheShot()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            MenuJobHelpers.LoadMission(game);
            Rewired.Joystick pad = MenuJobHelpers.Pad(game);
            Rumble rumble = PlayerPersistence.instance.rumble;
            Options.instance.rumble = false;
            rumble.onDamage(50f, vp_DamageInfo.DamageType.Explosion);
            Assert.Equal(0f, pad.GetVibration(0));

            Options.instance.rumble = true;
            rumble.onWeaponCharge(0f, 1f, 1f);
            game.Host.Frames(30);
            // The third argument of Assert.Equal is a precision, so the reading is rounded to one
            // decimal place before it is compared with 0.5.
            Assert.Equal(0.5f, pad.GetVibration(1), 1);
            rumble.onWeaponFire(0.8f, 0.25f);
            game.Host.Frames(5);
            Assert.Equal(0.8f, pad.GetVibration(1));
            game.Host.Frames(15);
            Assert.Equal(0f, pad.GetVibration(1));
        }
    }

    /// <summary>
    /// With a pad connected and two frames for the menu to open, seven down steps reach the last
    /// button. Accept1 picks it, and the same Accept1 then answers the question that opens, because
    /// the dialog's confirm button takes that input as its shortcut.
    /// </summary>
    [Fact]
    public void APadStepsDownThePausePageAndConfirmsWithTheDialogsShortcut()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            MenuJobHelpers.LoadMission(game);
            MenuJobHelpers.Pad(game);
            game.Host.Press("Menu");
            game.Host.Frames(2);
            // Down to the last button of the column, Quit; a step past the end stays there.
            for (int i = 0; i < 7; i++)
            {
                // Each step gets its own frame so it counts as a separate press.
                game.Host.Press("-Vertical Menu");
                game.Host.Frames(1);
                }
            game.Host.Press("Accept1");
            game.Host.Frames(2);
            // Inside a mission, the quit question also warns that progress in the mission is lost.
            Assert.True(StartMenuHelpers.Shows(game, "Quit the game? Progress in this mission will be lost."));

            // The dialog's buttons answer their own inputs wherever the cursor is.
            game.Host.Press("Accept1");
            game.Host.Frames(2);
            Assert.True(game.Host.QuitRequested);
        }
    }

    /// <summary>
    /// The weapons are found as children of FPSCamera. SetWeapon2 wields the dart gun at once and
    /// puts the pistol away. While the developer console is open, SetWeapon1 is ignored and the
    /// dart gun stays out. After the console closes, the same key brings out the pistol.
    /// </summary>
    [Fact]
    public void ASlotKeyWieldsItsWeaponExceptWhileTheConsoleIsOpen()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            MenuJobHelpers.LoadMission(game);
            Transform weapons = PlayerPersistence.instance.transform.Find("FPSCamera");
            game.Host.Press("SetWeapon2");
            Assert.True(weapons.Find("DartGun").gameObject.activeSelf);
            Assert.False(weapons.Find("Pistol").gameObject.activeSelf);

            DevConsole.Console.Open();
            game.Host.Press("SetWeapon1");
            Assert.True(weapons.Find("DartGun").gameObject.activeSelf);
            DevConsole.Console.Close();
            game.Host.Press("SetWeapon1");
            Assert.True(weapons.Find("Pistol").gameObject.activeSelf);
        }
    }
}

public class DemoAndLegacyRuleTests
{
    /// <summary>
    /// No dialog shows after 240 frames of idling in the demo, and the question has appeared by
    /// 310. Continue closes it and keeps the flow scene. After console die the save is present
    /// straight away. With no answer for 320 frames, the game returns to the start menu and the
    /// save is gone.
    /// </summary>
    [Fact]
    public void AnIdleDemoAsksIfAnyoneIsThereAndAnUnansweredDeathRestartsFromTheMenu()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            game.Host.Run("console demo");
            game.Host.Frames(1);
            MenuJobHelpers.Click(game, "Demo");
            CampaignFlowHelpers.Settle(game);
            game.Host.Frames(240);
            Assert.False(DemoRestartDialog.instance.isShowing);
            game.Host.Frames(70);
            Assert.True(StartMenuHelpers.Shows(game, "Are you still there?"));
            MenuJobHelpers.Click(game, "Continue");
            Assert.False(DemoRestartDialog.instance.isShowing);
            Assert.Equal(CampaignFlowScenes.Name, MenuJobHelpers.ActiveScene);

            // A death between missions, left unanswered.
            game.Host.Run("console die");
            Assert.True(File.Exists(MenuJobHelpers.SaveFile(game)));
            game.Host.Frames(320);
            Assert.Equal(StartMenuScene.Name, MenuJobHelpers.ActiveScene);
            Assert.False(File.Exists(MenuJobHelpers.SaveFile(game)));
        }
    }

    /// <summary>
    /// The older menu, opened by its scene name, begins with Submit. Picking Hard hides the
    /// difficulty choice, and 130 frames later the campaign is at HARD and the cold open scene is
    /// active.
    /// </summary>
    [Fact]
    public void TheOlderMenusNewGameStartsTheRunAtTheDifficultyPickedAfterTheComic()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            StartMenuHelpers.Open(game, "startmenu");
            game.Host.Press("Submit");
            MenuJobHelpers.Click(game, "Hard");
            Assert.False(StartMenuHelpers.Shows(game, "Hard"));
            game.Host.Frames(130);
            Assert.Equal(Campaign.Difficulty.HARD, Campaign.instance.difficulty);
            Assert.Equal("ColdOpen_Ship", MenuJobHelpers.ActiveScene);
        }
    }

    /// <summary>
    /// The value 7 is outside the levels, so the console leaves the difficulty at NORMAL and prints
    /// it with its number, 2. Setting the volume through the console writes it at once:
    /// options.xml, read back with SaveData.Load, holds 30.
    /// </summary>
    [Fact]
    public void TheConsolesDifficultyTakesOnlyTheFiveLevelsAndVolumeIsSaved()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            game.Host.Run("console difficulty 7");
            Assert.Equal(Campaign.Difficulty.NORMAL, Campaign.instance.difficulty);
            Assert.Contains("difficulty = NORMAL (2)", DevConsole.Console.lines);
            game.Host.Run("console volume 30");
            Assert.Equal(30f, SaveData.Load(Path.Combine(game.DataDir, "options.xml")).GetValue<float>("volume"));
        }
    }

    /// <summary>
    /// Cheat is held through every press. The four stray slot presses at the start show that
    /// earlier input does not spoil the sequence. Seven of the sequence's buttons are not enough,
    /// and the eighth opens the console. Releasing Cheat at the end lets go of the held input.
    /// </summary>
    [Fact]
    public void TheCheatSequenceHeldWithCheatOpensTheConsoleOnlyWhenWhole()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Input.Hold("Cheat");
            foreach (string button in new[] { "SetWeapon2", "SetWeapon2", "SetWeapon4", "SetWeapon1" })
                game.Host.Press(button);
            foreach (string button in ConsoleCommands.CHEAT_SEQUENCE.Take(7))
                game.Host.Press(button);
            Assert.False(DevConsole.Console.isOpen);
            game.Host.Press(ConsoleCommands.CHEAT_SEQUENCE[7]);
            Assert.True(DevConsole.Console.isOpen);
            Input.Release("Cheat");
        }
    }
}

/// <summary>
/// Each test here starts from the state the helper below sets up: one completion, with the
/// challenge unlock flag already set.
/// </summary>
public class ChallengeRuleTests
{
    /// <summary>
    /// The caller owns the returned game and disposes it. The single frame lets the menu run once
    /// with the completion in place before any click.
    /// </summary>
    static GameBoot BootWithACompletion()
    {
        GameBoot game = StartMenuHelpers.Boot();
        Campaign.instance.completions = 1;
        Campaign.instance.challengeUnlockShown = true;
        game.Host.Frames(1);
        return game;
    }

    [Fact]
    public void OpeningTheChallengesPlaysEachNewUnlockOnceAndRemembersIt()
    {
        using (GameBoot game = BootWithACompletion())
        {
            MenuJobHelpers.Click(game, "Challenges");
            // AkSoundEngine.posted is keyed by event name, so the unlock sound can be looked up.
            // The persistent save then records Brittle's unlock sequence as shown and Slippery's
            // as not.
            Assert.True(AkSoundEngine.posted.ContainsKey("Play_Challenge_Unlock"));
            SaveData progress = MenuJobHelpers.ReadSave(game, "VB_Persist");
            Assert.True(progress.GetValue<bool>("campaign.challenge.Brittle.unlockSequenceShown"));
            Assert.False(progress.GetValue<bool>("campaign.challenge.Slippery.unlockSequenceShown"));

            MenuJobHelpers.Click(game, "Back");
            // Removing the recorded event is what lets the second visit show that nothing was
            // posted again, even after 70 frames.
            AkSoundEngine.posted.Remove("Play_Challenge_Unlock");
            MenuJobHelpers.Click(game, "Challenges");
            game.Host.Frames(70);
            Assert.False(AkSoundEngine.posted.ContainsKey("Play_Challenge_Unlock"));
        }
    }

    /// <summary>
    /// Brittle is challengeModes[0], and at the default settings the page reports a score of 2 out
    /// of a possible 5. With a best score of 2, one step up in Difficulty shows one additional
    /// point. Adding Ironman and Time pressure reaches the maximum. A best score of 5 turns the
    /// text to Complete after a frame.
    /// </summary>
    [Fact]
    public void TheNewRunPageTellsWhatAChallengesSettingsAreWorth()
    {
        using (GameBoot game = BootWithACompletion())
        {
            CampaignMode brittle = Campaign.instance.challengeModes[0];
            MenuJobHelpers.Click(game, "Challenges");
            MenuJobHelpers.Click(game, "Brittle");
            MenuJobHelpers.Click(game, "Next");
            Assert.True(StartMenuHelpers.Shows(game, "These settings are worth 2"));
            Assert.True(StartMenuHelpers.Shows(game, "Choose harder settings to score up to 5"));

            brittle.score = 2;
            MenuJobHelpers.Slide(game, "Difficulty", true);
            Assert.True(StartMenuHelpers.Shows(game, "Additional points: 1"));
            MenuJobHelpers.Slide(game, "Ironman", true);
            MenuJobHelpers.Slide(game, "Time pressure", true);
            Assert.True(StartMenuHelpers.Shows(game, "Maximum selected"));

            brittle.score = 5;
            game.Host.Frames(1);
            Assert.True(StartMenuHelpers.Shows(game, "Complete"));
        }
    }
}
