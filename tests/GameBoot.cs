// Boots the game the way the host does, with GAME_DATA_DIR set to a fresh temporary folder, and
// keeps what the game logs.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameBoot : IDisposable
{
    public readonly GameHost Host = new GameHost();
    public readonly List<string> Log = new List<string>();
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    public GameBoot(string scene = GameHost.FirstScene)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        EngineLoop.Reset();
        Debug.Logged += OnLog;
        Host.Boot(scene);
    }

    void OnLog(LogType type, string message) => Log.Add(message);

    /// Makes objects as a scene load does: their Awake runs once all of them are set up.
    public void Build(Action builder) => EngineLoop.Build(builder);

    public void Dispose()
    {
        Debug.Logged -= OnLog;
        EngineLoop.Reset();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
