using UnityEngine;

/// <summary>
/// Finds the interactable the player's camera looks at within reach (a ray against the world's
/// colliders), marks it selected and shows its interaction text (the InteractInfo message; null
/// when there is none). Starting the Interact activity interacts with it; the mission and the
/// rumble hear of each interaction that took place. Looking away from the one interacted with
/// finishes that interaction. InteractionEnabled switches all of this off (e.g. while paused).
/// </summary>
public class FL_FPInteractManager : vp_Component
{
	public float InteractDistance = 2f;
	/// <summary>Layers the view ray stops at: everything but the player, its weapons and what ignores rays.</summary>
	public LayerMask interactLayers = ~((1 << FL_Layer.IgnoreRaycast) | (1 << FL_Layer.LocalPlayer) | (1 << FL_Layer.Weapon));

	/// <summary>Where the view ray last hit a collider.</summary>
	[HideInInspector]
	public Vector3 lastColliderPos;

	FL_Interactable target;
	FL_Interactable interacted;
	bool interactionEnabled = true;

	FL_FPPlayerEventHandler Player { get { return EventHandler as FL_FPPlayerEventHandler; } }

	protected virtual void Update()
	{
		if (Player == null)
			return;
		FL_Interactable found = interactionEnabled && !Player.Dead.Active ? findTarget() : null;
		if (found != target)
			select(found);
		Player.InteractInfo.Send(target != null ? target.getInteractInfo(Player) : null);
	}

	protected override void OnDisable()
	{
		select(null);
		base.OnDisable();
	}

	FL_Interactable findTarget()
	{
		FL_FPCamera fpCamera = Player.GetComponentInChildren<FL_FPCamera>();
		Transform eye = fpCamera != null ? fpCamera.transform : transform;
		float reach = InteractDistance;
		if (CampaignMode.hasModifier(CampaignMode.Modifier.Key.ADDITIONAL_INTERACT_DISTANCE))
			reach += CampaignMode.getModifier(CampaignMode.Modifier.Key.ADDITIONAL_INTERACT_DISTANCE).value;
		RaycastHit hit;
		if (!Physics.Raycast(eye.position, eye.forward, out hit, reach, interactLayers, QueryTriggerInteraction.Collide))
			return null;
		lastColliderPos = hit.point;
		FL_Interactable found = hit.collider.GetComponentInParent<FL_Interactable>();
		return found != null && found.isActiveAndEnabled ? found : null;
	}

	void select(FL_Interactable found)
	{
		if (target != null)
		{
			target.selected = false;
			if (target == interacted)
				target.FinishInteraction();
		}
		if (target == interacted)
			interacted = null;
		target = found;
		if (target != null)
			target.selected = true;
	}

	protected virtual bool CanStart_Interact()
	{
		return interactionEnabled && target != null && target.canInteract();
	}

	protected virtual void OnStart_Interact()
	{
		if (target == null || !target.TryInteract(Player))
			return;
		interacted = target;
		if (Mission.instance != null)
			Mission.instance.onInteraction(target);
		Rumble rumble = GetComponent<Rumble>();
		if (rumble != null)
			rumble.onInteract(target);
	}

	protected virtual bool OnValue_InteractionEnabled
	{
		get { return interactionEnabled; }
		set
		{
			interactionEnabled = value;
			if (!value)
				select(null);
		}
	}
}
