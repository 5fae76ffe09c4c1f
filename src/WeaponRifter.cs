/*
 * A weapon that captures an NPC with its shot and later releases it at a point ahead of the
 * player. While empty-handed, firing spends ammo and spawns ProjectilePrefab, and a successful hit
 * calls Rift, which stores the NPC and shows its sprite on a preview object. While holding an NPC,
 * firing costs no ammo and returns the NPC at the location from CalculateTeleportLocation, or does
 * nothing if no location is valid. Update creates the preview lazily and, each frame, places it at
 * that location or hides it.
 */
using UnityEngine;

public class WeaponRifter : FL_FPWeaponShooter
{
    public NPCController riftedNPC;
    public float teleportDistance = 5f;
    /// <summary>
    /// Largest horizontal distance allowed between the wanted point and the nearest pathfinding
    /// node.
    /// </summary>
    public float maxError = 1f;
    public string returnAudioEvent = "Play_Teleporter_Fire_Release";
    public string hitFeedbackAudioEvent = "Play_Teleporter_Fire_Get";
    public string missFeedbackAudioEvent = "Play_Teleporter_Fire";
    /// <summary>
    /// When set, the returned NPC faces the player's forward direction, and the flag is also passed
    /// to ReturnSelf; otherwise the NPC faces the player.
    /// </summary>
    public bool forget = false;
    protected Vector3? teleportPosition = null;
    public GameObject previewPrefab;
    protected GameObject previewObject;

    protected override void Awake()
	{
		base.Awake();
		this.riftedNPC = null;
        AkSoundEngine.SetState("Rifter_Hold", "contained");
	}

	protected override GameObject SpawnProjectile()
	{
        // Nothing held: behaves as a normal shooter.
        if (riftedNPC == null)
		{
           return (GameObject)vp_Utility.Instantiate(ProjectilePrefab, m_CurrentFirePosition, m_CurrentFireRotation);
        }
		
		// If no location is valid, the NPC stays held and nothing spawns.
		teleportPosition = CalculateTeleportLocation();
		if(teleportPosition != null)
		{
            Pathfinding.RVO.RVOController rvo = riftedNPC.GetComponent<Pathfinding.RVO.RVOController>();
            // Raises the node position by half the RVO height plus its center offset.
            teleportPosition = new Vector3(teleportPosition.Value.x, teleportPosition.Value.y + (rvo.height / 2) + rvo.center.y, teleportPosition.Value.z);
            Vector3 playerDirection = Player.transform.position - teleportPosition.Value;
            // The direction to the player is flattened to zero y, so the NPC turns only around the
            // vertical axis.
            riftedNPC.ReturnSelf(teleportPosition.Value, forget ? Quaternion.LookRotation(Player.transform.forward, Vector3.up) : Quaternion.LookRotation(new Vector3(playerDirection.x, 0, playerDirection.z), Vector3.up), forget);
            this.riftedNPC = null;
            ((RifterAnimator)SpriteAnimator).rifted = riftedNPC;
            // The animator shows the empty state when no ammo remains.
            if (Player.CurrentWeaponAmmoCount.Get() > 0)
                ((RifterAnimator)SpriteAnimator).SwitchToDefault();
            else ((RifterAnimator)SpriteAnimator).SwitchToEmpty();

			AkSoundEngine.PostEvent(returnAudioEvent, this.gameObject);
        }
        // Null in holding mode, since no projectile is spawned.
        return null;
	}
	
