// Boots the mission scenes the ways the game reaches them (New Game into the cold open, a level
// location boarded from the campaign) and moves the player as a player does: walking (Vertical
// held) into zones and up to what it uses, looking at it and pressing Interact.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

static class ShipTestHelpers
{
    /// The prompt the HUD shows (null for none).
    public static string Prompt => ThePlayer.Hud.currentPrompt?.text;

    public static void Seconds(GameBoot game, float seconds) => game.Host.Frames(Mathf.CeilToInt(seconds * 60f));

    /// New Game from the start menu, up to the first frame of play in the cold open (past the load
    /// screen's Continue).
    public static GameBoot NewGame()
    {
        GameBoot game = StartMenuHelpers.Boot();
        MenuJobHelpers.LoadMission(game);
        return game;
    }

    /// A level location of the derelict at depth 0, with its level generator populations, the
    /// given enemies and major parts; the campaign's current location.
    public static LevelInstance Location(GameObject enemy = null, int enemies = 0, params PartItem[] parts) =>
        Location(LevelContent.DerelictScene, enemy, enemies, parts);

    /// The same of another ship.
    public static LevelInstance Location(string scene, GameObject enemy = null, int enemies = 0, params PartItem[] parts) =>
        Locate(new LevelInstance(LevelSummaryCollection.getSummary(scene), 0), enemy, enemies, parts);

    /// A ship location at depth 0 as the campaign's map makes one: its traits, the turrets,
    /// cameras, security robots, hazards and treasure bot the depth and the traits give it, low power if a trait
    /// says so (and it has a powerplant), its generator populations and the given enemies.
    public static LevelInstance Ship(string scene, GameObject enemy, int enemies, params ShipTrait.Tag[] traits)
    {
        var level = new LevelInstance(LevelSummaryCollection.getSummary(scene), 0);
        foreach (ShipTrait.Tag trait in traits) level.setTraitTag(trait);
        Campaign.instance.addSecurityToLevelInstance(Campaign.instance.depths[0], level);
        Campaign.instance.addHazardsToLevelInstance(Campaign.instance.depths[0], level);
        level.treasureBotPrefab = Campaign.instance.depths[0].treasureBotPrefab.name;
        if (level.hasTraitTag(ShipTrait.Tag.LOW_POWER) && level.getSummary().getModuleNames().Contains("Powerplant"))
            level.powerState = PowerTerminal.PowerState.LOW;
        return Locate(level, enemy, enemies);
    }

    static LevelInstance Locate(LevelInstance level, GameObject enemy, int enemies, params PartItem[] parts)
    {
        if (level.powerState == PowerTerminal.PowerState.NONE) level.powerState = PowerTerminal.PowerState.NORMAL;
        level.levelGeneratorSpawnGroupPopulations = LevelGenerator.generateSpawnGroupPopulations(level.getSummary().levelGeneratorSpawnGroups, false, 0);
        if (enemy != null) level.addEnemyPopulation(enemy, enemies, false, SpawnPoint.Category.Enemy);
        foreach (PartItem part in parts) level.majorParts.Add(part.name);
        level.featuredPartName = parts.Length > 0 ? parts[0].name : null;
        LevelCampaignLocation location = new GameObject("Location").AddComponent<LevelCampaignLocation>();
        location.init(level, 0, 0);
        Object.DontDestroyOnLoad(location.gameObject);
        Campaign.instance.currentLocation = location;
        // What the editor's validation fills: the prefabs the levels and depths name.
        Campaign.instance.OnValidate();
        return level;
    }

    /// Boards the current location (the star map's Board) and runs frames until the ship is up,
    /// with its map open (the game paused) as boarding shows it.
    public static void Board(GameBoot game)
    {
        Campaign.instance.startMission();
        for (int i = 0; i < 10 && LoadScreen.instance.isLoading; i++) game.Host.Frames(1);
        game.Host.Frames(2);
    }

    /// Boards, then closes the map that boarding opened, as the player does to start playing.
    public static void BoardAndPlay(GameBoot game)
    {
        Board(game);
        game.Host.Press("Map");
        game.Host.Frames(1);
    }

    static FL_FPCamera View => PlayerPersistence.instance.GetComponentInChildren<FL_FPCamera>();

    /// Turns the player's view to a point, as mouse look does (the camera's yaw and pitch).
    public static void Face(Vector3 point)
    {
        Vector3 to = point - View.transform.position;
        View.Yaw = Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg;
        View.Pitch = -Mathf.Atan2(to.y, Flat(to)) * Mathf.Rad2Deg;
    }

    static float Flat(Vector3 v) => new Vector2(v.x, v.z).magnitude;

    /// Walks the player to a point: facing it, Vertical held until it is a step away, then
    /// standing still.
    public static void WalkTo(GameBoot game, Vector3 point)
    {
        Transform body = PlayerPersistence.instance.transform;
        for (int i = 0; i < 3600 && Flat(point - body.position) > 0.2f; i++)
        {
            Face(new Vector3(point.x, View.transform.position.y, point.z));
            Input.Hold("Vertical");
            game.Host.Frames(1);
        }
        Input.Release("Vertical");
        game.Host.Frames(30);
    }

    /// The player walks into a trigger zone of the mission (to its centre).
    public static void Enter(GameBoot game, string zone) => WalkTo(game, Find<MissionTrigger>(zone).transform.position);

    /// Uses an interactable as the player does: looks at it (first walking up to a step in front of
    /// it when the view does not find it from where the player stands) and presses Interact; the
    /// interact manager finds it by its view ray.
    public static void Use(GameBoot game, FL_Interactable target)
    {
        Approach(game, target);
        game.Host.Press("Interact");
    }

    /// Looks at an interactable until the view finds it, walking up to it if need be.
    public static void Approach(GameBoot game, FL_Interactable target)
    {
        Vector3 at = target.GetComponent<Collider>().bounds.center;
        Face(at);
        game.Host.Frames(2);
        if (!target.selected)
        {
            Vector3 front = target.transform.forward;
            WalkTo(game, at - new Vector3(front.x, 0f, front.z).normalized * 0.8f);
            Face(at);
            game.Host.Frames(2);
        }
        Assert.True(target.selected, "the player's view finds " + target.name);
    }

    /// Runs frames (for at most the seconds given) until the campaign flow is the scene in play, as
    /// a mission hands on to it; whether it came.
    public static bool UntilFlow(GameBoot game, float seconds) =>
        CampaignFlowHelpers.WaitFor(game, () => SceneManager.GetActiveScene().name == CampaignFlowScenes.Name, Mathf.CeilToInt(seconds * 60f));

    public static T Find<T>(string name) where T : Component => Object.FindObjectsOfType<T>().First(c => c.name == name);

    public static int Count(vp_Inventory inventory, vp_UnitType type) => inventory.GetUnitCount(type);
}
