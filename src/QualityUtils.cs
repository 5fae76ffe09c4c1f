using UnityEngine;

/// <summary>
/// Questions about the current quality settings.
/// </summary>
public class QualityUtils
{
	/// <summary>
	/// Dynamic lights are worth enabling only when the quality level renders pixel lights.
	/// </summary>
	public static bool LightsPermitted()
	{
		return QualitySettings.pixelLightCount > 0;
	}
}
