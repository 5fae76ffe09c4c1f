/*
 * Tracks which NPCs are inside this trigger and whether the player is, for WarpRoomTerminal to
 * read and swap. On its first Update it locks every door under its grandparent. It also spawns one
 * enemy group at its own position, picked at random from the current level's populations or
 * falling back to a default prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WarpZone : MonoBehaviour	{

	public HashSet<NPCController> npcsInside;

	public bool playerInside = false;


	private bool initDone = false;
    public bool busy = false;

	public GameObject defaultNPCPrefab;

    private void Awake()
    {
        npcsInside = new HashSet<NPCController>();
    }

    void OnTriggerEnter( Collider other )
    {
        // NPCs are found through the parent chain, so any child collider counts, and the set keeps
        // one entry per NPC.
        NPCController npc = other.gameObject.GetComponentInParent<NPCController>();

        if (npc != null && !npcsInside.Contains(npc))
        {
            npcsInside.Add(npc);
		}

		if (other.CompareTag("Player"))
		{
			playerInside = true;
		}
    }

    void OnTriggerStay( Collider other )
    {
        // Stay also adds NPCs, catching any that were already overlapping before tracking began.
        NPCController npc = other.gameObject.GetComponentInParent<NPCController>();

	    if( npc!=null && !npcsInside.Contains( npc ) ) {
	        npcsInside.Add( npc );
	    }

		if (other.CompareTag("Player"))
		{
			playerInside = true;
		}
	}
	
	
	
	 void OnTriggerExit( Collider other ) {
		NPCController npc = other.gameObject.GetComponentInParent<NPCController>();
		
		if( npc!=null && npcsInside.Contains( npc ) ) {
	        npcsInside.Remove( npc );
	    }

		if (other.CompareTag("Player"))
		{
			playerInside = false;
		}
    }

	void Update () {
		// Runs once, on the first Update; initDone guards it.
		if( !initDone ) {
			Door[] doors = transform.parent.parent.GetComponentsInChildren<Door>();
			foreach( Door door in doors ) {
			    door.setIsLocked( true );
			}

            if (Campaign.instance != null && Campaign.instance.getCurrentLevelInstance() != null &&
                Campaign.instance.getCurrentLevelInstance().enemyPopulations.Count > 0)
            {
                Instantiate<GameObject>(Campaign.instance.getCurrentLevelInstance().enemyPopulations[UnityEngine.Random.Range(0, Campaign.instance.getCurrentLevelInstance().enemyPopulations.Count)].getPrefab(), transform.position, transform.rotation );
            }
            else
            {
                Instantiate<GameObject>(defaultNPCPrefab, transform.position, transform.rotation );
            }

            initDone = true;
		}

		// Destroyed NPCs, such as those replaced by a swap, compare equal to null under Unity's
		// operator, so they drop out of the set each frame.
		npcsInside.RemoveWhere( x=>x==null );
	}


}
