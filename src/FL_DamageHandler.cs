using UnityEngine;

/// <summary>
/// The game's damage handler: the framework's health and death, plus what dies by sources (a mine
/// or bomb told DieBySources: itself and who set it off) and the objects its death leaves behind
/// (DeathSpawnObjects, e.g. an explosion, each told the original source). A handler may reflect
/// projectiles instead of taking their damage (a shield).
/// </summary>
public class FL_DamageHandler : vp_DamageHandler
{
	public GameObject[] DeathSpawnObjects = new GameObject[0];

	public virtual bool reflectProjectile()
	{
		return false;
	}

	/// <summary>Dies at once; sources[0] is the immediate source, sources[1] the original one.</summary>
	public void DieBySources(Transform[] sources)
	{
		if (sources != null && sources.Length > 0 && sources[0] != null)
			m_Source = sources[0];
		if (sources != null && sources.Length > 1 && sources[1] != null)
			m_OriginalSource = sources[1];
		CurrentHealth = 0f;
		Die();
	}

	public override void Die()
	{
		if (!enabled || !vp_Utility.IsActive(gameObject))
			return;
		Transform source = m_OriginalSource != null ? m_OriginalSource : Transform;
		foreach (GameObject prefab in DeathSpawnObjects)
		{
			if (prefab == null)
				continue;
			GameObject spawned = (GameObject)vp_Utility.Instantiate(prefab, Transform.position, Transform.rotation);
			spawned.SendMessage("SetSource", source, SendMessageOptions.DontRequireReceiver);
		}
		base.Die();
	}
}
