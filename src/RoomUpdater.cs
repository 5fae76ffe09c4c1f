using UnityEngine;

/// <summary>
/// Keeps its object's room known during a mission: the persistent player gets one when a mission
/// starts (PlayerPersistence), and it gives the object the RoomTracker that NPCs, the HUD and the
/// sound propagation read, when it has none.
/// </summary>
public class RoomUpdater : MonoBehaviour
{
	void Awake()
	{
		if (GetComponent<RoomTracker>() == null)
			gameObject.AddComponent<RoomTracker>();
	}
}
