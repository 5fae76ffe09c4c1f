using UnityEngine;

/// <summary>
/// A hitscan bullet: on its first frame (after its weapon has told it its source and damage
/// multiplier) it casts a ray forward up to Range. On a hit (DoHit) it plays the surface's impact
/// effect, its hit sound, pushes a rigidbody, damages what it hit and goes; a miss just goes.
/// Subclasses change what a hit does.
/// </summary>
public class FL_FXBullet : MonoBehaviour
{
	public float Range = 100f;
	public float Damage = 1f;
	public float Force = 100f;
	public vp_DamageInfo.DamageType DamageType = vp_DamageInfo.DamageType.Bullet;
	public vp_ImpactEvent ImpactEvent;
	public uint impactParameter;
	public string hitAudioEvent;
	public LayerMask ignoreLayers;

	[HideInInspector]
	public float damageMultiplier = 1f;

	protected Transform m_Source;
	protected RaycastHit m_Hit;

	public void SetSource(Transform source)
	{
		m_Source = source;
	}

	protected bool isPlayerSource
	{
		get { return m_Source != null && m_Source.gameObject.layer == FL_Layer.LocalPlayer; }
	}

	protected virtual void Start()
	{
		int mask = (isPlayerSource ? FL_Layer.Mask.PlayerBulletBlockers : FL_Layer.Mask.NPCBulletBlockers) & ~ignoreLayers.value;
		if (Physics.Raycast(transform.position, transform.forward, out m_Hit, Range, mask, QueryTriggerInteraction.Ignore))
			DoHit();
		else
			TryDestroy();
	}

	protected virtual void DoHit()
	{
		TrySpawnFX();
		TryPlaySound();
		TryAddForce();
		TryDamage();
		TryDestroy();
	}

	protected virtual void TrySpawnFX()
	{
		FL_SurfaceManager.SpawnEffect(m_Hit, ImpactEvent, gameObject, true, impactParameter);
	}

	protected virtual void TryPlaySound()
	{
		if (!string.IsNullOrEmpty(hitAudioEvent))
			AkSoundEngine.PostEvent(hitAudioEvent, gameObject);
	}

	protected virtual void TryAddForce()
	{
		Rigidbody body = m_Hit.collider != null ? m_Hit.collider.attachedRigidbody : null;
		if (body != null && !body.isKinematic)
			body.AddForceAtPosition(transform.forward * Force, m_Hit.point);
	}

	protected virtual void TryDamage()
	{
		vp_DamageHandler handler = vp_DamageHandler.GetDamageHandlerOfCollider(m_Hit.collider);
		if (handler == null)
			return;
		float damage = Damage * damageMultiplier;
		Transform originalSource = m_Source != null ? m_Source : transform;
		handler.Damage(new FL_DamageInfo(damage, transform, originalSource, DamageType, m_Hit, isPlayerSource));
	}

	protected virtual void TryDestroy()
	{
		vp_Utility.Destroy(gameObject);
	}
}
