// The developers' test scenes: `steamtest` (SteamTest, which names the Steam user signed in),
// `testroom` (a light stepped by DebugLightControl's keys, and the start scripts of a test scene:
// Jay's, which makes the player invulnerable, without oxygen use or slot limits, with 900 more of
// each ammunition, and the screenshot one, which hides the HUD's cheat marker) and `cutscenetest`
// (CutsceneTestPageManager, which loads the pages of the first cutscenes of a run one beside the
// other, with its own load screen and the UI camera). They come after a scene that holds the kept
// managers; the test room brings a player of its own, which gives way to the kept one, and a level
// info as a mission scene does (the player plays there, its HUD reading the level).
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

static class TestScenes
{
    public static void Register()
    {
        SceneManager.Register("steamtest", Inspector.Scene(() => new GameObject("SteamTest").AddComponent<SteamTest>()));
        SceneManager.Register("testroom", Inspector.Scene(TestRoom));
        SceneManager.Register("cutscenetest", Inspector.Scene(CutsceneTest));
    }

    static void TestRoom()
    {
        PlayerPrefab.Place();
        new GameObject("LevelInfo").AddComponent<LevelInfo>();
        RenderSettings.ambientIntensity = 0.5f;
        var light = new GameObject("Light");
        light.AddComponent<Light>().intensity = 2f;
        light.AddComponent<DebugLightControl>();
        var scripts = new GameObject("StartScripts");
        scripts.AddComponent<JaysStartScipt>();
        scripts.AddComponent<ScreenshotStartScript>();
    }

    static void CutsceneTest()
    {
        FUI fui = SceneParts.UICamera();
        fui.gameObject.AddComponent<ComicGutters>();
        CutsceneTestPageManager pages = new GameObject("CutsceneTest", typeof(RectTransform)).AddComponent<CutsceneTestPageManager>();
        pages.pageName = "CutsceneTest";
        pages.sceneCamera = fui.GetComponent<Camera>();
        pages.nextAudioEvent = "Play_Page_Turn";
        pages.loadScreen = SceneParts.LoadScreen();
        pages.sceneNames = FlowContent.Cutscenes.Take(2).SelectMany(c => c.scenes).ToList();
    }
}
