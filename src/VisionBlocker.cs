using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// When something interesting/threatening to enemies (like the player) enters this thing,
/// it blocks all other lines of sight to them.
/// 
/// IE, enemies can be within range of the player... but can only see the player
/// if the player is within the blocker's bounds.
/// 
/// Could be used to implement clever ambushes.
/// </summary>
public class VisionBlocker
	: MonoBehaviour
{

    void OnTriggerEnter( Collider otherCollider )
    {
        // Colliders without a VisionState are never tracked, and each collider is tracked once.
        if( !this.entities.ContainsKey( otherCollider ) )
        {
            VisionState vs = otherCollider.GetComponent<VisionState>();
            if( vs != null )
            {
                this.entities.Add( otherCollider, vs );
            }
        }
    }

    void OnTriggerExit( Collider otherCollider )
    {
        if( this.entities.ContainsKey( otherCollider ) )
        {
            // The entity is unblocked before it is dropped, so it never stays blocked after
            // leaving.
            this.entities[otherCollider].onVisionUnblocked();
            this.entities.Remove( otherCollider );
        }
    }

    void Update()
    {
        // Removals are collected first because the dictionary cannot change while it is being
        // enumerated.
        this.removeList.Clear();
        foreach( KeyValuePair<Collider, VisionState> kvp in this.entities )
        {
            if( kvp.Key == null || !kvp.Key.gameObject.activeSelf )
            {
                this.removeList.Add( kvp.Key );
            }
        }
        foreach( Collider key in this.removeList )
        {
            // A destroyed collider compares equal to null, so its entry is removed without a
            // callback.
            if( key != null )
            {
                this.entities[key].onVisionUnblocked();
            }
            this.entities.Remove( key );
        }
        foreach( KeyValuePair<Collider, VisionState> kvp in this.entities )
        {
            Bounds b = this.ourCollider.bounds;
            // Only the tracked collider's center counts. An entity that overlaps the trigger with
            // its center outside is unblocked on every frame.
            if( b.Contains( kvp.Key.bounds.center ) )
            {
                kvp.Value.onVisionBlocked();
            }
        	else
            {
                kvp.Value.onVisionUnblocked();
            }
        }
    }

    Collider m_ourCollider;
    Collider ourCollider
    {
        get
        {
            if( this.m_ourCollider == null )
            {
                this.m_ourCollider = this.GetComponent<Collider>();
            }
            return this.m_ourCollider;
        }
    }
    List<Collider> removeList = new List<Collider>();
    Dictionary<Collider, VisionState> entities = new Dictionary<Collider, VisionState>( 4 );
}
