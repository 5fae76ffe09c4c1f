/*
 * Shows the player's Fuel count in this object's Text at Start and on Refresh, finding
 * PlayerPersistence by a scene search each time and writing "unknown" when it has no
 * FL_PlayerInventory.
 */
using UnityEngine;
using UnityEngine.UI;

public class FuelCount : MonoBehaviour {
	void Start () {
        Refresh();
	}
	
	public void Refresh() {
		Text text = GetComponent<Text>();
		if (text != null) {
            PlayerPersistence persistence = FindObjectOfType<PlayerPersistence>();
            FL_PlayerInventory inventory = persistence.GetComponent<FL_PlayerInventory>();
            if (inventory != null) {
                text.text = "Fuel: " + inventory.GetUnitCount("Fuel");
            } else {
                text.text = "Fuel: unknown";
            }
		}
	}
}
