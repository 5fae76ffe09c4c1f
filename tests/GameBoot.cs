// Boots the game the way the host does, with GAME_DATA_DIR set to a fresh temporary folder, and
// keeps what the game logs; and what the tests read of the kept player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameBoot : IDisposable
{
    public readonly GameHost Host = new GameHost();
    public readonly List<string> Log = new List<string>();
    public readonly string DataDir;

    /// A start on the data folder given (a later start of the game on an earlier boot's data, that
    /// boot kept until this one is done), or else on a fresh one.
    public GameBoot(string scene = GameHost.FirstScene, string dataDir = null)
    {
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        EngineLoop.Reset();
        foreach (var (field, value) in freshStatics.Value) field.SetValue(null, value);
        // The same random numbers every run (the maps, rolls and seeds a test meets are the same).
        UnityEngine.Random.InitState(1);
        Debug.Logged += OnLog;
        Host.Boot(scene);
    }

    /// Each boot is a fresh start of the game: its own static values (numbers, flags, names, the
    /// objects and callbacks it remembers; not its collections) go back to what they were before
    /// the first boot, as a new process finds them (the remembered mouse of the immediate-mode UI,
    /// the power state, the analytics switch...).
    static readonly Lazy<List<(FieldInfo, object)>> freshStatics = new Lazy<List<(FieldInfo, object)>>(() =>
        typeof(Campaign).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsInitOnly && !f.IsLiteral && (f.FieldType.IsValueType || f.FieldType == typeof(string)
                || typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)))
            .Select(f => (f, f.GetValue(null))).ToList());

    void OnLog(LogType type, string message) => Log.Add(message);

    /// Fails on the first exception the game logged (the engine loop logs what a component throws).
    public void NoExceptions()
    {
        string error = Log.FirstOrDefault(line => line.StartsWith("System.") || line.Contains("Exception:"));
        if (error != null) Assert.Fail(error);
    }

    /// Makes objects as a scene load does: their Awake runs once all of them are set up.
    public void Build(Action builder) => EngineLoop.Build(builder);

    public void Dispose()
    {
        Debug.Logged -= OnLog;
        EngineLoop.Reset();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}

/// What the tests read of the kept player (the one PlayerPersistence keeps across scenes).
static class ThePlayer
{
    public static FL_FPPlayerEventHandler Events => PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>();
    public static FL_PlayerInventory Inventory => PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
    public static FL_PlayerDamageHandler Health => PlayerPersistence.instance.GetComponent<FL_PlayerDamageHandler>();
    public static FL_NewHUD Hud => PlayerPersistence.instance.GetComponent<FL_NewHUD>();
}
