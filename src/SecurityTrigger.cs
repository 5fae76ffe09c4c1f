/*
 * Once a Player-tagged collider enters, Delay counts down each frame; at zero, every non-friendly
 * security robot in NPCController.all is activated and made suspicious of that player, then this
 * object disables itself so it fires once.
 */
using UnityEngine;
using System.Collections.Generic;

public class SecurityTrigger : MonoBehaviour
{
    public float Delay = 10f;

    public bool Triggered;
    public GameObject Player;

    private void Start()
    {
    }

    private void Update()
    {
        if (Triggered)
        {
            Delay -= Time.deltaTime;
            // With the default 10 seconds at 60 fps, this passes after about 600 frames.
            if(Delay <= 0f)
            {
                Debug.Log("SECBOTS ACTIVE");
                List<SecurityRobotController> l = NPCController.all.FindAll(x => x is SecurityRobotController).ConvertAll(y => (SecurityRobotController)y);
                foreach(SecurityRobotController s in l)
                {
                    if (s.team != NPCTeam.FRIENDLY)
                    {
                        s.activate();
                        s.RaiseSuspicion(new NPCTarget(Player));
                    }
                }
                gameObject.SetActive(false);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            Triggered = true;
            // Entering again during the countdown replaces Player but does not reset Delay.
            Player = other.gameObject;
        }
    }
}
