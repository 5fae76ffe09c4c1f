using UnityEngine;

/// <summary>
/// A part of a larger NPC (a limb of a boss, say) run by the NPCController above it: woken when the
/// master is enabled, updated from the master's Update, watching for the master's target (a clear line
/// within the master's look range), and telling the master when it dies, so the master can fall
/// apart once no part is left.
/// </summary>
public class SlaveController : MonoBehaviour
{
    NPCController master;
    bool visible;

    public void Wake()
    {
        master = GetComponentInParent<NPCController>();
        enabled = true;
        visible = false;
    }

    public void SlaveUpdate()
    {
        if (master == null || !isActiveAndEnabled) return;
        bool seesTarget = false;
        NPCTarget target = master.currentTarget;
        if (target != null && target.targetObject != null)
        {
            Vector3 toTarget = target.position + target.center - transform.position;
            RaycastHit hit;
            seesTarget = toTarget.magnitude <= master.maxLookRange
                && (!Physics.Raycast(transform.position, toTarget, out hit, toTarget.magnitude, FL_Layer.Mask.NPCVisionBlockers)
                    || hit.collider.transform.IsChildOf(target.targetObject.transform));
        }
        if (seesTarget != visible)
        {
            visible = seesTarget;
            master.onSlaveVisibilityChange(visible);
        }
    }

    public bool getVisibility()
    {
        return visible && isActiveAndEnabled;
    }

    void Die()
    {
        if (!enabled) return;
        enabled = false;
        bool wasVisible = visible;
        visible = false;
        if (master == null) return;
        if (wasVisible) master.onSlaveVisibilityChange(false);
        master.onSlaveDeath(this);
    }
}
