using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gameplay telemetry. There is no analytics server in this build, so an event is written to the
/// log instead of being sent. Events are only built while enabled, as the game is from its start.
/// </summary>
public static class Analytics
{
    public static bool enabled = true;

    public static string playerGUID = makeGUID();

    public static MissionStats missionStats;

    public class MissionStats
    {
        public int mapOpenCount;
        public float radiationDamage;
        public List<int> modulesVisited = new List<int>();
        public int enemiesKilled;

        public void onEnemyKilled(Component enemy)
        {
            enemiesKilled++;
        }
    }

    public static string getBuildID()
    {
        return typeof(Analytics).Assembly.ManifestModule.ModuleVersionId.ToString("N").Substring(0, 8);
    }

    public static string makeGUID()
    {
        return Guid.NewGuid().ToString();
    }

    public static string makeDemoGUID(string guid)
    {
        return "demo-" + guid;
    }

    public static void enableTestAnalytics()
    {
        enabled = true;
    }

    public static void postEvent(string eventName, string[] keys, string[] values, bool includePlayer = true, bool includeBuild = true)
    {
        List<string> fields = new List<string>();
        if (includeBuild) fields.Add("build=" + getBuildID());
        if (includePlayer) fields.Add("player=" + playerGUID);
        for (int i = 0; i < keys.Length && i < values.Length; i++)
            fields.Add(keys[i] + "=" + values[i]);
        Debug.Log("Analytics event " + eventName + ": " + string.Join(", ", fields));
    }
}
