/*
 * Sends PromptToSend through the persistent player's event handler when a Player-tagged collider
 * enters this trigger, and clears the prompt when that collider leaves.
 */
using UnityEngine;

public class PromptTrigger : MonoBehaviour
{
    public string PromptToSend;

    private void Start()
    {
    }

    private void Update()
    {
    }

    void OnTriggerEnter(Collider other)
    {
        // The tag check stops other colliders from sending the prompt.
        if (other.tag == "Player")
        {
            PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>().Prompt.Send(PromptToSend);

        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>().ClearPrompt.Send();

        }
    }

}
