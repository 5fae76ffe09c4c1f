/// <summary>
/// The pause menu's top page (PauseMenu.mainScreen): resume, and buttons for the pages it leads to
/// (options, difficulty, language, restart, quit). A button shows only when its page is set, and
/// the campaign's pages only while a campaign runs. The controller-disconnected page is opened by
/// the ControllerWatcher, not from here.
/// </summary>
public class MainPauseScreen : PauseMenuScreen
{
	/// <summary>
	/// The space between a page's title and its first control, shared by all pages.
	/// </summary>
	public static float titleGap = 40f;

	public PauseMenuScreen optionsScreen;
	public PauseMenuScreen difficultyScreen;
	public PauseMenuScreen languageScreen;
	public PauseMenuScreen restartScreen;
	public PauseMenuScreen quitScreen;
	public PauseMenuScreen controllerDisconnectScreen;

	public override void draw(PauseMenu host)
	{
		base.draw(host);
		float y = drawTitle(host, "PauseMenu/Title", "PauseMenu-MainTitle");
		bool inCampaign = Campaign.instance != null;
		if (drawColumnButton("PauseMenu/ContinueGame", string.Empty, ref y))
		{
			host.setScreen(null);
			return;
		}
		if (drawOpenButton(host, optionsScreen, "PauseMenu/OptionsButtonLabel", ref y)
			|| (inCampaign && drawOpenButton(host, difficultyScreen, "PauseMenu/DifficultyButtonLabel", ref y))
			|| drawOpenButton(host, languageScreen, "PauseMenu/LanguageButtonLabel", ref y)
			|| (inCampaign && drawOpenButton(host, restartScreen, "PauseMenu/RestartButtonLabel", ref y)))
		{
			return;
		}
		drawOpenButton(host, quitScreen, "PauseMenu/QuitButtonLabel", ref y);
	}

}
