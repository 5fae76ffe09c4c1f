using System;
using System.IO;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InputLanguageJobTests
{
    [Fact]
    public void J24_TheLanguagePageAndTheDropdownSwitchTheGamesText()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            MenuJobHelpers.Click(game, "Language");
            MenuJobHelpers.Click(game, "French");
            Assert.Equal("French", LocalizationManager.CurrentLanguage);
            Assert.True(StartMenuHelpers.Shows(game, "Nouvelle partie"));
            Assert.Equal("French", SaveData.Load(Path.Combine(game.DataDir, "options.xml")).GetValue<string>("language"));

            Dropdown dropdown = null;
            game.Build(() => dropdown = new GameObject("Languages", typeof(Dropdown), typeof(SetLanguageDropdown)).GetComponent<Dropdown>());
            Assert.Equal("French", dropdown.options[dropdown.value].text);
            dropdown.value = dropdown.options.FindIndex(o => o.text == "English");
            Assert.Equal("New Game", ScriptLocalization.Get("PauseMenu/NewGame"));
        }
    }

    [Fact]
    public void J25_RightToLeftTextIsReorderedLineByLineAroundLatinWords()
    {
        // Hebrew letters alef, bet, gimel, dalet; each line is put into drawing order on its own.
        Assert.Equal("\u05D1\u05D0" + Environment.NewLine + "\u05D3\u05D2", RTLFixer.Fix("\u05D0\u05D1\n\u05D2\u05D3"));
        string mixed = RTLFixer.Fix("Score \u05D0\u05D1", false);
        Assert.StartsWith("Score ", mixed);
        Assert.Contains("\u05D1\u05D0", mixed);
        // The one-argument form writes digits as Eastern Arabic numerals.
        Assert.Contains("\u0661\u0662", RTLFixer.Fix("\u05D0\u05D1 12"));
    }

    [Fact]
    public void J26_GameplayInputActsUntilThePauseMenuTakesIt()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            MenuJobHelpers.LoadMission(game);
            FL_FPPlayerEventHandler player = PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>();
            game.Host.Press("Crouch");
            Assert.True(player.Crouch.Active);

            game.Host.Press("Menu");
            game.Host.Frames(1);
            game.Host.Press("Crouch");
            Assert.True(player.Crouch.Active);
            Assert.False(player.InputAllowGameplay.Get());

            game.Host.Press("Cancel");
            game.Host.Frames(1);
            game.Host.Press("Crouch");
            Assert.False(player.Crouch.Active);
        }
    }

    [Fact]
    public void J27_APadsStickMovesTheMenuCursorBetweenButtonsAndItsButtonPressesTheOneItIsOn()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            game.Host.Run("pad connect");
            // The first push snaps the cursor to the nearest button (Quit, bottom left), the next steps right.
            game.Host.Run("key Pad/Left Stick Right");
            Assert.Equal(FUI.CursorInputType.GAMEPAD, FUI.getCursorInputType());
            game.Host.Run("wait 1");
            game.Host.Run("key Pad/Left Stick Right");
            game.Host.Run("wait 1");
            game.Host.Run("key Pad/A");
            game.Host.Frames(2);
            Assert.True(PauseMenu.instance.isShowing());
            Assert.True(StartMenuHelpers.Shows(game, "Graphics"));
        }
    }

    [Fact]
    public void J29_DamageRumblesThePadForItsDuration()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Rewired.Joystick pad = MenuJobHelpers.Pad(game);
            MenuJobHelpers.LoadMission(game);
            FL_PlayerDamageHandler health = PlayerPersistence.instance.GetComponent<FL_PlayerDamageHandler>();
            Transform shooter = new GameObject("Shooter").transform;
            health.Damage(new FL_DamageInfo(10f, shooter, shooter, vp_DamageInfo.DamageType.Bullet, null));
            Assert.Equal(0.6f, pad.GetVibration(0), 3);
            game.Host.Frames(61);
            Assert.Equal(0f, pad.GetVibration(0));
        }
    }

    [Fact]
    public void J88_ConsoleCommandsTypedAtTheStartChangeTheRun()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // A command that throws is logged and the next one runs.
            game.Host.Run("console volume abc");
            Assert.Contains(game.Log, line => line.Contains("FormatException"));
            game.Host.Run("console god");
            game.Host.Run("console difficulty 4");
            Assert.True(PlayerPersistence.instance.GetComponent<FL_PlayerDamageHandler>().invulnerable);
            Assert.Equal(Campaign.Difficulty.INSANE, Campaign.instance.difficulty);
            Assert.Contains("difficulty = INSANE (4)", DevConsole.Console.lines);

            // The frame-time display is drawn over the screen once switched on.
            game.Host.Run("console fps");
            game.Host.Run("wait 1");
            Assert.Contains(game.Host.Shown(), t => t.text.StartsWith("RAW: 16.7 ms"));
        }
    }
}
