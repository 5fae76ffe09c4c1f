// Boots the start menu (startmenuV2) and drives it by what it shows, for the tests of the menu and
// of what follows it.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

static class StartMenuHelpers
{
    /// Boots the game into the start menu and runs the frames until the menu is drawn.
    public static GameBoot Boot()
    {
        var game = new GameBoot();
        game.Host.Frames(2);
        return game;
    }

    /// Clicks a text on the screen and runs the frames the click takes to land; false when the
    /// text isn't shown.
    public static bool Click(GameBoot game, string text)
    {
        bool shown = game.Host.Click(text);
        game.Host.Frames(2);
        return shown;
    }

    public static bool Shows(GameBoot game, string text) => game.Host.Texts().Any(t => t.text == text);

    /// Loads a scene as the game does between frames, and runs the frames until it is up.
    public static void Load(GameBoot game, string scene)
    {
        SceneManager.LoadScene(scene);
        game.Host.Frames(2);
    }

    /// Opens a scene by name with the developer console's `open`, as a user of the program does, and
    /// runs the frames until it is up.
    public static void Open(GameBoot game, string scene)
    {
        game.Host.Run("console open " + scene);
        game.Host.Frames(2);
    }

    /// Back to the main menu as a run does when it ends (Campaign.loadMainMenu), keeping the save.
    public static void ReturnToMainMenu(GameBoot game)
    {
        Campaign.instance.loadMainMenu(false);
        for (int i = 0; i < 10 && LoadScreen.instance.isLoading; i++)
            game.Host.Frames(1);
        game.Host.Frames(2);
    }
}
