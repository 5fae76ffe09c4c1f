/*
 * Writes the campaign's respawn count into this object's Text at Start and on Refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class CloneCount : MonoBehaviour {
	void Start () {
        Refresh();
	}
	
	public void Refresh() {
		Text text = GetComponent<Text>();
		if (text != null) {
            text.text = "Clone generation: " + Campaign.instance.respawns;
		}
	}
}
