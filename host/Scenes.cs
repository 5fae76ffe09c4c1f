// The start's scene builders and prefabs. Scenes are not shipped: each builder makes a scene's
// objects with the game's own components and the values their inspector fields need.
using UnityEngine.SceneManagement;

static class Scenes
{
    public static void Register()
    {
        SceneManager.Register(GameHost.FirstScene, StartMenu);
    }

    /// The main menu.
    static void StartMenu()
    {
    }
}
