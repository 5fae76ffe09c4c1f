using UnityEngine;
using I2.Loc;

/// <summary>
/// Something in the world the player can interact with when looking at it (FL_FPInteractManager
/// selects it). Subclasses say what using them does; a plain FL_Interactable is a button whose use
/// the mission scripts: the mission says when it is active (Mission.interactIsActive), which text
/// it shows (Mission.getInteractInfo) and does the work (Mission.onInteraction, which the interact
/// manager calls after every interaction that took place).
/// </summary>
public class FL_Interactable : MonoBehaviour
{
	/// <summary>Set by the interact manager while the player looks at it.</summary>
	[HideInInspector]
	public bool selected;

	// Hooks for subclasses; the base needs no setup and no per-frame work.
	protected virtual void Start() { }
	public virtual void Update() { }

	/// <summary>Whether interacting is possible now; the text of getInteractInfo may still explain why not.</summary>
	public virtual bool canInteract()
	{
		return isActiveAndEnabled;
	}

	/// <summary>Interacts; true when the interaction took place.</summary>
	public virtual bool TryInteract(vp_PlayerEventHandler player)
	{
		return Mission.instance != null && Mission.instance.interactIsActive(this);
	}

	/// <summary>The interaction ends: the player looked away from it after interacting.</summary>
	public virtual void FinishInteraction() { }

	/// <summary>The text (and crosshair) to show while the player looks at it; null shows nothing.</summary>
	public virtual InteractInfo getInteractInfo(FL_FPPlayerEventHandler player)
	{
		string term = Mission.instance != null ? Mission.instance.getInteractInfo(this) : null;
		return term != null ? new InteractInfo(gameObject, ScriptLocalization.Get(term)) : null;
	}
}
