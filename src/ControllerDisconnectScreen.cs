using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ControllerDisconnectScreen : PauseMenuScreen
{
	[SerializeField] private TextMeshPro m_warningFont;
	[SerializeField] private Color m_buttonColor;

	public override void draw(PauseMenu host)
	{
		base.draw(host);
		string buttonTitle = "PauseMenu/ContinueGame";
		string warningTitle = "Controller Disconnected.";

		// Technically we want to have relative positions to the non fullscreen portion to get a good position with letterboxing
		FUI.setProjection(1.0f, 1.0f, 0.0f, 0.0f, false, false);

		// these are output values for positioning the different items on the screen
		float left = FUI.width * 0.25f;
		// The warning box spans the middle half of the width and the top half of the height, e.g.
		// width 1920 gives 480 to 1440.
		float right = FUI.width - left;
		float top = 0.0f;
		float bottom = FUI.height * 0.5f;
		// draw a background rect
		FUI.drawColor(new Color(0.0f, 0.0f, 0.0f, 242.0f/255.0f), FUI.width * 0.5f, FUI.height * 0.5f, FUI.width, FUI.height);


		FUI.drawString(m_warningFont, warningTitle, "ControllerDisconnected", (left + right) * 0.5f, (top + bottom) * 0.5f, right - left, bottom - top);
		
		float buttonLeft = FUI.width * 0.5f;
		float buttonTop = 700;
	
		if(FUI.drawButton(buttonTitle, "", buttonLeft, buttonTop, 0.5f, 0.5f, m_buttonColor))
		{
			// continue button clicked
			ControllerWatcher.Instance.Reconnect();
			// The watcher flag is already cleared here, so WantsPause reports false once the
			// screen closes.
			onBackInput(host);
		}
	}

	public override void onBackInput(PauseMenu host)
	{
		base.onBackInput(host);
	}
}
