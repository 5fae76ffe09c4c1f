// The start's scene builders and prefabs. Scenes are not shipped: each builder makes a scene's
// objects with the game's own components and the values their inspector fields need.
using UnityEngine;
using UnityEngine.SceneManagement;

static class Scenes
{
    public static void Register()
    {
        Content.Build();
        Resources.Register(PlayerPrefab.ResourcePath, PlayerPrefab.Make());
        // MissionPrefabs also arms the player prefab; ShipHUD gives it the HUD, switched off.
        MissionPrefabs.Register();
        ShipHUD.Equip(PlayerPrefab.Prefab);
        LevelContent.Build();
        MapContent.Register();
        FlowContent.Build();
        // Each builder is wrapped so that its objects get the serialiser's defaults (Inspector.cs).
        SceneManager.Register(StartMenuScene.Name, Inspector.Scene(StartMenuScene.Build));
        SceneManager.Register(StarMapScene.Name, Inspector.Scene(StarMapScene.Build));
        ShipScenes.Register();
        CampaignFlowScenes.Register();
        LegacyScenes.Register();
        TestScenes.Register();
    }
}
