/*
 * Forwards trigger entries to the active Mission, passing this GameObject's name.
 */
using UnityEngine;

public class MissionTrigger : MonoBehaviour
{
    public void OnTriggerEnter(Collider other)
    {
        if (Mission.instance != null)
        {
            Mission.instance.onTriggerEnter(name, other);
        }
    }
}
