// Opens the star map as a run reaches it: boots the start menu (the Campaign, the player and the
// load screen come from it), starts a run as a new game does, stocks the pod and loads the
// "starmap" page; then drives the map by what it draws: clicks on locations and buttons.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

static class StarMapHelpers
{
    /// A mode (a challenge's name) is the run's as the start menu sets it, its tutorials skipped.
    public static GameBoot Boot(int fuel = 3, int food = 3, int warp = 0, int seed = 7, string mode = null)
    {
        GameBoot game = StartMenuHelpers.Boot();
        if (mode != null)
        {
            Run.setMode(Run.getModeByName(mode));
            Run.tutorialLocations.ForEach(t => t.completed = true);
        }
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

    /// Puts the mouse on a point of the map (in its page's units) and runs a frame.
    public static void PointAt(GameBoot game, float x, float y)
    {
        Vector2 at = CampaignFlowHelpers.ScreenPoint(x, y);
        game.Host.Point(at.x, at.y);
    }

    public static void PointAt(GameBoot game, CampaignLocation location)
    {
        Rect area = Map.getMapArea();
        PointAt(game, Map.getLocationDisplayX(location, area), Map.getLocationDisplayY(location, area));
    }

    /// Clicks a location's picture on the map (the one of its name nearest to where the map puts it).
    public static void Select(GameBoot game, CampaignLocation location)
    {
        Quiet(game);
        game.Host.Frames(1);
        Rect area = Map.getMapArea();
        Vector2 at = CampaignFlowHelpers.ScreenPoint(Map.getLocationDisplayX(location, area), Map.getLocationDisplayY(location, area));
        Vector2 picture = game.Host.Shown().Where(t => t.text == "[" + location.getSprite().texture.name + "]")
            .OrderBy(t => (t.point - at).sqrMagnitude).First().point;
        game.Host.Click(picture.x, picture.y);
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
    public static List<Rect> DrawsOf(Texture texture) =>
        FUI.getInstance().GetComponent<Camera>().commandBuffers.SelectMany(c => c.buffer.draws)
            .Where(d => d.properties != null && d.properties.values.Values.Contains(texture))
            .Select(d => new Rect(d.matrix.m03, d.matrix.m13, d.matrix.m00, -d.matrix.m11)).ToList();

    /// How many of a picture the last frame showed on the screen.
    public static int Pictures(GameBoot game, string name) => game.Host.Shown().Count(t => t.text == "[" + name + "]");

    /// Selects a location and presses its travel button, then runs the trip until the map settles.
    public static void TravelTo(GameBoot game, CampaignLocation location, string button)
    {
        Select(game, location);
        Click(game, button);
        Settle(game);
    }
}
