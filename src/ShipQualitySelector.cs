/*
 * Shows the dynamic asset and hides the static one when the active quality level is named
 * Fantastic, Beautiful or Good; any other name does the reverse.
 */
using UnityEngine;

public class ShipQualitySelector : MonoBehaviour
{
    public GameObject StaticAsset;
    public GameObject DynamicAsset;
	// Use this for initialization
	void Awake ()
    {
		int level = QualitySettings.GetQualityLevel ();
		string levelName = string.Empty;
		var names = QualitySettings.names;

		// Looks up the current level's name by its index.
		for (int index = 0; index < names.Length; index++) {
			if (level == index) {
				levelName = names[index];
			}
		}
		if (levelName == "Fantastic" || levelName == "Beautiful" || levelName == "Good") {
			StaticAsset.SetActive (false);
			DynamicAsset.SetActive (true);
		} else {
			StaticAsset.SetActive (true);
			DynamicAsset.SetActive (false);
		}
	}
}
