/// <summary>
/// The older screens' name for an upgrade's state, which is now Upgrade.State: its phases are
/// Upgrade.State.Phase, and the phase they called INVISIBLE is the one an upgrade is in before it
/// is discovered.
/// </summary>
public static class UpgradeState
{
	public static class Phase
	{
		public const Upgrade.State.Phase INVISIBLE = Upgrade.State.Phase.UNDISCOVERED;
	}
}
