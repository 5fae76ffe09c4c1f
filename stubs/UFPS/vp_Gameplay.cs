// Stand-in for the FPS framework's gameplay state: pausing stops game time (timeScale 0) and
// unpausing gives back the time scale it had; with no networking the local game is the master.
using UnityEngine;

public static class vp_Gameplay
{
    static bool paused;
    static float timeScaleBeforePause = 1f;

    public static bool IsPaused
    {
        get => paused;
        set
        {
            if (value == paused) return;
            paused = value;
            if (paused) { timeScaleBeforePause = Time.timeScale; Time.timeScale = 0f; }
            else Time.timeScale = timeScaleBeforePause;
        }
    }

    public static bool IsMaster => true;

    internal static void Reset() { paused = false; timeScaleBeforePause = 1f; }
}
