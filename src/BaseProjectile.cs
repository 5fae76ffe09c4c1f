using UnityEngine;

/// <summary>
/// Base of the projectiles (shots, thrown mines): each says how much damage it deals, how big it
/// is (NPCs aim with it), and takes its weapon's damage multiplier.
/// </summary>
public abstract class BaseProjectile : MonoBehaviour
{
	Transform m_Transform;

	public Transform Transform
	{
		get
		{
			if (m_Transform == null)
				m_Transform = transform;
			return m_Transform;
		}
	}

	// Hooks for subclasses; the base needs no setup of its own.
	protected virtual void Awake() { }
	protected virtual void Start() { }
	protected virtual void OnEnable() { }

	public abstract float GetDamage();
	public abstract float GetSize();
	public abstract void SetDamageMultiplier(float damageMultiplier);
}
