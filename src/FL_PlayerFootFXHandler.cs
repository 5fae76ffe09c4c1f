using UnityEngine;

/// <summary>
/// The player's footsteps: every stepDistance walked on the ground, the floor under the player
/// answers the footstep impact with its effect (sound and marks, through the surface manager and
/// the player's sound propagator). After stepping in something foul (an effect that shows stink
/// lines) the player leaves stink lines at each step for stinkDuration seconds.
/// </summary>
public class FL_PlayerFootFXHandler : vp_Component
{
	public vp_ImpactEvent FootstepImpactEvent;
	public float stepDistance = 1.5f;
	public GameObject stinkLinesPrefab;
	public float stinkDuration = 10f;

	Vector3 lastPosition;
	float walked;
	float stinkUntil = -1f;
	WiseAudioPropagator m_audio;
	FL_FPController m_controller;

	protected override void Start()
	{
		base.Start();
		lastPosition = transform.position;
		m_audio = GetComponent<WiseAudioPropagator>();
		m_controller = GetComponent<FL_FPController>();
	}

	public void showFootStinkLines()
	{
		stinkUntil = Time.time + stinkDuration;
	}

	protected virtual void Update()
	{
		Vector3 moved = transform.position - lastPosition;
		lastPosition = transform.position;
		moved.y = 0f;
		if (m_controller != null && !m_controller.Grounded)
			return;
		walked += moved.magnitude;
		if (walked < stepDistance)
			return;
		walked = 0f;
		step();
	}

	void step()
	{
		if (stinkLinesPrefab != null && Time.time < stinkUntil)
			vp_Utility.Instantiate(stinkLinesPrefab, transform.position, transform.rotation);
		RaycastHit hit;
		if (FootstepImpactEvent == null || !Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, out hit, 3f, FL_Layer.Mask.PlayerStandOn, QueryTriggerInteraction.Ignore))
			return;
		if (m_audio != null)
			FL_SurfaceManager.SpawnEffect(hit, FootstepImpactEvent, null, m_audio, true, 0);
		else
			FL_SurfaceManager.SpawnEffect(hit, FootstepImpactEvent, gameObject, true, 0);
	}
}
