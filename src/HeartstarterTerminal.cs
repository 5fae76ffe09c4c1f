/*
 * Spawns a torpedo pickup at Start and after each successful hack. readyToSpawn blocks further
 * hacks until that pickup reports being taken. onPickup then resets every panel so their lights
 * and state are recalculated against the now-true canHack.
 */
using UnityEngine;
using static FL_Events;

public class HeartstarterTerminal : Terminal, IPickupHandler {
    public GameObject torpedoPickup;
    public GameObject spawnPoint;

    private bool readyToSpawn = false;

    public override void onHackSuccess(HackEventData data) {
        Spawn();
        base.onHackSuccess(data);
    }
    public override void Start() {
        if (started) return;
        base.Start();
        Spawn();
    }
    private void Spawn() {
        InteractivePickup pickup = ((GameObject)Instantiate(torpedoPickup, spawnPoint.transform.position, spawnPoint.transform.rotation)).GetComponentInChildren<InteractivePickup>();
        readyToSpawn = false;
        // Registers this terminal as the pickup's listener, so onPickup is called back here.
        pickup.listener = this.gameObject;
    }
    public override void canHack(HackEventData data) {
        data.canHack = readyToSpawn;
    }
    public void onPickup(PickupEventData data) {
        readyToSpawn = true;
        foreach (HackPanel panel in hackPanels) {
            panel.reset();
        }
    }
}
