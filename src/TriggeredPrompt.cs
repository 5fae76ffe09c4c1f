/*
 * Sends a localized button prompt, keyed under Mission/, when the local player is inside this
 * trigger, then deactivates this object so it fires only once.
 */
using UnityEngine;
using I2.Loc;

public class TriggeredPrompt : MonoBehaviour {
	public string message;
	public string action;

	void OnTriggerStay(Collider other) {
		if(other.gameObject.layer == FL_Layer.LocalPlayer) {
			FL_FPPlayerEventHandler handler = other.gameObject.GetComponent<FL_FPPlayerEventHandler>();
			handler.PromptWithButton.Send(new FL_NewHUD.PromptData(ScriptLocalization.Get("Mission/" + message), action));
			this.gameObject.SetActive(false);
		}
	}
}