	/// <summary>
	/// Tries the point teleportDistance ahead and accepts its nearest node on the NPC's graphs if
	/// it lies within maxError horizontally; with distance 5 and maxError 1, a node 0.6 away passes
	/// and one 1.4 away fails. Otherwise it retries at the point where a ray along the player's
	/// view hits an NPC move blocker. Height differences are ignored, and null means both attempts
	/// failed.
	/// </summary>
	protected Vector3? CalculateTeleportLocation() {
		Vector3 teleportPosition = Player.transform.position + (Player.transform.forward * teleportDistance);
		Pathfinding.NNConstraint constraint = new Pathfinding.NNConstraint();
		constraint.graphMask = riftedNPC.graphBitfield;
		Pathfinding.NNInfo info = AstarPath.active.GetNearest(teleportPosition, constraint);
		if(info.node != null) {
			Vector2 compareVector = new Vector2(info.clampedPosition.x, info.clampedPosition.z) - 
				new Vector2(teleportPosition.x, teleportPosition.z);
			if(compareVector.magnitude <= maxError) {
				return info.clampedPosition;
			}
		} 
		Ray ray = new Ray(Player.transform.position, Player.transform.forward);
		if(Physics.Raycast(ray,out RaycastHit hit,teleportDistance,FL_Layer.Mask.NPCMoveBlockers)) {
			teleportPosition = hit.point;
			info = AstarPath.active.GetNearest(teleportPosition, constraint);
			if(info.node != null) {
				Vector2 compareVector = new Vector2(info.clampedPosition.x, info.clampedPosition.z) - 
					new Vector2(teleportPosition.x, teleportPosition.z);
				if(compareVector.magnitude <= maxError) {
					return info.clampedPosition;
				}
			}
		}
		return null;
	}

	protected override bool OnAttempt_Fire()
	{
		// Ammo is consumed only when no NPC is held.
		if (Time.time < m_NextAllowedFireTime)
			return false;

        if ((riftedNPC == null) && !Player.DepleteAmmo.Try())
        {
            DryFire();
            return false;
        }

		Fire();
		return true;
	}

	/// <summary>
	/// Called by the projectile on a hit; it needs previewObject, which Update creates.
	/// </summary>
	public void Rift(NPCController npc)
	{
		riftedNPC = npc;
        ((RifterAnimator)SpriteAnimator).rifted = npc;
        ((RifterAnimator)SpriteAnimator).SwitchToDefault();

        SpriteRenderer spriteRenderer = previewObject.GetComponent<SpriteRenderer>();
        RiftedPreview preview = npc.GetComponent<RiftedPreview>();
        // A RiftedPreview sprite takes priority, then the NPC's current sprite; if neither exists,
        // the previous sprite stays.
        if (preview != null) {
            spriteRenderer.sprite = preview.sprite;
        } else if (npc.spriteRenderer != null && npc.spriteRenderer.sprite != null) {
            spriteRenderer.sprite = npc.spriteRenderer.sprite;
        }

        wiseAudio.Play(hitFeedbackAudioEvent, fireAudioTag, false, true, 1f, null, false, false);
	}

    public void Miss()
    {
		wiseAudio.Play(missFeedbackAudioEvent, fireAudioTag, false, true, 1f, null, false, false);
    }

	protected override void Update()
	{
		base.Update();
		if (previewObject == null) {
			// The preview is a child of the main camera and starts hidden.
			previewObject = Instantiate(previewPrefab, PlayerPersistence.instance.getMainCamera().transform);
			previewObject.SetActive(false);
		}
		if (riftedNPC != null) {
			// Shows the preview only where a release would succeed, at the node position before
			// the height lift.
			Vector3? teleportPosition = CalculateTeleportLocation();
			if (teleportPosition != null) {
				previewObject.SetActive(true);
				previewObject.transform.position = teleportPosition.Value;
			} else {
				previewObject.SetActive(false);
			}
		} else {
			previewObject.SetActive(false);
		}
	}

    public override void Deactivate()
    {
        base.Deactivate();
        if (previewObject != null) {
            previewObject.SetActive(false);
        }
        // Putting the weapon away sets the hold state to contained and hides the preview; Activate
        // sets it to visible.
        AkSoundEngine.SetState("Rifter_Hold", "contained");
    }

    public override void Activate()
    {
        base.Activate();
        AkSoundEngine.SetState("Rifter_Hold", "visible");
    }
}
