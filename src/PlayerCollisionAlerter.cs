/*
 * Passes each hit from the player's character controller to any NPCController on the object it
 * touched.
 */
using UnityEngine;

public class PlayerCollisionAlerter : MonoBehaviour
{
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        NPCController controller = hit.gameObject.GetComponent<NPCController>();

        if (controller != null)
        {
            controller.OnPlayerCollision();
        }
    }
}
