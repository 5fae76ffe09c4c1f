using UnityEngine;
using Xunit;

public class StartMenuTests
{
    [Fact]
    public void J02_OneCampaignIsKeptAndANewOneLoadsTheProgressSaved()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Campaign first = Campaign.instance;
            Assert.NotEqual(string.Empty, first.guid);
            first.completions = 2;
            first.challengeModes[0].score = 4;
            first.savePersistentData();

            // The scene's own Campaign gives way to the kept one, whose completions unlock the
            // challenges (the menu says so once and saves that it did).
            StartMenuHelpers.Load(game, StartMenuScene.Name);
            Assert.Same(first, Campaign.instance);
            Assert.Single(Object.FindObjectsOfType<Campaign>());
            Assert.True(StartMenuHelpers.Shows(game, "Challenges unlocked"));

            // A run's end destroys the campaign; the menu's new one reads the persistent save and
            // awards the challenge points not shown yet.
            StartMenuHelpers.ReturnToMainMenu(game);
            Campaign second = Campaign.instance;
            Assert.True(first == null);
            Assert.NotEqual(first.guid, second.guid);
            Assert.Equal(2, second.completions);
            Assert.True(second.challengeUnlockShown);
            Assert.Equal(4, second.challengeModes[0].score);
            Assert.True(StartMenuHelpers.Shows(game, "+4"));
        }
    }

    [Fact]
    public void J03_OnePlayerIsKeptAcrossLoadsUntilTheMenuReplacesIt()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            PlayerPersistence player = PlayerPersistence.instance;
            player.transform.position = new Vector3(5f, 0f, 0f);

            // The scene's copy hands its pose to the kept player and goes (the kept one is away
            // while the menu shows).
            StartMenuHelpers.Load(game, StartMenuScene.Name);
            Assert.Same(player, PlayerPersistence.instance);
            Assert.Empty(Object.FindObjectsOfType<PlayerPersistence>());
            Assert.Equal(Vector3.zero, player.transform.position);

            // Back to the menu from a run, the menu's new player replaces the old one.
            StartMenuHelpers.ReturnToMainMenu(game);
            Assert.True(player == null);
            Assert.NotNull(PlayerPersistence.instance);
            Assert.Empty(Object.FindObjectsOfType<PlayerPersistence>());
        }
    }

    [Fact]
    public void J08_MainMenuButtonsOpenTheOptionsPageAndConfirmQuitting()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Assert.True(StartMenuHelpers.Shows(game, "New Game"));
            Assert.False(StartMenuHelpers.Shows(game, "Continue"));

            Assert.True(StartMenuHelpers.Click(game, "Options"));
            Assert.True(PauseMenu.instance.isShowing());
            Assert.True(StartMenuHelpers.Shows(game, "Graphics"));
            game.Host.Press("Cancel");
            game.Host.Frames(1);
            Assert.False(PauseMenu.instance.isShowing());

            Assert.True(StartMenuHelpers.Click(game, "Quit"));
            Assert.Equal(StartMenuLanding.State.CONFIRM_QUIT, StartMenuLanding.instance.state);
            Assert.True(StartMenuHelpers.Shows(game, "Quit the game?"));
            Assert.True(StartMenuHelpers.Click(game, "Quit"));
            Assert.True(game.Host.QuitRequested);
        }
    }
}
