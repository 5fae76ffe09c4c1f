/*
 * Defines an NPC whose Awake binds twelve inspector-assigned state components to this controller
 * and registers them with the base state machine, and whose room choice steers it toward rooms
 * where other gremlins are heading or standing. pickAdjacentRoom first tallies, for every other
 * GremlinController in `all`, its roam target or tracked current room. It then scans the
 * neighbours of the current room reachable through usable portals and returns the first one with a
 * small group already counted. If no neighbour qualifies, the base choice decides.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GremlinController : NPCController {
    /// <summary>
    /// Cap on joining a group: with 3, a room counted by 1 or 2 other gremlins qualifies, but one
    /// counted by 3 does not.
    /// </summary>
    public const int MAX_GROUP_SIZE = 3;

    [Header("States")]
    public AttackState attackState;
    public DyingState dyingState;
    public InvestigateState investigateState;
    public PursueState pursueState;
    public WanderState wanderState;
    public RoamState roamState;
    public FleeState fleeState;
    public EnrageState enrageState;
    public RageState rageState;
    public SearchState searchState;
    public WithdrawState withdrawState;
    public StunState stunState;

    /// <summary>
    /// Each state's Init receives this controller before addState registers it, after the base
    /// setup has run.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        attackState.Init(this);
        dyingState.Init(this);
        investigateState.Init(this);
        pursueState.Init(this);
        wanderState.Init(this);
        roamState.Init(this);
        fleeState.Init(this);
        enrageState.Init(this);
        rageState.Init(this);
        searchState.Init(this);
        withdrawState.Init(this);
        stunState.Init(this);

        addState(attackState);
        addState(dyingState);
        addState(investigateState);
        addState(pursueState);
        addState(wanderState);
        addState(roamState);
        addState(fleeState);
        addState(enrageState);
        addState(rageState);
        addState(searchState);
        addState(withdrawState);
        addState(stunState);
    }

    public override Room pickAdjacentRoom(bool deprioritizeLast) {
        var doorOpener = GetComponent<DoorOpener>();
        // A missing DoorOpener counts as not opening doors.
        var opensDoors = doorOpener != null && doorOpener.opensDoors;
        var visitedRooms = new HashSet<Room>();

        // Number of other gremlins counted against each room they are headed to or standing in.
        var visitedByFriends = new Dictionary<Room, int>();
        foreach (var friend in all) {
            if (friend == this) {
                continue;
            }
            
            if (!(friend is GremlinController)) {
                continue;
            }

            Room friendTargetRoom = null;
            var friendRoomTracker = friend.gameObject.GetComponent<RoomTracker>();
            // A roaming friend counts toward its roam target rather than where it stands, others
            // count by their tracked room, and a friend with neither adds nothing.
            if (friend.currentState != null && friend.currentState as RoamState != null) {
                friendTargetRoom = (friend.currentState as RoamState).targetRoom;
            } else if (friendRoomTracker != null) {
                friendTargetRoom = friendRoomTracker.currentRoom;
            }

            if (friendTargetRoom != null) {
                if (visitedByFriends.ContainsKey(friendTargetRoom)) {
                    visitedByFriends[friendTargetRoom]++;
                } else {
                    visitedByFriends.Add(friendTargetRoom, 1);
                }
            }
        }

        if (currentRoom != null) {
            visitedRooms.Add(currentRoom);
            for (var i = 0; i < currentRoom.portals.Length; i++) {
                var portal = currentRoom.portals[i];
                // Without door opening, only portals that propagate audio are followed; locked
                // portals are skipped either way.
                if (!(opensDoors || portal.propagatesAudio)) {
                    continue;
                }
                if (portal.locked) {
                    continue;
                }
                var adjacent = currentRoom.portals[i].getOther(currentRoom);
                if (adjacent != null) {
                    // The current room is seeded into visitedRooms, so a portal leading back to
                    // it, or a second portal into an already checked room, is ignored.
                    if (visitedRooms.Contains(adjacent)) {
                        continue;
                    }
                    visitedRooms.Add(adjacent);
                    // Rooms sharing no bit with this NPC's graphBitfield are passed over, e.g.
                    // 0b01 & 0b10 = 0.
                    if ((adjacent.graphBitfield & this.graphBitfield) == 0) {
                        continue;
                    }

                    // The first qualifying neighbour in portal order wins.
                    if (visitedByFriends.ContainsKey(adjacent) && visitedByFriends[adjacent] > 0 && visitedByFriends[adjacent] < MAX_GROUP_SIZE) {
                        return adjacent;
                    }
                }
            }

            // No neighbour holds a joinable group, so the base selection decides, with
            // deprioritizeLast passed through.
            return base.pickAdjacentRoom(deprioritizeLast);
        }

        // Without a current room there are no neighbours to choose from.
        return null;
    }
}
