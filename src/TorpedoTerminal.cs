/*
 * Keeps one torpedo pickup spawned at spawnPoint, the first on Start. The terminal can be hacked
 * only after that pickup is taken, when onPickup resets the panels. A successful hack spawns the
 * next pickup.
 */
using UnityEngine;
using static FL_Events;

public class TorpedoTerminal : Terminal, IPickupHandler {

	public GameObject torpedoPickup;
	public GameObject spawnPoint;

	private bool readyToSpawn;

    public override void onHackSuccess(HackEventData data)
    {
		Spawn();
		
        base.onHackSuccess(data);
	}

	public override void Start() {
		if( started ) {
			return;
		}
		base.Start();

		Spawn();	
	}

	private void Spawn() {
		GameObject go = Instantiate<GameObject>( torpedoPickup, spawnPoint.transform.position, spawnPoint.transform.rotation );
		InteractivePickup pickup = go.GetComponentInChildren<InteractivePickup>();
		readyToSpawn = false;
		
		// This object is registered as the pickup's listener.
		pickup.listener = gameObject;

	}

    public override void canHack(HackEventData data) {
		data.canHack = readyToSpawn;
	}

    public void onPickup(PickupEventData data) {
		readyToSpawn = true;
		foreach( HackPanel panel in hackPanels ) {
			panel.reset();
		}
    }


	
}
