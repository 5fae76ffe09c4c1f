using I2.Loc;

/// <summary>
/// The language page (MainPauseScreen.languageScreen, opened from the main menu's Language button):
/// a button for each language of the terms, the current one shown pressed. Choosing one switches
/// the game's text at once and keeps the choice in the Options for the next start.
/// </summary>
public class LanguageScreen : PauseMenuScreen
{
	public override void draw(PauseMenu host)
	{
		base.draw(host);
		float y = drawTitle(host, "Options/LanguageMenuTitle", "PauseMenu-LanguageTitle");
		string current = LocalizationManager.CurrentLanguage;
		foreach (string language in LocalizationManager.GetAllLanguages())
		{
			if (drawColumnButton(language, string.Empty, ref y, true, language == current) && language != current)
			{
				LocalizationManager.CurrentLanguage = language;
				if (Options.instance != null)
				{
					Options.instance.language = language;
					Options.instance.Save();
				}
			}
		}
		y += FUI.getInstance().buttonHeight * 0.5f;
		if (drawColumnButton("Options/BackButtonLabel", "Options/BackButtonSubLabel", ref y))
		{
			onBackInput(host);
		}
	}
}
