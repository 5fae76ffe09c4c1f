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

    /// <summary>The running mission's stats (none between missions), which its end reports.</summary>
    public static Mission.Stats missionStats
    {
        get { return Mission.instance != null ? Mission.instance.stats : null; }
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
        if (includePlayer && Array.IndexOf(keys, "player") < 0) fields.Add("player=" + playerGUID);
        for (int i = 0; i < keys.Length && i < values.Length; i++)
            fields.Add(keys[i] + "=" + values[i]);
        Debug.Log("Analytics event " + eventName + ": " + string.Join(", ", fields));
    }
}
