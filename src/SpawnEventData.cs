using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// How an object came to be placed: what spawned it (a shooter, for its projectiles), the level's
/// spawn point, the spawn point's parameter (e.g. a terminal's supply; -1 when there is none) and
/// whether an NPC spawner made it during the mission rather than the level's generation.
/// </summary>
public class SpawnEventData : BaseEventData
{
	public GameObject spawner;
	public SpawnPoint spawnPoint;
	public float spawnParam;
	public bool fromSpawner;

	public SpawnEventData(EventSystem eventSystem, GameObject spawner, SpawnPoint spawnPoint = null, float spawnParam = -1f, bool fromSpawner = false) : base(eventSystem)
	{
		this.spawner = spawner;
		this.spawnPoint = spawnPoint;
		this.spawnParam = spawnParam;
		this.fromSpawner = fromSpawner;
	}
}
