using I2.Loc;

/// <summary>
/// The button that opens the container it belongs to (the Container above it); opening hands the
/// contents to the player. A locked container (or one without power) refuses and says why.
/// </summary>
public class ContainerButton : FL_Interactable
{
	Container m_container;
	Container container
	{
		get
		{
			if (m_container == null)
				m_container = GetComponentInParent<Container>();
			return m_container;
		}
	}

	public override bool canInteract()
	{
		return base.canInteract() && container != null && !container.getIsOpen();
	}

	public override bool TryInteract(vp_PlayerEventHandler player)
	{
		return container != null && !container.getIsOpen() && container.requestOpenState(true);
	}

	public override InteractInfo getInteractInfo(FL_FPPlayerEventHandler player)
	{
		if (container == null || container.getIsOpen())
			return null;
		if (container.getIsLocked())
			return new InteractInfo(gameObject, ScriptLocalization.Get("Interact/Locked"), null, InteractInfo.INTERACT_TYPE.NOT_POSSIBLE, FL_Crosshair.MODE.NO_USE);
		if (PowerTerminal.powerState == PowerTerminal.PowerState.LOW)
			return new InteractInfo(gameObject, ScriptLocalization.Get("Interact/NoPower"), null, InteractInfo.INTERACT_TYPE.NOT_POSSIBLE, FL_Crosshair.MODE.NO_USE);
		return new InteractInfo(gameObject, ScriptLocalization.Get("Interact/Open"));
	}
}
