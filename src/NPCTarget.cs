/*
 * Wraps one perceived object for one NPC. The constructor caches the object's components once, the
 * geometry properties read them live, and the public perception fields are left for the perceiving
 * NPC to fill (lastUpdateTime starts at -1). After the object is destroyed, position keeps its
 * last known value, and center and height fall back to the RVO controller's figures. isViable
 * drops gone or inactive targets before asking the NPC itself, and compareTo ranks whatever
 * remains.
 */
using UnityEngine;
using Pathfinding.RVO;

/// <summary>
/// A target as one NPC perceives it (the player, another NPC or a mine): where it is and how it is
/// built, and what the NPC last worked out about it (visibility, suspected position, aim point) with
/// its targeting priority; compareTo orders targets best first for the NPC's choice.
/// </summary>
public class NPCTarget
{
    public enum PRIORITY { LOW, NORMAL, HIGH, VERY_HIGH }

    public readonly GameObject targetObject;
    public readonly NPCController targetController;
    public readonly bool isPlayer;
    public PRIORITY priority;

    public float visibility;
    public bool inLookArc;
    public bool inSecondaryLookArc;
    /// <summary>
    /// Null means there is no guess about where the target is.
    /// </summary>
    public Vector3? suspectedPosition;
    public Vector3? aimTarget;
    public Vector3? aimTargetNoLead;
    public bool rotationIndependentTargetable;
    public float lastUpdateTime = -1f;

    readonly Collider body;
    readonly CharacterController character;
    readonly RVOController rvo;
    readonly Rigidbody rigidBody;
    Vector3 lastPosition;

    public NPCTarget(GameObject targetObject)
    {
        this.targetObject = targetObject;
        if (targetObject != null)
        {
            targetController = targetObject.GetComponent<NPCController>();
            isPlayer = targetObject.GetComponent<PlayerPersistence>() != null;
            character = targetObject.GetComponent<CharacterController>();
            rvo = targetObject.GetComponent<RVOController>();
            rigidBody = targetObject.GetComponent<Rigidbody>();
            // A CharacterController is preferred as the body; otherwise the first collider found
            // on the object or its children is used.
            body = character != null ? character : targetObject.GetComponentInChildren<Collider>();
            lastPosition = targetObject.transform.position;
            // A new target is suspected where it stands, so a target handed to another NPC
            // (RaiseSuspicion) carries its place.
            suspectedPosition = lastPosition;
        }
        // Targets without an NPCController, such as the player, get NORMAL; an NPC's
        // targetingPriority is read only once, here.
        priority = targetController != null ? targetController.targetingPriority : PRIORITY.NORMAL;
    }

    public Vector3 position
    {
        get
        {
            // A destroyed Unity object compares equal to null, so the last known position is kept
            // and returned.
            if (targetObject != null) lastPosition = targetObject.transform.position;
            return lastPosition;
        }
    }

    public Vector3 center
    {
        get
        {
            // Returns the body's centre relative to position: a body centre at (2,1,5) with the
            // object at (2,0,5) gives (0,1,0).
            if (body != null && targetObject != null) return body.bounds.center - position;
            return rvo != null ? rvo.center : Vector3.zero;
        }
    }

    public float height
    {
        get
        {
            if (body != null && targetObject != null) return body.bounds.size.y;
            return rvo != null ? rvo.height : 0f;
        }
    }

    public float radius
    {
        get
        {
            // Unlike center and height, radius has no RVO fallback and gives 0 without a live
            // body.
            if (body == null || targetObject == null) return 0f;
            Vector3 extents = body.bounds.extents;
            return Mathf.Max(extents.x, extents.z);
        }
    }

    public Vector3 velocity
    {
        get
        {
            if (targetObject == null) return Vector3.zero;
            // The CharacterController's velocity is used first, then the RVO controller's, then
            // the Rigidbody's.
            if (character != null) return character.velocity;
            if (rvo != null) return rvo.velocity;
            return rigidBody != null ? rigidBody.velocity : Vector3.zero;
        }
    }

    public bool isTargetable()
    {
        // Stricter than being visible: the target must also be inside the look arc, reachable
        // regardless of rotation, and have an aim point.
        return visibility > 0f && inLookArc && rotationIndependentTargetable && aimTarget.HasValue;
    }

    public bool isViable(NPCController npc)
    {
        if (targetObject == null || !targetObject.activeInHierarchy) return false;
        if (targetController != null && (!targetController.isActiveAndEnabled || !targetController.isActive())) return false;
        return npc.wantsToTarget(this);
    }

    public int compareTo(NPCTarget other, NPCController npc)
    {
        // A negative result means this target comes first, so a sort with this comparison puts the
        // best first. A higher enum wins, so HIGH against NORMAL gives -1.
        if (priority != other.priority) return priority > other.priority ? -1 : 1;
        bool seen = visibility > 0f, otherSeen = other.visibility > 0f;
        if (seen != otherSeen) return seen ? -1 : 1;
        bool suspected = suspectedPosition.HasValue, otherSuspected = other.suspectedPosition.HasValue;
        if (suspected != otherSuspected) return suspected ? -1 : 1;
        // The final tie-break prefers the nearer target on the plane; equal distances give 0.
        return npc.DistanceToOnPlane(position).CompareTo(npc.DistanceToOnPlane(other.position));
    }
}
