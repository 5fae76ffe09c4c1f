/*
 * Logs the Steam persona name once at start if Steam has initialized.
 */
using Steamworks;

using UnityEngine;
public class SteamTest : MonoBehaviour 
{
	// Use this for initialization
	void Start()
	{	
		if (SteamManager.Initialized) {
			string name = SteamFriends.GetPersonaName();
			Debug.Log("Logged in as Steam user: " + name);
		}
	}

}
