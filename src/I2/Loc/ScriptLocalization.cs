namespace I2.Loc
{
	/// <summary>
	/// The game's generated term accessor: terms are looked up through LocalizationManager in the current
	/// language. Callers test the result against string.Empty, so a missing term gives an empty string.
	/// </summary>
	public static class ScriptLocalization
	{
		public static string Get(string Term) => LocalizationManager.GetTranslation(Term) ?? string.Empty;

		// Same lookup; callers use it to test whether an optional term exists.
		public static string GetSafe(string Term) => LocalizationManager.GetTranslation(Term) ?? string.Empty;

		public static class Map
		{
			public static string Out_of_Scan_Range => Get("Map/Out_of_Scan_Range");
		}
	}
}
