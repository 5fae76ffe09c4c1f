using UnityEngine;

public class ScreenshotStartScript : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        // Hides the HUD cheat marker for screenshot scenes.
        FL_NewHUD.hideCheat = true;
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
