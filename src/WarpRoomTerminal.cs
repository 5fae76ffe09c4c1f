/*
 * A terminal that swaps the enemies standing in its warp zone for other enemy types, a limited
 * number of times. Use consumes a charge, spawns an effect, marks the zone busy and schedules the
 * swap delay seconds later. Update then replaces every NPC in the zone and frees it. The terminal
 * is also unusable while the player stands inside the zone.
 */
using UnityEngine;
using static FL_Events;

public class WarpRoomTerminal : Terminal {

	public WarpZone warpZone;
	public GameObject warpEffect;

	/// <summary>
	/// Charges left; onSpawn may overwrite the value from spawn data.
	/// </summary>
	public int m_usesRemaining = 3;
	public GameObject EnemyToSpawn;
	public float delay = 1.0f;

	/// <summary>
	/// A negative value means no swap is pending.
	/// </summary>
	protected float warpTime = -1.0f;

	public int usesRemaining {
		get {
			return m_usesRemaining;
		}

		set {
			m_usesRemaining = value;
		}
	}

    public override void Start() {
		if( started ) {
			return;
		}
		base.Start();

		// The zone is looked up under the grandparent after base.Start has already refreshed, so
		// isUsable must tolerate a null zone.
		warpZone = transform.parent.parent.GetComponentInChildren<WarpZone>();
	}

	public override bool isCurrentlyUsable(FL_FPPlayerEventHandler player, int buttonID = 0 ) {
		// Adds zone conditions on top of isUsable: the zone is not mid-swap and holds at least one
		// NPC.
		return ( warpZone.busy==false )
		        &&
		        ( warpZone.npcsInside.Count>0 )
				&&
				isUsable();
	}


    /// return true if terminal can be used
	public override bool isUsable (int buttonID = 0) {
		return ( base.isUsable()
				&&
		         usesRemaining>0 
		         &&
		         (warpZone==null||warpZone.playerInside==false )
		       );
    }

    /// use the terminal
	public override void use ( FL_FPPlayerEventHandler player, int buttonID = 0 ) {
		usesRemaining--;
		Instantiate<GameObject>(warpEffect, warpZone.transform.position, warpZone.transform.rotation );
		// For example, when used at time 10 with delay 1, the swap runs on the first Update at or
		// after time 11.
		warpTime = Time.time + delay;
		warpZone.busy = true;

        base.use( player, buttonID  );
	}

	void Update () {
		if( warpTime>=0.0f && Time.time>=warpTime ) {
			// Get a list of enemies that could be spawned from the campaign, if possible.
			System.Collections.Generic.List<NPCController> campaignEnemyTypes = new System.Collections.Generic.List<NPCController>();
			if (Campaign.instance != null)
			{
				System.Collections.Generic.List<Campaign.DepthInfo.EnemyGroup> currentGroups = Campaign.instance.depths[Campaign.instance.getCurrentDepth()].enemyGroups;
				foreach (Campaign.DepthInfo.EnemyGroup currentGroup in currentGroups)
				{
					campaignEnemyTypes.Add(currentGroup.prefab.GetComponent<NPCController>());
				}
			}

			foreach( NPCController npc in warpZone.npcsInside ) {
				// Get a list of enemies that are not the current enemy type.
				System.Collections.Generic.List<NPCController> replacementEnemyTypes = new System.Collections.Generic.List<NPCController>(campaignEnemyTypes);
				// Excludes the NPC's own class, so candidates A, B, C for an NPC of class B leave
				// A and C. If none remain and EnemyToSpawn is unset, the NPC is only removed.
				replacementEnemyTypes.RemoveAll(replacementNPC => replacementNPC.GetType() == npc.GetType());

				Vector3 position = npc.transform.position;
				Quaternion rotation = npc.transform.rotation;
				Destroy(npc.gameObject);

                // A set EnemyToSpawn overrides the random choice for every NPC.
                if (EnemyToSpawn != null)
                {
                    Instantiate<GameObject>(EnemyToSpawn, position, rotation);
                }
                else if (replacementEnemyTypes.Count > 0)
				{
					NPCController npcInstance = Instantiate<NPCController>(replacementEnemyTypes[UnityEngine.Random.Range(0, replacementEnemyTypes.Count)]);
					npcInstance.transform.position = position;
					npcInstance.transform.rotation = rotation;
				}
			}
			// Resetting warpTime to -1 stops the swap from running again.
			warpZone.npcsInside.Clear();
			warpZone.busy = false;
			warpTime = -1.0f;
		}
	}


    public override void onSpawn(SpawnEventData data)
    {
		if( data!=null ) {
			// Spawn data sets the charge count; null data keeps the current value.
			usesRemaining = (int)data.spawnParam;
		}
		
        base.onSpawn( data );
    }
	
	/// return text for the Use option, for UI use
	public override string getUseText(int buttonID = 0) {
		return I2.Loc.ScriptLocalization.Get("Interact/Swap");
	}
	
	/// return text for the followup info (eg. uses remaining), for UI use
	public override string getFollowupText(int buttonID = 0) {
		return usesRemaining+" "+I2.Loc.ScriptLocalization.Get("Interact/UsesAvailable");
	}
	

	/// return text for the cant Use explanation, for UI use
	public override string getUseFailText(FL_FPPlayerEventHandler player, int buttonID = 0) {
		// No targets is reported before busy; other refusals, such as no charges left, give empty
		// text.
		if( warpZone.npcsInside.Count == 0 ) {
			return I2.Loc.ScriptLocalization.Get("Interact/NoWarpTargets");
		}
		if( warpZone.busy ) {
			return I2.Loc.ScriptLocalization.Get("Interact/WarpBusy");
		}
		return string.Empty;
	}
}
