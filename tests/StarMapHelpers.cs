// Opens the star map as a run reaches it: boots the start menu (the Campaign, the player and the
// load screen come from it), starts a run as a new game does, stocks the pod and loads the
// "starmap" page; then drives the map by what it draws: clicks on locations and buttons.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

static class StarMapHelpers
{
    public static GameBoot Boot(int fuel = 3, int food = 3, int warp = 0, int seed = 7)
    {
        GameBoot game = StartMenuHelpers.Boot();
        Random.InitState(seed);
        Campaign.instance.getUpgrades().init();
        SetCount(Content.Fuel, fuel);
        SetCount(Content.Food, food);
        SetCount(Content.Warp, warp);
        SceneManager.LoadScene(StarMapScene.Name);
        game.Host.Frames(3);
        Quiet(game);
        return game;
    }

    public static StarMap Map => StarMap.getInstance();
    public static Campaign Run => global::Campaign.instance;
    public static int Count(FL_UnitType unit) => ThePlayer.Inventory.GetUnitCount(unit);
    public static void SetCount(FL_UnitType unit, int count) => ThePlayer.Inventory.TrySetUnitCount(unit, count);
    public static int Posted(string audioEvent) => AkSoundEngine.posted.TryGetValue(audioEvent, out var p) ? p.count : 0;

    /// The locations one road ahead of the pod.
    public static List<CampaignLocation> Ahead() => Run.currentLocation.outRoads.ToList();

    /// Puts the mouse on a point of the immediate-mode UI (as the page projects it) and runs a frame.
    public static void PointAt(GameBoot game, float x, float y)
    {
        Map.pageManager.setFUIProjection(true);
        Vector3 scale = (Vector3)typeof(FUI).GetField("inputScale", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Vector3 offset = (Vector3)typeof(FUI).GetField("inputOffset", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        float screenX = ((x - offset.x - FUI.width * 0.5f) / (scale.x * FUI.width) + 0.5f) * Screen.width;
        float screenY = ((y - offset.y - FUI.height * 0.5f) / (scale.y * FUI.height) + 0.5f) * Screen.height;
        Input.mousePosition = new Vector3(screenX, Screen.height - screenY - 1f, 0f);
        game.Host.Frames(1);
    }

    public static void PointAt(GameBoot game, CampaignLocation location)
    {
        Rect area = Map.getMapArea();
        PointAt(game, Map.getLocationDisplayX(location, area), Map.getLocationDisplayY(location, area));
    }

    /// Clicks a location on the map: the mouse on it, the button pressed a frame and let go.
    public static void Select(GameBoot game, CampaignLocation location)
    {
        Quiet(game);
        PointAt(game, location);
        game.Host.Press("Mouse0");
        game.Host.Frames(1);
    }

    public static bool Click(GameBoot game, string text)
    {
        Quiet(game);
        bool shown = game.Host.Click(text);
        game.Host.Frames(1);
        return shown;
    }

    /// Runs frames until the dialogue lines said so far are over (a line on the screen locks the page's input).
    public static void Quiet(GameBoot game)
    {
        for (int i = 0; i < 3000 && DialogManager.instance.isBusy(); i++)
            game.Host.Frames(1);
    }

    /// Runs frames until the map is idle again (or an event stops it); false if it never settles.
    public static bool Settle(GameBoot game, int maxFrames = 1200)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            StarMap.State state = Map.getState();
            if (state == StarMap.State.IDLE || state == StarMap.State.INTERRUPTED)
            {
                // An event's popup comes in over a quarter of a second before it can be continued.
                if (state == StarMap.State.INTERRUPTED) game.Host.Frames(20);
                Quiet(game);
                return true;
            }
            game.Host.Frames(1);
        }
        return false;
    }

    /// A location one road ahead of the pod, of a kind, the one furthest on if there are several.
    public static T AheadOf<T>() where T : CampaignLocation => Ahead().OfType<T>().OrderByDescending(l => l.x).FirstOrDefault();

    /// Jumps on to the next column, clearing any event on the way.
    public static void Onward(GameBoot game) => Arrive(game, Ahead().OrderByDescending(l => l.x).First());

    /// Jumps to a location and clears any event there.
    public static void Arrive(GameBoot game, CampaignLocation location)
    {
        TravelTo(game, location, "Jump");
        Proceed(game);
    }

    /// Continues past the events showing until the map is idle.
    public static void Proceed(GameBoot game)
    {
        while (Map.getState() == StarMap.State.INTERRUPTED && Click(game, "Continue"))
            Settle(game);
    }

    /// Puts a copy of a location prefab in place of a location on the map, as a whirlpool does.
    public static T Place<T>(T prefab, CampaignLocation at) where T : CampaignLocation
    {
        T location = Object.Instantiate(prefab);
        location.name = prefab.name;
        location.init(at.subX, at.subY);
        CampaignLocation.LocationType type = location.type;
        Run.replaceLocation(at, location);
        location.type = type;
        return location;
    }

    /// Where and how big the last frame drew a texture: (x, y, width, height) in the UI's units.
    public static List<Rect> DrawsOf(Texture texture)
    {
        var buffer = (UnityEngine.Rendering.CommandBuffer)typeof(FUI).GetField("commandBuffer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        return buffer.draws.Where(d => d.properties != null && d.properties.values.Values.Contains(texture))
            .Select(d => new Rect(d.matrix.m03, d.matrix.m13, d.matrix.m00, -d.matrix.m11)).ToList();
    }

    /// Selects a location and presses its travel button, then runs the trip until the map settles.
    public static void TravelTo(GameBoot game, CampaignLocation location, string button)
    {
        Select(game, location);
        Click(game, button);
        Settle(game);
    }
}
