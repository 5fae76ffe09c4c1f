// Stand-in for the FPS framework's moving platform: moves at MoveSpeed (units a second) to the
// waypoint it is sent to, turning to the waypoint's rotation on the way; the waypoints are the
// children of PathWaypoints, in order. The current velocities are kept for what rides on it.
using UnityEngine;

public class vp_MovingPlatform : MonoBehaviour
{
    public Transform PathWaypoints;
    public float MoveSpeed = 1f;

    protected bool m_Moving;
    protected int m_TargetWaypoint;
    protected float m_PhysicsCurrentMoveVelocity, m_PhysicsCurrentRotationVelocity;

    Transform Waypoint(int index) =>
        PathWaypoints != null && index >= 0 && index < PathWaypoints.childCount ? PathWaypoints.GetChild(index) : null;

    public void GoTo(int targetWaypoint)
    {
        if (Waypoint(targetWaypoint) == null) return;
        m_TargetWaypoint = targetWaypoint;
        m_Moving = true;
    }

    public virtual void FixedUpdate()
    {
        Transform target = Waypoint(m_TargetWaypoint);
        if (!m_Moving || target == null) return;
        float dt = Time.deltaTime;
        Vector3 from = transform.position;
        Quaternion turnFrom = transform.rotation;
        float distance = Vector3.Distance(from, target.position), step = MoveSpeed * dt;
        if (distance <= step) { OnStop(); return; }
        transform.position = from + (target.position - from) * (step / distance);
        transform.rotation = Quaternion.Slerp(turnFrom, target.rotation, step / distance);
        m_PhysicsCurrentMoveVelocity = dt > 0f ? step / dt : 0f;
        m_PhysicsCurrentRotationVelocity = dt > 0f ? Quaternion.Angle(turnFrom, transform.rotation) / dt : 0f;
    }

    /// Ends the move at the target waypoint (also a snap when called right after GoTo).
    protected virtual void OnStop()
    {
        Transform target = Waypoint(m_TargetWaypoint);
        if (target != null) transform.SetPositionAndRotation(target.position, target.rotation);
        m_Moving = false;
        m_PhysicsCurrentMoveVelocity = m_PhysicsCurrentRotationVelocity = 0f;
    }
}
