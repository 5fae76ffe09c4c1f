/*
 * Logs a title banner with the analytics build ID before the first scene loads.
 */
using UnityEngine;

class Startup
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void OnBeforeSceneLoadRuntimeMethod()
    {
        Debug.Log("=== VOID BASTARDS ===\n" + "Build: " + Analytics.getBuildID());
    }
}
