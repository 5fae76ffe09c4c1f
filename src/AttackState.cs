/*
 * Ranks attack against the other NPCStates by priority. hasShot gathers the entry conditions:
 * GetNextPriority enters on them, while GetContinuePriority also holds the state through the
 * minimum attack time after the shot is lost. Each Update sets the aiming pose, stops pathing,
 * turns toward the aim point through face, and fires only when timing, targetability and aimError
 * all allow. firePoint is found in Start; aimError measures from the eye when it is missing.
 */
using System;
using UnityEngine;

/// <summary>
/// Shooting at the current target: taken while the NPC is alert enough and has a clear shot at a
/// target it sees, and kept for at least the controller's minAttackTime. The NPC stands, turns (or
/// turns its aim) to the aim point and fires whenever its aim is within aimMargin and the shot
/// interval has passed. The first shot after the NPC became enraged is the one meant to miss.
/// </summary>
[Serializable]
public class AttackState : NPCState
{
    public static string NAME = "Attack";

    public float alertEnter = PursueState.DEFAULT_ALERT_ENTER;
    public float firstShotDelay = 0.5f;
    public float minShotInterval = 1f;
    public float maxShotInterval = 2f;

    /// <summary>
    /// The absolute time of the earliest next shot; Enter sets it firstShotDelay ahead, and every
    /// shot rolls it forward again.
    /// </summary>
    float nextShotTime;
    Transform firePoint;

    override public string GetName() { return NAME; }

    override public void Start()
    {
        base.Start();

        NPCShooter shooter = npcController.GetComponentInChildren<NPCShooter>();
        if (shooter != null && shooter.ProjectileSpawnPoint != null)
            firePoint = shooter.ProjectileSpawnPoint.transform;
    }

    bool hasShot()
    {
        // All five conditions must hold. Alertness is compared with >=, so an alertness exactly
        // equal to alertEnter qualifies.
        return npcController.alertness >= alertEnter
            && npcController.currentTargetIsVisible()
            && npcController.currentTargetRotationIndependentTargetable
            && npcController.currentTargetAimTarget.HasValue
            && !isInFailLockout();
    }

    override public Priority GetContinuePriority()
    {
        // Losing the target ends the state at once, even inside the minimum attack time.
        if (npcController.currentTarget == null)
            return Priority.None;

        // For example, with minAttackTime 2 and entry at t=10, the state holds until t=12 even
        // with no shot, and after that only while hasShot is true.
        if (Time.time - entryTime < npcController.minAttackTime || hasShot())
            return Priority.Attack;

        return Priority.None;
    }

    override public Priority GetNextPriority(NPCState currentState)
    {
        return hasShot() ? Priority.Attack : Priority.None;
    }

    override public void Enter(NPCState previousState)
    {
        base.Enter(previousState);
        nextShotTime = Time.time + firstShotDelay;
    }

    override public void Update()
    {
        base.Update();

        npcController.SetAnimState(AnimState.Aiming);
        npcController.currentPathType = NPCController.PathType.NONE;

        // Falls back to the suspected position so the NPC keeps facing where the target was last
        // thought to be. Firing still requires currentTargetIsTargetable.
        Vector3? aimPoint = npcController.currentTargetAimTarget ?? npcController.currentTargetSuspectedPosition;
        if (!aimPoint.HasValue)
            return;

        face(npcController, aimPoint.Value);

        if (Time.time >= nextShotTime && npcController.currentTargetIsTargetable() && aimError(aimPoint.Value) <= npcController.aimMargin)
        {
            npcController.Shoot();
            // With the defaults this waits a random 1 to 2 seconds before the next shot.
            nextShotTime = Time.time + UnityEngine.Random.Range(minShotInterval, maxShotInterval);
        }
    }

    float aimError(Vector3 aimPoint)
    {
        Vector3 from = firePoint != null ? firePoint.position : npcController.getEyePosition();
        Vector3 direction = aimPoint - from;
        Vector3 forward = npcController.aimRotation * Vector3.forward;
        // An NPC that turns its whole body compares only horizontal directions, so a height
        // difference to the target is not counted as aim error.
        if (!npcController.independentAimRotation)
        {
            direction.y = 0f;
            forward.y = 0f;
        }
        // A zero-length direction or forward counts as perfect aim (0 degrees), so it never blocks
        // the shot.
        if (direction == Vector3.zero || forward == Vector3.zero) return 0f;
        // The clamp keeps Acos defined when rounding pushes the dot product just past 1. For
        // example, forward (0,0,1) and direction (1,0,1) give a dot of 0.707, which is 45 degrees.
        return (float)Math.Acos(Mathf.Clamp(Vector3.Dot(forward.normalized, direction.normalized), -1f, 1f)) * Mathf.Rad2Deg;
    }

    override public void OnShoot()
    {
        base.OnShoot();
        // Clears the controller's flag after every shot fired in this state, so only the first
        // shot after it was set is the one meant to miss.
        npcController.missNextShot = false;
    }

    override public NPCController.FacingGoal GetFacingGoal() { return NPCController.FacingGoal.TARGET; }
    override public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.High; }
    override public bool isCombatState() { return true; }

    internal static void face(NPCController npc, Vector3 point)
    {
        if (npc.independentAimRotation)
        {
            Vector3 line = point - npc.getEyePosition();
            if (line != Vector3.zero) npc.setAimTargetRotation(Quaternion.LookRotation(line));
            return;
        }
        Vector3 heading = point - npc.transform.position;
        heading.y = 0f;
        if (heading == Vector3.zero) return;
        Quaternion goal = Quaternion.LookRotation(heading);
        float angle = Quaternion.Angle(npc.transform.rotation, goal);
        if (angle <= 0f) return;
        // The step fraction limits turning to stateRotationSpeed degrees per second. For example,
        // speed 90, a 45 degree gap and a 0.1 s frame give 0.2 of the gap, which is 9 degrees; the
        // cap of 1 finishes the turn when less than one step remains.
        npc.transform.rotation = Quaternion.Slerp(npc.transform.rotation, goal, Mathf.Min(Time.deltaTime * npc.stateRotationSpeed / angle, 1f));
    }
}
