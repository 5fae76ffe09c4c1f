/// <summary>
/// Pairs a platform type with the Platform prefab to use.
/// </summary>
[System.Serializable]
public class PlatformBinding
{
	public PlatformManager.PlatformType platform;
	public Platform platformPrefab;
}
