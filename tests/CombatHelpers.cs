// Boots the game into a ship level the campaign boards (the objects its jobs use placed by the
// level or made by the console, found there), for the tests of the player's weapons, health and
// oxygen, the NPCs, terminals, doors and containers; or, for what no weapon or level of the game
// delivers (timed bombs), into a bare room with such mission objects (host/MissionPrefabs.cs)
// placed around the player.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static ThePlayer;

static class Combat
{
    /// Boots the start menu, whose scene holds the player and the campaign, and lets it start.
    public static GameBoot Boot()
    {
        GameBoot game = StartMenuHelpers.Boot();
        // A bare room of a ship, as a mission's scene follows the menu: its own player (the kept
        // one stays, its HUD switched on as a mission scene does), the ship's level info, the
        // mission (the plain one: every hook lets play go on), one room around the player and the
        // pathfinding objects.
        UnityEngine.SceneManagement.SceneManager.Register("CombatRoom", Inspector.Scene(() =>
        {
            ShipHUD.SwitchFor(PlayerPrefab.Place(), true);
            new GameObject("LevelInfo").AddComponent<LevelInfo>().data.noFuelObjective = true;
            new GameObject("Mission").AddComponent<Mission>();
            new GameObject("Room").AddComponent<Room>().size = new Vector3(40f, 6f, 40f);
            MissionPrefabs.Place("Navigation", Vector3.zero);
            MissionPrefabs.Place("SurfaceManager", Vector3.zero);
        }));
        UnityEngine.SceneManagement.SceneManager.LoadScene("CombatRoom");
        game.Host.Frames(2);
        return game;
    }

    /// Boards a ship of the level content at depth 0 (with no enemies, security or hazards) and
    /// starts playing.
    public static GameBoot Board(string scene) => Board(() => ShipTestHelpers.Location(scene));

    /// Boards the ship location that make() makes the campaign's current one (laid out by the
    /// console's level seed, if one is given) and starts playing.
    public static GameBoot Board(System.Func<LevelInstance> make, int seed = -1)
    {
        GameBoot game = StartMenuHelpers.Boot();
        if (seed >= 0) game.Host.Run("console setseed " + seed);
        make();
        ShipTestHelpers.BoardAndPlay(game);
        return game;
    }

    /// The one object of a kind the level placed.
    public static T Placed<T>() where T : Component => Object.FindObjectsOfType<T>().Single();

    /// The object of a kind nearest the player.
    public static T Nearest<T>() where T : Component =>
        Object.FindObjectsOfType<T>().OrderBy(c => (c.transform.position - Player.transform.position).sqrMagnitude).First();

    /// What the console makes by name (`console npc NAME`): an NPC three units ahead of the
    /// player's view, its back to the player; a frame on, once it has started.
    public static T Npc<T>(GameBoot game, string name) where T : NPCController
    {
        T[] before = Object.FindObjectsOfType<T>();
        game.Host.Run("console npc " + name);
        game.Host.Frames(1);
        return Object.FindObjectsOfType<T>().Except(before).Single();
    }

    public static GameObject Player => PlayerPersistence.instance.gameObject;

    /// Places a mission prefab as a scene load does, and runs a frame so that it has started.
    public static GameObject Place(GameBoot game, string name, Vector3 position)
    {
        GameObject go = null;
        game.Build(() => go = MissionPrefabs.Place(name, position));
        game.Host.Frames(1);
        game.NoExceptions();
        return go;
    }

    /// Presses a terminal's button, as the player does (ShipTestHelpers.Use).
    public static void Press(GameBoot game, GameObject terminal, int buttonID = 0) =>
        ShipTestHelpers.Use(game, terminal.GetComponentsInChildren<TerminalButton>().Single(b => b.buttonID == buttonID));

    /// Starts a hack on the object's hack panel, as the player does.
    public static void Hack(GameBoot game, GameObject owner) => ShipTestHelpers.Use(game, owner.GetComponentInChildren<HackPanelButton>());

    public static int Merits => Events.Merits.Get();

    /// Gives the player nanobots (the merits that terminals and hack panels charge).
    public static void GiveMerits(int count) => Inventory.TryGiveUnits(Content.Nanobot, count);

    /// What the player's log shows from now on (the HUD's LogMessage).
    public static List<string> CatchLog()
    {
        var catcher = new LogCatcher();
        Events.Register(catcher);
        return catcher.lines;
    }

    class LogCatcher
    {
        public readonly List<string> lines = new List<string>();
        void OnMessage_LogMessage(FL_NewHUD.LogInfo info) => lines.Add(info.actionMsg + " " + info.objectMsg);
    }

    public static GameObject[] Named(string name) =>
        Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name).ToArray();

    /// Wields a weapon (any, whatever the loadout) with a full load, as after a reload.
    public static void Wield(GameBoot game, FL_UnitBankType weapon, int spare)
    {
        Player.GetComponent<FL_WeaponHandler>().ignoreSlots = true;
        game.Host.Frames(1);
        Xunit.Assert.True(Events.SetWeaponByType.Try(weapon));
        Inventory.TryGiveUnits(weapon.Unit, spare);
        Events.Reload.TryStart();
        game.Host.Frames(70);
    }

    /// Holds the fire button for some frames; what the weapon spawned meanwhile.
    public static HashSet<T> HoldFire<T>(GameBoot game, int frames) where T : Component
    {
        var spawned = new HashSet<T>();
        Input.Hold("Attack");
        for (int i = 0; i < frames; i++)
        {
            game.Host.Frames(1);
            spawned.UnionWith(Object.FindObjectsOfType<T>());
        }
        Input.Release("Attack");
        game.Host.Frames(1);
        return spawned;
    }
}
