using UnityEngine;

/// <summary>
/// The effect carried by a stunned NPC (its sparks): made when the stun starts, fixed to the NPC, and
/// destroyed when the stun ends.
/// </summary>
public class StunDamageState : MonoBehaviour
{
    public void attachTo(Transform target)
    {
        transform.SetParent(target, false);
        transform.localRotation = Quaternion.identity;
    }
}
