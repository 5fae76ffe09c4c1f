using UnityEngine;

/// <summary>
/// Answers impacts on surfaces: a collider's surface is named by its FL_SurfaceIdentifier, else
/// it is the manager's DefaultSurfaceType (one manager in the scene). SpawnEffect plays the
/// surface's effect for the impact where the ray hit, with its decal unless decals are not allowed
/// (by the caller or by the surface's identifier). Returns whether there was an effect.
/// </summary>
public class FL_SurfaceManager : MonoBehaviour
{
	public FL_SurfaceType DefaultSurfaceType;

	static FL_SurfaceManager instance;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public static FL_SurfaceIdentifier GetSurfaceIdentifier(Collider collider)
	{
		return collider != null ? collider.GetComponent<FL_SurfaceIdentifier>() : null;
	}

	static FL_SurfaceType.ImpactFX find(RaycastHit hit, vp_ImpactEvent impactEvent, FL_SurfaceType surfaceOverride)
	{
		FL_SurfaceIdentifier identifier = GetSurfaceIdentifier(hit.collider);
		FL_SurfaceType surface = surfaceOverride != null ? surfaceOverride : identifier != null && identifier.SurfaceType != null ? identifier.SurfaceType : instance != null ? instance.DefaultSurfaceType : null;
		FL_SurfaceType.ImpactFX fx = surface != null ? surface.getImpactFX(impactEvent) : null;
		if (fx == null && instance != null && instance.DefaultSurfaceType != null && surface != instance.DefaultSurfaceType)
			fx = instance.DefaultSurfaceType.getImpactFX(impactEvent);
		return fx;
	}

	static bool decalsAllowed(RaycastHit hit, bool allowDecals)
	{
		FL_SurfaceIdentifier identifier = GetSurfaceIdentifier(hit.collider);
		return allowDecals && (identifier == null || identifier.AllowDecals);
	}

	public static bool SpawnEffect(RaycastHit hit, vp_ImpactEvent impactEvent, FL_SurfaceType surfaceOverride, WiseAudioPropagator audioPropagator, bool allowDecals, uint parameter)
	{
		if (hit.collider == null || audioPropagator == null)
			return false;
		FL_SurfaceType.ImpactFX fx = find(hit, impactEvent, surfaceOverride);
		if (fx == null)
			return false;
		if (fx.Effect != null)
			fx.Effect.Spawn(hit, audioPropagator, parameter);
		if (fx.Decal != null && decalsAllowed(hit, allowDecals))
			fx.Decal.Spawn(hit, audioPropagator, parameter);
		return true;
	}

	public static bool SpawnEffect(RaycastHit hit, vp_ImpactEvent impactEvent, GameObject sourceObject, bool allowDecals, uint parameter)
	{
		if (hit.collider == null || sourceObject == null)
			return false;
		FL_SurfaceType.ImpactFX fx = find(hit, impactEvent, null);
		if (fx == null)
			return false;
		if (fx.Effect != null)
			fx.Effect.Spawn(hit, sourceObject, parameter);
		if (fx.Decal != null && decalsAllowed(hit, allowDecals))
			fx.Decal.Spawn(hit, sourceObject, parameter);
		return true;
	}
}
