using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A security camera: it sweeps its arc (ScanState) and, when it has the player fully in view, raises
/// the alarm: the hostile security robots switch on and learn where the player is (at most once every
/// alarmInterval seconds). It goes off when security or power is shut down; one the level left off
/// stays off when the rest come back on.
/// </summary>
public class CameraController : SecurityController
{
    [Header("States")]
    public ScanState scanState = new ScanState();

    [Header("Alarm")]
    public float alarmAlertness = 100f;
    public float alarmInterval = 10f;
    public string alarmAudioEvent;

    float lastAlarmTime = -1f;

    protected override void Awake()
    {
        base.Awake();
        scanState.Init(this);
        addState(scanState);
    }

    public override void activate()
    {
        if (spawnActive) base.activate();
    }

    protected override void Update()
    {
        base.Update();

        if (isActive() && currentTarget != null && currentTarget.isPlayer && currentTarget.visibility > 0f && alertness >= alarmAlertness
            && (lastAlarmTime < 0f || Time.time - lastAlarmTime >= alarmInterval))
        {
            raiseAlarm();
        }
    }

    void raiseAlarm()
    {
        lastAlarmTime = Time.time;
        if (!string.IsNullOrEmpty(alarmAudioEvent)) playAudio(alarmAudioEvent);
        foreach (NPCController npc in new List<NPCController>(all))
        {
            SecurityRobotController robot = npc as SecurityRobotController;
            if (robot == null || !isHostileTo(robot.team, Team.PLAYER)) continue;
            robot.activate();
            robot.RaiseSuspicion(currentTarget);
        }
    }
}
