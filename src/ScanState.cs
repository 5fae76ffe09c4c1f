/*
 * A standing sweep: the aim rotation swings back and forth across arc degrees centred on the
 * heading the NPC had at Start, at scanSpeed degrees per second. A child LineRenderer, if present,
 * shows a beam raycast forward from the eyes each frame. The result of that raycast tells
 * getPlayerVisibility whether the player was seen. Start must run before Enter, because Enter aims
 * for the right target computed in Start.
 */
using UnityEngine;
using System;

[Serializable]
public class ScanState : NPCState 
{
    public static string NAME = "Scan";

    private enum Direction
    {
        Left = 0,
        Right,
        Returning,
    };

    /// <summary>
    /// With the defaults, 90 degrees at 15 degrees per second makes each full sweep last 6 seconds.
    /// </summary>
    public float arc = 90f;
    public float scanSpeed = 15f;

    public string scanAudioEvent;

    Direction rotationDirection;
    Quaternion originRotation;
    Quaternion destinationRotation;
    float rotationAlpha;
    /// <summary>
    /// Seconds for the current leg; rotationAlpha runs from 0 to 1 over this time.
    /// </summary>
    float rotationPeriod;

    public bool binaryAlertness = true;

    Quaternion leftTargetRotation;
    Quaternion rightTargetRotation;
    LineRenderer targetBeam;
    RaycastHit hitInfo;
    bool hasScanned = false;

    override public string GetName() { return NAME; }

    override public void Start()
    {        
        base.Start();

        // Computed once from the rotation at Start, so the sweep stays centred there even if the
        // NPC later turns.
        leftTargetRotation = Quaternion.Euler( new Vector3(0f,-0.5f*arc,0f) ) * npcController.transform.rotation;
        rightTargetRotation = Quaternion.Euler( new Vector3(0f,0.5f*arc,0f) ) * npcController.transform.rotation;
        rotationAlpha = 0f;

        if( targetBeam == null )
        {
            // The beam is hidden until Enter shows it.
            targetBeam = npcController.gameObject.GetComponentInChildren<LineRenderer>();
            if( targetBeam != null )
                targetBeam.enabled = false;
        }

        hasScanned = false;
        originRotation = new Quaternion();
    }

    override public Priority GetContinuePriority() { return Priority.CurrentIdle; }
    override public Priority GetNextPriority(NPCState currentState) { return Priority.CurrentIdle; }

    override public void Enter(NPCState previousState)
    {
        base.Enter( previousState );

        rotationDirection = Direction.Right;
        Quaternion rot = npcController.transform.rotation;
        originRotation.Set(rot.x, rot.y, rot.z, rot.w);
        destinationRotation = rightTargetRotation;
        rotationAlpha = 0f;
        // The first leg runs from the current rotation to the right target, and its period comes
        // from the real angle. Example: facing the centre gives 45 degrees over 15 degrees per
        // second, so 3 seconds.
        rotationPeriod = Quaternion.Angle(originRotation, destinationRotation) / scanSpeed;

        if( targetBeam )
            targetBeam.enabled = true;

        hasScanned = false;

        // play scan
        if( this.scanAudioEvent != null ) {
            npcController.playAudio(scanAudioEvent);
        }
    }
    
    override public void Exit() 
    {
    	base.Exit();

        if( targetBeam )
            targetBeam.enabled = false;
    }
    
    // while rotating left or right, keep a line draw that extends forward until it hits a surface
    override public void Update() 
    {
    	base.Update();

    	// Once alpha reaches 1, the direction flips and the next leg starts from the target just
    	// reached.
    	rotationAlpha += Time.deltaTime/rotationPeriod;
        if( rotationAlpha >= 1f )
        {
            if( rotationDirection == Direction.Left )
            {
                rotationDirection = Direction.Right;
                originRotation.Set( leftTargetRotation.x, leftTargetRotation.y, leftTargetRotation.z, leftTargetRotation.w );
                destinationRotation = rightTargetRotation;

                // play audio
                if( this.scanAudioEvent != null ) {
                    npcController.playAudio(scanAudioEvent, "npcscan");
                }
            }
            else
            {
                rotationDirection = Direction.Left;
                originRotation = new Quaternion( rightTargetRotation.x, rightTargetRotation.y, rightTargetRotation.z, rightTargetRotation.w );
                destinationRotation = leftTargetRotation;

                // play audio
                if( this.scanAudioEvent != null ) {
                    npcController.playAudio(scanAudioEvent, "npcscan");
                }
            }

            rotationAlpha = 0f;
            // Every later leg spans the full arc.
            rotationPeriod = arc / scanSpeed;
        }

        npcController.aimRotation = Quaternion.Slerp( originRotation, destinationRotation, rotationAlpha );

        npcController.SetAnimState(AnimState.Idling);

        if( targetBeam != null )
        {
            // Hits vision blockers or the local player. On a miss, the end point is placed at
            // maxLookRange along the forward direction.
            if( Physics.Raycast(npcController.getEyePosition(), npcController.transform.forward, out hitInfo, npcController.maxLookRange, FL_Layer.Mask.NPCVisionBlockers | (1 << FL_Layer.LocalPlayer))  == false )
            {
                hitInfo.point = npcController.getEyePosition() + npcController.transform.forward * npcController.maxLookRange;
            }
            hasScanned = true;

            targetBeam.SetPosition( 0, npcController.getEyePosition() );
            targetBeam.SetPosition( 1, hitInfo.point );
        }
    }

    override public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.Low; }

    override public PlayerVisibility getPlayerVisibility()
    {
        if( targetBeam != null )
        {
            // Reads the hit from the last Update. hasScanned blocks a true result before the first
            // raycast after Enter, and only a non-static object on the LocalPlayer layer counts.
            if( hasScanned && hitInfo.collider != null && hitInfo.collider.gameObject != null && !hitInfo.collider.gameObject.isStatic && hitInfo.collider.gameObject.layer == UnityEngine.LayerMask.NameToLayer("LocalPlayer") )
                return PlayerVisibility.True;

            return PlayerVisibility.False;
        }

        // Without a beam, this state does not report visibility.
        return PlayerVisibility.Unimplemented;
    }

    override public bool hasBinaryAlertness() { return binaryAlertness; }
}
