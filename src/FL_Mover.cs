/*
 * Runs the base platform physics only while moving and zeroes its physics velocities when stopped.
 * snapTo jumps to a waypoint and stops, on the master only.
 */
using UnityEngine;

public class FL_Mover : vp_MovingPlatform {
    public FL_Mover() { }

    public override void FixedUpdate() {
        if(m_Moving) {
            base.FixedUpdate();
        } else {
            m_PhysicsCurrentMoveVelocity = 0;
            m_PhysicsCurrentRotationVelocity = 0;
        }
    }

    public virtual void snapTo(int targetIndex) {
        if(!vp_Gameplay.IsMaster) {
            return;
        }

        GoTo(targetIndex);
        OnStop();
    }
}
