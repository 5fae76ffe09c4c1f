/*
 * Fills spawn points with prefabs from one randomly chosen tableau set, parented under this
 * object. PopulateShip covers every active spawn point tagged Spawn Point; PopulateSingleModule
 * covers the child spawn points of one random named Module. Each handled point is deactivated,
 * then given a prefab from the set's tableau, enemy or loot list, checked in that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShipTableauManager : MonoBehaviour
{
	[System.Serializable]
	public class totalTableauSet
	{
		public string name;
		public List<GameObject> tableauSpawnPrefabs;
		public List<GameObject> enemySpawnPrefabs;
		public List<GameObject> lootSpawnPrefabs;

	}

	public List<totalTableauSet> totalTableauSets;
	public float ShipTotalTableauChance = .05f;
	public float ModuleTotalTableauChance = .1f;


	void Start ()
	{
	}

	void PopulateSingleModule()
	{
		System.Random random = new System.Random();
		// The set is chosen before any module check, so totalTableauSets must be non-empty even
		// when no module qualifies.
		totalTableauSet categoryChoice = totalTableauSets[random.Next(totalTableauSets.Count)];
		List<Module> Modules = new List<Module>();
		Module[] modulesInScene = FindObjectsOfType<Module>() as Module[];
		foreach (Module module in modulesInScene)
		{
			Module modscript = module.GetComponent<Module>();

			// Modules with an empty moduleName are never chosen.
			if (modscript.moduleName != string.Empty)
			{
				Modules.Add(modscript);
			}
		}
		if (Modules.Count == 0)
		{
			return;
		}
		Module moduleChoice = Modules[random.Next(Modules.Count)];
		SpawnPoint[] spawnPoints = moduleChoice.gameObject.GetComponentsInChildren<SpawnPoint>();

		foreach (SpawnPoint spawnPoint in spawnPoints)
		{
			if (spawnPoint.gameObject.activeSelf)
			{
				// Points are deactivated even when they match none of the three categories, so
				// such points get nothing.
				spawnPoint.gameObject.SetActive(false);
				// A point listing both Tableau and Enemy gets a tableau prefab; the first matching
				// category in the chain wins.
				if (spawnPoint.categories.Contains(SpawnPoint.Category.Tableau))
				{
					// The chosen list must be non-empty: Next(0) returns 0, which is out of range
					// for an empty list.
					GameObject tableauPrefabChoice = categoryChoice.tableauSpawnPrefabs[random.Next(categoryChoice.tableauSpawnPrefabs.Count)];
					Instantiate(tableauPrefabChoice, spawnPoint.transform.position, Quaternion.identity, this.gameObject.transform);
				}
				else if (spawnPoint.categories.Contains(SpawnPoint.Category.Enemy))
				{

					GameObject tableauPrefabChoice = categoryChoice.enemySpawnPrefabs[random.Next(categoryChoice.enemySpawnPrefabs.Count)];
					Instantiate(tableauPrefabChoice, spawnPoint.transform.position, Quaternion.identity, this.gameObject.transform);
				}
				else if (spawnPoint.categories.Contains(SpawnPoint.Category.Loot))
				{

					GameObject tableauPrefabChoice = categoryChoice.lootSpawnPrefabs[random.Next(categoryChoice.lootSpawnPrefabs.Count)];
					Instantiate(tableauPrefabChoice, spawnPoint.transform.position, Quaternion.identity, this.gameObject.transform);
				}
			}
		}
	}

	void PopulateShip()
	{
		System.Random random = new System.Random();

		totalTableauSet categoryChoice = totalTableauSets[random.Next(totalTableauSets.Count)];

		GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("Spawn Point");
		foreach (GameObject spawn in spawnPoints)
		{
			SpawnPoint spawnPoint = spawn.GetComponent<SpawnPoint>();

			// Tagged objects lacking a SpawnPoint component are skipped.
			if (!spawnPoint)
			{
				continue;
			}

			// Inactive points are skipped, so a point handled once is not filled again by a later
			// call.
			if (!spawnPoint.gameObject.activeSelf)
			{
				continue;
			}

			spawnPoint.gameObject.SetActive(false);

			if (spawnPoint.categories.Contains(SpawnPoint.Category.Tableau))
			{
				GameObject tableauPrefabChoice = categoryChoice.tableauSpawnPrefabs[random.Next(categoryChoice.tableauSpawnPrefabs.Count)];
				Instantiate(tableauPrefabChoice, spawnPoint.transform.position, Quaternion.identity, this.gameObject.transform);
			}
			else if (spawnPoint.categories.Contains(SpawnPoint.Category.Enemy))
			{

				GameObject tableauPrefabChoice = categoryChoice.enemySpawnPrefabs[random.Next(categoryChoice.enemySpawnPrefabs.Count)];
				Instantiate(tableauPrefabChoice, spawnPoint.transform.position, Quaternion.identity, this.gameObject.transform);
			}
			else if (spawnPoint.categories.Contains(SpawnPoint.Category.Loot))
			{

				GameObject tableauPrefabChoice = categoryChoice.lootSpawnPrefabs[random.Next(categoryChoice.lootSpawnPrefabs.Count)];
				Instantiate(tableauPrefabChoice, spawnPoint.transform.position, Quaternion.identity, this.gameObject.transform);
			}
		}
	}


	void PopulateCoridoorTableaus()
	{
	}
}
