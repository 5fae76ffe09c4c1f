using I2.Loc;
using UnityEngine;

/// <summary>
/// The options page (MainPauseScreen.optionsScreen, also opened by the main menu's Options button):
/// buttons to the audio, graphics and controller pages. It also holds what those pages share: the
/// slider width and the value labels of their sliders, which RefreshSliderLabels fills in the
/// current language each frame a page draws.
/// </summary>
public class OptionsScreen : PauseMenuScreen
{
	public static float defaultSliderWidth = 800f;
	public static float defaultCategoryThumbWidth = 200f;

	public static string[] noYesLabels = new string[2];
	public static string[] offLowNormalHighLabels = new string[4];
	public static string[] zeroToThreeLabels = numberLabels(0, 3, 1, string.Empty);
	public static string[] zeroToTenLabels = numberLabels(0, 10, 1, string.Empty);
	public static string[] oneToTwentyLabels = numberLabels(1, 20, 1, string.Empty);
	public static string[] gutterBrightnessLabels = numberLabels(0, 10, 10, "%");
	public static string[] fovLabels = fovDegreeLabels();
	public static string[] qualityLabels = QualitySettings.names;

	public PauseMenuScreen audioScreen;
	public PauseMenuScreen graphicsScreen;
	public PauseMenuScreen controllerScreen;

	public static void RefreshSliderLabels()
	{
		noYesLabels[0] = ScriptLocalization.Get("Options/No");
		noYesLabels[1] = ScriptLocalization.Get("Options/Yes");
		offLowNormalHighLabels[0] = ScriptLocalization.Get("Options/Off");
		offLowNormalHighLabels[1] = ScriptLocalization.Get("Options/Low");
		offLowNormalHighLabels[2] = ScriptLocalization.Get("Options/Normal");
		offLowNormalHighLabels[3] = ScriptLocalization.Get("Options/High");
		qualityLabels = QualitySettings.names;
	}

	/// <summary>
	/// One label a slider index from first to last, showing the index times step.
	/// </summary>
	private static string[] numberLabels(int first, int last, int step, string suffix)
	{
		string[] labels = new string[last - first + 1];
		for (int i = 0; i < labels.Length; i++)
		{
			labels[i] = ((first + i) * step) + suffix;
		}
		return labels;
	}

	private static string[] fovDegreeLabels()
	{
		string[] labels = new string[Options.fovSteps];
		for (int i = 0; i < labels.Length; i++)
		{
			labels[i] = (Options.fovMinimum + i * Options.fovStep).ToString(System.Globalization.CultureInfo.InvariantCulture) + "°";
		}
		return labels;
	}

	public override void draw(PauseMenu host)
	{
		base.draw(host);
		float y = drawTitle(host, "Options/MenuTitle", "PauseMenu-OptionsTitle");
		if (drawOpenButton(host, audioScreen, "Options/AudioButtonLabel", ref y)
			|| drawOpenButton(host, graphicsScreen, "Options/GraphicsButtonLabel", ref y)
			|| drawOpenButton(host, controllerScreen, "Options/ControllerButtonLabel", ref y))
		{
			return;
		}
		y += FUI.getInstance().buttonHeight * 0.5f;
		if (drawColumnButton("Options/BackButtonLabel", "Options/BackButtonSubLabel", ref y))
		{
			onBackInput(host);
		}
	}
}
