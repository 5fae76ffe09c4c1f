/*
 * Starts spawning when a Player-tagged collider enters the trigger. It then spawns EnemyToSpawn
 * through each spawner in list order, one per timeBetweneSpawns seconds, and deactivates its
 * GameObject once index reaches the spawner count.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCSpawnerTrigger : MonoBehaviour
{
    public GameObject EnemyToSpawn;
    public List<NPCSpawner> Spawners;
    public float timeBetweneSpawns = 4f;
    public int index = 0;
    public float cooldown = 0f;
    public bool spawning;

    void Update()
    {
        if (cooldown > 0f)
        {
            cooldown -= Time.deltaTime;
        }
        else
        {
            // Keeps cycling even while idle, so the first spawn lands up to one interval after
            // entry. An empty spawner list deactivates the object on the first expiry.
            cooldown = cooldown + timeBetweneSpawns;
            if (spawning && index <= Spawners.Count)
            {
                Spawners[index].SpawnItem(EnemyToSpawn);
                index++;
            }
            if (index == Spawners.Count)
            {
                spawning = false;
                gameObject.SetActive(false);
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            Debug.Log("Powerplant Trigger Entered");

            spawning =  true;
            
        }
    }
}
