using System;
using System.IO;
using System.Linq;
using I2.Loc;
using UnityEngine;
using Xunit;

public class InputLanguageJobTests
{
    [Fact]
    public void J23_J24_TheLanguageChosenSwitchesTheGamesTextAndIsTheOneTheNextStartShows()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            var trait = new CharacterTrait { tag = CharacterTrait.Tag.DEADEYE };
            Assert.Equal("English", LocalizationManager.CurrentLanguage);
            Assert.Equal("Deadeye", trait.getName());
            MenuJobHelpers.Click(game, "Language");
            MenuJobHelpers.Click(game, "French");
            Assert.Equal("French", LocalizationManager.CurrentLanguage);
            Assert.True(StartMenuHelpers.Shows(game, "Nouvelle partie"));
            Assert.Equal("Œil de lynx", trait.getName());
            Assert.Equal("French", SaveData.Load(Path.Combine(game.DataDir, "options.xml")).GetValue<string>("language"));

            // The next start on the same data: its options read the language back, and the older
            // start menu's language list shows it chosen; choosing English from it switches back.
            using (GameBoot next = new GameBoot(dataDir: game.DataDir))
            {
                next.Host.Frames(2);
                Assert.Equal("French", LocalizationManager.CurrentLanguage);
                Assert.True(StartMenuHelpers.Shows(next, "Nouvelle partie"));
                StartMenuHelpers.Open(next, "startmenu");
                MenuJobHelpers.Click(next, "French");
                MenuJobHelpers.Click(next, "English");
                Assert.Equal("New Game", ScriptLocalization.Get("PauseMenu/NewGame"));
            }
        }
    }

    [Fact]
    public void J25_RightToLeftTextIsFixedLineByLineAndAroundLatinWords()
    {
        // Hebrew letters alef, bet, gimel, dalet. Each line is put into drawing order on its own,
        // the lines kept in their order.
        Assert.Equal(RTLFixerTool.FixLine("\u05D0\u05D1") + Environment.NewLine + RTLFixerTool.FixLine("\u05D2\u05D3"), RTLFixer.Fix("\u05D0\u05D1\n\u05D2\u05D3"));
        // Latin words keep their place; a run of right-to-left words between them is fixed as one.
        Assert.Equal("Score " + RTLFixer.Fix("\u05D0\u05D1 \u05D2\u05D3 ") + "end ", RTLFixer.Fix("Score \u05D0\u05D1 \u05D2\u05D3 end", false));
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
    public void TheMouseButtonsFireAndUseAsAttackAndInteract()
    {
        // On the tug, its lens in a locker, the pistol wielded: the left button held fires it, the
        // right button opens the locker the player faces (the keyboard and mouse maps of the start).
        using (GameBoot game = Combat.Board(() => ShipTestHelpers.Location(null, 0, Content.Lens)))
        {
            Combat.Wield(game, Content.Pistol, 12);
            game.Host.Run("hold Mouse0");
            game.Host.Run("wait 60");
            game.Host.Run("release Mouse0");
            Assert.Equal(2, ThePlayer.Events.CurrentWeaponAmmoCount.Get());

            Container locker = Container.all.Single(c => c.GetComponent<vp_Inventory>().GetUnitCount(Content.Lens) == 1);
            ShipTestHelpers.Approach(game, locker.GetComponentInChildren<ContainerButton>());
            game.Host.Run("key Mouse1");
            Assert.True(locker.getIsOpen());
            Assert.Contains(Content.Lens, ThePlayer.Inventory.missionInventory);
            game.NoExceptions();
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
            // The mouse takes the cursor back as soon as it moves.
            game.Host.Run("mouse 960 540");
            Assert.Equal(FUI.CursorInputType.MOUSE, FUI.getCursorInputType());
        }
    }

    [Fact]
    public void J29_DamageRumblesThePadForItsDuration()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            MenuJobHelpers.LoadMission(game);
            Rewired.Joystick pad = MenuJobHelpers.Pad(game);
            // The console's death deals the last point of health (1 of 500: half strength and a
            // fiftieth of the other half).
            game.Host.Run("console die");
            Assert.Equal(0.51f, pad.GetVibration(0), 3);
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
