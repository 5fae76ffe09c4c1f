/*
 * Click handler that asks the shared Campaign instance to start a mission.
 */
using UnityEngine;

public class StartMissionButton : MonoBehaviour
{
	public void onClick()
	{
		Campaign.instance.startMission();
	}
}
