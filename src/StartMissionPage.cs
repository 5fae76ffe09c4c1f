/*
 * Page that starts a mission once scrolled to, after base scroll handling.
 */
using UnityEngine;

public class StartMissionPage : PageManager
{
	public override void onScrolledTo()
	{
		base.onScrolledTo();
		Campaign.instance.startMission();
	}
}
