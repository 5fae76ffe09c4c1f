/*
 * Shows the day as levelAttempts plus one in this object's Text, so zero attempts reads "Day: 1".
 */
using UnityEngine;
using UnityEngine.UI;

public class DayCount : MonoBehaviour {
	void Start () {
        Refresh();
	}

	public void Refresh() {
		Text text = GetComponent<Text>();
		if (text != null) {
			text.text = "Day: " + (Campaign.instance.levelAttempts + 1);
		}
	}
}
