using System;
using System.Collections.Generic;

/// <summary>
/// A kind of surface (an asset): how it answers each kind of impact (an effect, and a decal
/// effect that marks it), and whether mines stick to it.
/// </summary>
public class FL_SurfaceType : UnityEngine.Object
{
	[Serializable]
	public class ImpactFX
	{
		public vp_ImpactEvent ImpactEvent;
		public FL_Effect Effect;
		public FL_Effect Decal;
	}

	public List<ImpactFX> ImpactFXs = new List<ImpactFX>();
	public bool canAttachMines = true;

	public ImpactFX getImpactFX(vp_ImpactEvent impactEvent)
	{
		return impactEvent == null ? null : ImpactFXs.Find(fx => fx != null && fx.ImpactEvent == impactEvent);
	}
}
