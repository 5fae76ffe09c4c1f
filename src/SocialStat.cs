/// <summary>
/// The statistics the game reports to the platform through PlatformManager.UpdateStat.
/// </summary>
public enum SocialStat
{
	ClientsHydrated,
	UpgradesBuilt,
}
