using I2.Loc;

/// <summary>
/// Asks which kind of language is current, for the places whose word order or font differs:
/// Chinese, Japanese and Korean (CJK), Japanese, Korean or Russian (JKorR), and Russian alone.
/// </summary>
public class LocTools
{
	public static bool CJK()
	{
		return isCurrent("Chinese") || isCurrent("Japanese") || isCurrent("Korean");
	}

	public static bool JKorR()
	{
		return isCurrent("Japanese") || isCurrent("Korean") || isCurrent("Russian");
	}

	public static bool Russian()
	{
		return isCurrent("Russian");
	}

	// Language names may carry a region, e.g. "Chinese (Simplified)".
	static bool isCurrent(string language)
	{
		string current = LocalizationManager.CurrentLanguage;
		return current != null && current.Contains(language);
	}
}
