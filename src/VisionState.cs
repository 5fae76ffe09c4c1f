using UnityEngine;

/// <summary>
/// Whether an NPC's sight is blocked (VisionBlocker volumes say so as the NPC moves in and out);
/// while blocked it sees nothing at obscuredVisionMin or further.
/// </summary>
public class VisionState : MonoBehaviour
{
    public float obscuredVisionMin = 3f;

    bool blocked;

    public bool isVisionBlocked()
    {
        return blocked && enabled;
    }

    public void onVisionBlocked()
    {
        blocked = true;
    }

    public void onVisionUnblocked()
    {
        blocked = false;
    }
}
