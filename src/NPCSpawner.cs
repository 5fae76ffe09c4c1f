using UnityEngine;
using System.Collections.Generic;
using Pathfinding.RVO;

/// <summary>
/// Spawns NPCs one at a time on a random timer, picking a prefab by weight from the inspector list
/// or, when that list is empty, from the current level's enemy populations.
/// </summary>
public class NPCSpawner : MonoBehaviour {

	[System.Serializable]
	public class RespawnItem
	{
		public GameObject spawnObject;
		public float weight;
		
		public RespawnItem()
		{
			spawnObject = null;
			weight = 0.0f;
		}
	}
	
	public const int MAX_ENEMIES_PER_GROUP = 5;
	/// <summary>
	/// Cap on live NPCs: the level's maxEnemyGroups times 5, or 25 when no campaign level is loaded
	/// (e.g. 4 groups gives 20).
	/// </summary>
	private int maximumNPCCount {
		get {
			int maxEnemies = MAX_ENEMIES_PER_GROUP * 5;
			if (Campaign.instance != null && Campaign.instance.getCurrentLevelInstance() != null) {
				LevelSummary summary = Campaign.instance.getCurrentLevelInstance ().getSummary ();
				maxEnemies = summary.levelInfoData.maxEnemyGroups * MAX_ENEMIES_PER_GROUP;
			}
			return maxEnemies;
		}
	}

	public float initialSpawnDelay = 0;
	public float minSpawnInterval; //min time before spawning a new npc
	public float maxSpawnInterval; //max "
	
	private int respawnCount = 0; //how many times we've respawned so far
	/// <summary>
	/// A negative value means respawn without limit.
	/// </summary>
	public int respawnMax = -1; //max number of times to respawn
	
	public GameObject spawnEffect;
	public GameObject altSpawnEffect;
	
	public string loopAudioEvent;
	public string spawnAudioEvent;
	public string altSpawnAdditionalAudioEvent;
	public float spawnEffectDuration;
	
	public List<RespawnItem> respawnItems;
	
	private float nextRespawnTime = 0.0f;
	
	private WiseAudioPropagator wiseAudio;
	
	public bool ignoreMaxEnemyCount = false;

	// Use this for initialization
	void Start () {
		if (CampaignMode.hasModifier (CampaignMode.Modifier.Key.NPC_SPAWNER_INITIAL_DELAY)) {
			initialSpawnDelay = CampaignMode.getModifier (CampaignMode.Modifier.Key.NPC_SPAWNER_INITIAL_DELAY).value;
		}
		
		if (CampaignMode.hasModifier (CampaignMode.Modifier.Key.NPC_SPAWNER_MIN_INTERVAL)) {
			minSpawnInterval = CampaignMode.getModifier (CampaignMode.Modifier.Key.NPC_SPAWNER_MIN_INTERVAL).value;
		}
		
		if (CampaignMode.hasModifier (CampaignMode.Modifier.Key.NPC_SPAWNER_MAX_INTERVAL)) {
			maxSpawnInterval = CampaignMode.getModifier (CampaignMode.Modifier.Key.NPC_SPAWNER_MAX_INTERVAL).value;
		}
		
		wiseAudio = GetComponentInChildren<WiseAudioPropagator> ();
		if(wiseAudio != null && loopAudioEvent != null) {
			wiseAudio.Play(loopAudioEvent, null, true, true, 1.0f, null, false, false);
		}
		
		// The initial delay only applies to the first spawn; later spawns wait just the random
		// interval.
		nextRespawnTime = Time.time + initialSpawnDelay + Random.Range(minSpawnInterval, maxSpawnInterval);
		respawnCount = 0;
	}
	
	public void refreshSpawnTime() {
		//reset the spawn timer
		nextRespawnTime = Time.time + Random.Range(minSpawnInterval, maxSpawnInterval);
	}
	
