/*
 * At Start, places a share of the Options prefabs at random active tableau spawn points. Each
 * prefab and each point is used at most once, and every point that is used is deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipTableauOptions : MonoBehaviour
{
	public List<GameObject> Options = new List<GameObject>();
	public float SpawnsToPopulate = 0.5f;

	// Use this for initialization
	void Start ()
    {
		System.Random random = new System.Random();
		List<SpawnPoint> validSpawns = new List<SpawnPoint>();

		GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("Spawn Point");
		foreach (GameObject spawn in spawnPoints)
		{
			SpawnPoint spawnPoint = spawn.GetComponent<SpawnPoint>();

			if (!spawnPoint)
			{
				continue;
			}

			if (!spawnPoint.gameObject.activeSelf)
			{
				continue;
			}

			if (spawnPoint.categories.Contains(SpawnPoint.Category.Tableau))
			{
				validSpawns.Add(spawnPoint);
			}
		}

		// The count truncates: 7 valid spawns at 0.5 gives 3 prefabs.
		int totalSpawns = (int)((double)validSpawns.Count * SpawnsToPopulate);

		List<GameObject> items = new List<GameObject>();

		for (int i = 0; i < totalSpawns; i++)
		{
			if(Options.Count == 0)
			{
				break;
			}
			int randomChoice = random.Next(0, Options.Count);
			items.Add(Options[randomChoice]);
			// Picked prefabs are removed from Options itself, so the list shrinks.
			Options.Remove(Options[randomChoice]);

		}

		// This can only trigger when SpawnsToPopulate exceeds 1; then nothing is placed.
		if (validSpawns.Count < items.Count)
		{
			return;
		}
		foreach(GameObject item in items)
		{
			int spawnSelector = random.Next(0, validSpawns.Count);
			// Prefabs keep the spawn point's rotation.
			Instantiate(item, validSpawns[spawnSelector].transform.position, validSpawns[spawnSelector].transform.rotation);
			validSpawns[spawnSelector].gameObject.SetActive(false);
			validSpawns.Remove(validSpawns[spawnSelector]);

		}
	}

	// Update is called once per frame
	void Update ()
    {
		
	}
}
