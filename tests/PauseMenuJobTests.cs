/*
 * Drives the pause menu and the options screens through GameBoot's host as a player would, by
 * pressing inputs, clicking labels and sliding controls, then checks each result where it lands:
 * the paused flag, the events and values recorded by AkSoundEngine, the Options singleton, the
 * options.xml written under the boot's DataDir, the campaign save and the active scene. Each test
 * boots its own GameBoot and disposes it at the end of its using block. Tests that need the
 * in-play pause menu first load a mission with MenuJobHelpers.LoadMission, since Menu is pressed
 * from play. Frames are run after a press so the asserts read what those frames produced.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PauseMenuJobTests
{
    [Fact]
    public void J15_MenuPausesTheMissionAndBackResumesIt()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            MenuJobHelpers.LoadMission(game);
            // One frame is run after Menu before the checks, which expect the menu shown, its
            // "Paused" title drawn and the game paused.
            game.Host.Press("Menu");
            game.Host.Frames(1);
            Assert.True(PauseMenu.instance.isShowing());
            Assert.True(StartMenuHelpers.Shows(game, "Paused"));
            // Pausing is checked both on vp_Gameplay.IsPaused and on the "PAUSE" event, so a menu
            // that shows without pausing fails here.
            Assert.True(vp_Gameplay.IsPaused);
            Assert.True(AkSoundEngine.posted.ContainsKey("PAUSE"));

            // Cancel backs out of the pause menu; two frames run before checking that it closed,
            // play resumed and "UNPAUSE" was posted.
            game.Host.Press("Cancel");
            game.Host.Frames(2);
            Assert.False(PauseMenu.instance.isShowing());
            Assert.False(vp_Gameplay.IsPaused);
            Assert.True(AkSoundEngine.posted.ContainsKey("UNPAUSE"));
        }
    }

    [Fact]
    public void J16_AudioOptionsReachTheSoundEngineAndAreReadBackOnTheNextStart()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            MenuJobHelpers.Click(game, "Options");
            MenuJobHelpers.Click(game, "Audio");
            // Sliding Volume down is expected to reach 0, read from the RTPC table under the key
            // ("Volume", null) that the sound engine recorded.
            MenuJobHelpers.Slide(game, "Volume", false);
            // Night mode turned on is expected as the "NightMode" state set to "On".
            MenuJobHelpers.Slide(game, "Night mode", true);
            Assert.Equal(0f, AkSoundEngine.rtpcValues[("Volume", null)]);
            Assert.Equal("On", AkSoundEngine.states["NightMode"]);
            // The first Back leaves the Audio screen and the second leaves Options.
            MenuJobHelpers.Click(game, "Back");
            MenuJobHelpers.Click(game, "Back");
            // The next scene's own Options copy leaves the sound engine as set.
            MenuJobHelpers.LoadMission(game);
            Assert.Equal(0f, AkSoundEngine.rtpcValues[("Volume", null)]);
            Assert.Equal("On", AkSoundEngine.states["NightMode"]);

            // The next start on the same data reads them back.
            using (GameBoot next = new GameBoot(dataDir: game.DataDir))
            {
                // A second GameBoot over the first one's DataDir reads the options back from disk:
                // volume 0 and night mode come from the first run, while musicVolume, never
                // touched, reads 100.
                Assert.Equal(0f, Options.instance.volume);
                Assert.True(Options.instance.audioNightMode);
                Assert.Equal(100f, Options.instance.musicVolume);
            }
        }
    }

    [Fact]
    public void J17_AnAppliedGraphicsChangeIsKeptAndSavedWhenConfirmed()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            MenuJobHelpers.Click(game, "Options");
            MenuJobHelpers.Click(game, "Graphics");
            // Sliding only previews the value: the slider's label reads 45° while
            // Options.instance.fov still holds 60 until Apply.
            MenuJobHelpers.Slide(game, "Field of view", false);
            Assert.Equal("45°", MenuJobHelpers.SliderValue(game, "Field of view"));
            Assert.Equal(60f, Options.instance.fov);

            // Apply puts 45 into Options and asks "Keep changes?"; Keep returns to the graphics
            // screen and writes fov to options.xml, which the next assert reads back.
            MenuJobHelpers.Click(game, "Apply");
            Assert.True(StartMenuHelpers.Shows(game, "Keep changes?"));
            Assert.Equal(45f, Options.instance.fov);
            MenuJobHelpers.Click(game, "Keep");
            Assert.True(StartMenuHelpers.Shows(game, "Field of view"));
            Assert.Equal(45f, SaveData.Load(Path.Combine(game.DataDir, "options.xml")).GetValue<float>("fov"));
            // The player's view takes it in play.
            game.Host.Press("Cancel");
            game.Host.Press("Cancel");
            MenuJobHelpers.LoadMission(game);
            Assert.Equal(45f, PlayerPersistence.instance.GetComponentInChildren<FL_FPCamera>().Camera.fieldOfView);
        }
    }

    [Fact]
    public void J18_ControllerOptionsAreSavedOnBack()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // The pad's picture and labels are the running platform's, wherever its layout stands.
            var screen = Object.FindObjectOfType<ControllerOptionsScreen>();
            // The console layout has no labels and is put first; screen.controllerLayouts[0] is
            // read before the array is replaced, so the original first layout moves to the second
            // slot.
            var console = new ControllerOptionsScreen.ControllerLayoutInfo { platform = PlatformManager.PlatformType.CONSOLE, controllerLabels = new ControllerOptionsScreen.ControllerLabel[0] };
            screen.controllerLayouts = new[] { console, screen.controllerLayouts[0] };
            MenuJobHelpers.Click(game, "Options");
            MenuJobHelpers.Click(game, "Controller");
            Assert.True(StartMenuHelpers.Shows(game, "Fire"));
            // Invert gamepad is turned on and Rumble off; neither is expected in options.xml until
            // Back.
            MenuJobHelpers.Slide(game, "Invert gamepad", true);
            MenuJobHelpers.Slide(game, "Rumble", false);
            MenuJobHelpers.Click(game, "Back");

            // Back lands on the options list, where "Audio" shows.
            Assert.True(StartMenuHelpers.Shows(game, "Audio"));
            SaveData saved = SaveData.Load(Path.Combine(game.DataDir, "options.xml"));
            Assert.True(saved.GetValue<bool>("gamepadInvert"));
            // The default of true means a missing "rumble" key fails this assert instead of
            // passing as false.
            Assert.False(saved.GetValue<bool>("rumble", true));
        }
    }

    [Fact]
    public void J19_ADifficultyLoweredInARunIsKeptAsTheEasiestPlayedAndSaved()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            MenuJobHelpers.LoadMission(game);
            game.Host.Press("Menu");
            MenuJobHelpers.Click(game, "Difficulty");
            // Lowering the difficulty to CAKEWALK in a run also moves minDifficulty there and
            // writes campaign.difficulty 0 to the save; the -1 default keeps a missing key from
            // matching.
            MenuJobHelpers.Slide(game, "Difficulty", false);
            MenuJobHelpers.Click(game, "Back");

            Assert.Equal(Campaign.Difficulty.CAKEWALK, Campaign.instance.difficulty);
            Assert.Equal(Campaign.Difficulty.CAKEWALK, Campaign.instance.minDifficulty);
            Assert.Equal(0, MenuJobHelpers.ReadSave(game).GetValue<int>("campaign.difficulty", -1));
            // Back from the difficulty screen returns to the pause menu, not to play.
            Assert.True(StartMenuHelpers.Shows(game, "Paused"));
        }
    }

    [Fact]
    public void J20_QuittingFromAMissionWarnsThatItsProgressIsLost()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            MenuJobHelpers.LoadMission(game);
            game.Host.Press("Menu");
            // The pause menu's Quit only opens a warning; the warning's own Quit is what sets
            // QuitRequested on the host.
            MenuJobHelpers.Click(game, "Quit");
            Assert.True(StartMenuHelpers.Shows(game, "Quit the game? Progress in this mission will be lost."));
            MenuJobHelpers.Click(game, "Quit");
            Assert.True(game.Host.QuitRequested);
        }
    }

    [Fact]
    public void J21_RestartConfirmedGoesBackToTheMainMenuKeepingTheSave()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            MenuJobHelpers.LoadMission(game);
            // The run is saved first so a save file exists, and the Campaign reference is kept to
            // check after the restart.
            Campaign run = Campaign.instance;
            run.Save();
            game.Host.Press("Menu");
            MenuJobHelpers.Click(game, "Restart");
            Assert.True(StartMenuHelpers.Shows(game, "Restart the mission? Progress in this mission will be lost."));
            MenuJobHelpers.Click(game, "Restart");
            // Four frames let the scene change to the start menu complete.
            game.Host.Frames(4);

            Assert.Equal(StartMenuScene.Name, MenuJobHelpers.ActiveScene);
            // run == null uses Unity's overloaded equality, true once the Campaign object is
            // destroyed although the reference is still held.
            Assert.True(run == null);
            Assert.True(File.Exists(MenuJobHelpers.SaveFile(game)));
            // The save is kept, so the start menu offers "Continue".
            Assert.True(StartMenuHelpers.Shows(game, "Continue"));
        }
    }

    [Fact]
    public void J22_LosingTheLastPadPausesUntilContinueIsChosen()
    {
        using (GameBoot game = ShipTestHelpers.NewGame())
        {
            // A pad is connected and then disconnected, leaving none.
            game.Host.Run("pad connect");
            game.Host.Run("pad disconnect");
            game.Host.Frames(1);
            Assert.True(StartMenuHelpers.Shows(game, "Controller Disconnected."));
            // WantsPause stays true while the notice shows and is expected to clear only after its
            // Continue.
            Assert.True(ControllerWatcher.Instance.WantsPause());

            // Back (the keyboard's Escape) doesn't dismiss the notice; only its button does.
            game.Host.Run("key Escape");
            game.Host.Frames(1);
            Assert.True(PauseMenu.instance.isShowing());
            MenuJobHelpers.Click(game, "Continue");
            Assert.False(PauseMenu.instance.isShowing());
            Assert.False(ControllerWatcher.Instance.WantsPause());
        }
    }
}