	// Update is called once per frame
	void Update () {
		//check to see if we've exceeded our respawn max
		if( respawnMax >= 0 && respawnCount >= respawnMax ) {
			return;
		}
		
		//check to see if we have a valid spawn interval (two-way to avoid nan)
		if( minSpawnInterval < 0 || maxSpawnInterval < 0) {
			return;
		}
		
		//if our respawn timer was cancelled but our interval was set in the middle of the process then we need to reset the timer
		if(nextRespawnTime < 0) {
			// A timer of -1 marks that a spawn attempt just finished, so a fresh interval is
			// rolled on the next frame.
			nextRespawnTime = Time.time + Random.Range(minSpawnInterval, maxSpawnInterval);
		}
		
		//are we ready to respawn?
		if( Time.time > nextRespawnTime ) {
			
			//check if there are enemies to spawn and we haven't reached the NPC max count
			if( NPCController.all.Count < maximumNPCCount || ignoreMaxEnemyCount ) {
				//need to spawn an item
				float totalWeight = 0f;
				
				GameObject chosenItem = null;
				
				// only use spawn populations from the current level instance
				if(respawnItems.Count == 0) {
					Campaign campaign = Campaign.instance; 
					if(campaign != null && campaign.currentLocation != null && campaign.currentLocation.getLevelInstance() != null) {
						LevelInstance level = campaign.currentLocation.getLevelInstance();
						List<LevelInstance.Population> populations = level.getEnemyPopulation();
						
						List<LevelInstance.Population> includedInSpawnerPool = new List<LevelInstance.Population>();
						
						foreach(LevelInstance.Population population in populations) {
							GameObject prefab = population.getPrefab();
							if(prefab != null) {
								NPCController npc = prefab.GetComponent<NPCController>();
								if(npc != null && npc.includeInSpawnerPool) {
									includedInSpawnerPool.Add(population);
									totalWeight += population.count;
								}
							}
						}
						
						// Weighted pick by population count: with counts 3 and 1, a roll in 0..3
						// picks the first and a roll in 3..4 picks the second.
						float chosenWeight = Random.Range(0f, totalWeight);
						
						float curWeight = 0;
						// Falls back to the first level population even if it is not in the
						// spawner pool (a spawner ship's enemies need not be), or to nothing when
						// the level has no population.
						chosenItem = populations.Count > 0 ? populations[0].getPrefab() : null; //sometimes there is a remainder leftover since we chose a rather higher weight, so just default
						foreach(LevelInstance.Population population in includedInSpawnerPool) {
							curWeight += population.count; //selecting based on count for now
							if(curWeight >= chosenWeight) {
								chosenItem = population.getPrefab();
								break;
							}
						}
					}
				} else {
					foreach( RespawnItem r in respawnItems ) {
						totalWeight += r.weight;
					}
				
					// Same weighted pick over the inspector weights; items with weight 0 are only
					// chosen when the roll lands exactly on a boundary.
					float chosenWeight = Random.Range(0f, totalWeight);
				
					float curWeight = 0;
					foreach(RespawnItem r in respawnItems) {
						curWeight += r.weight;
						if(curWeight >= chosenWeight) {
							chosenItem = r.spawnObject;
							break;
						}
					}	
				}
				
				if(chosenItem != null) {
					SpawnItem (chosenItem);
				}
				
				// Counts against respawnMax even when no prefab was chosen.
				respawnCount += 1; //just increment, even if we didn't spawn (maybe there are more enemies set to spawn later)
			}
			
			// Set whether or not the NPC cap allowed a spawn, so a capped spawner retries after a
			// new random interval rather than every frame.
			nextRespawnTime = -1; //set to negative once so we don't recalc all the weights every frame, but we still clean up the timer since can't delete an item in the foreach earlier
			
		}
	}
	
	/// <summary>
	/// Plays the spawn effect and sound now, and instantiates the NPC only after
	/// spawnEffectDuration seconds.
	/// </summary>
	public void SpawnItem(GameObject chosenItem) {
		//instance the spawn / respawn effect
		//which effect do we use?
		GameObject effect = this.spawnEffect;
		bool altEffects = CampaignMode.hasModifier (CampaignMode.Modifier.Key.NPC_SPAWNER_ALT_EFFECTS);
		if (altEffects) {
			effect = this.altSpawnEffect;
		}
		
		if (effect != null) {
			Instantiate (effect, transform.position, transform.rotation);
		}
			
		//start audio if there is any
		if(spawnAudioEvent != null) {
			// wiseAudio comes from a child lookup in Start, so this needs a WiseAudioPropagator
			// under the spawner whenever a spawn event is set.
			wiseAudio.Play(spawnAudioEvent, null, false, false, 1.0f, null, false, false);
		}
		
		if (altEffects && altSpawnAdditionalAudioEvent != null) {
			wiseAudio.Play(altSpawnAdditionalAudioEvent, null, false, false, 1.0f, null, false, false);
		}
		
		vp_Timer.In (spawnEffectDuration, delegate() {
			//raise spawn point above origin by half the pawn height so that the npc isn't half buried in the floor
			RVOController rvo = chosenItem.GetComponent<RVOController>();
			float npcMidHeight = rvo.height / 2 + rvo.center.y;
			GameObject npc = (GameObject) Instantiate(chosenItem, new Vector3(transform.position.x, transform.position.y + npcMidHeight, transform.position.z), transform.rotation);
			if(Campaign.currentLocationHasTrait(ShipTrait.Tag.ALLIES) && LevelGenerator.getCurrent() != null && LevelGenerator.getCurrent().allyPop != null) {
				NPCController controller = npc.GetComponent<NPCController>();
				// NPCs of the same controller type as the level's ally population start scrambled.
				if(LevelGenerator.getCurrent().allyPop.getPrefab().GetComponent<NPCController>().GetType() == controller.GetType()) {
					controller.startScrambled = true;
				}
			}
			if(npc != null) {
				if(CampaignMode.hasModifier (CampaignMode.Modifier.Key.ALL_BOSS)) {
					NPCController.makeBoss(npc);
				}
				UnityEngine.EventSystems.ExecuteEvents.Execute<FL_Events.ISpawnHandler>(npc, new SpawnEventData(UnityEngine.EventSystems.EventSystem.current,null,null, -1.0f, true), FL_Events.onSpawn);
			}
		});
		
	}

}
