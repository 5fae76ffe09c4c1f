using System.Collections;
using UnityEngine;

/// <summary>
/// Takes scrambles for its NPC: the NPC fights on the player's side for the scramble's duration
/// (seconds), then goes back to the team it started on. A new scramble starts the time again.
/// </summary>
public class ScrambleHandler : MonoBehaviour, FL_Events.IScrambleHandler
{
	IEnumerator running;

	public void onScramble(ScrambleEventData data)
	{
		if (running != null)
		{
			StopCoroutine(running);
		}
		running = scramble(GetComponent<NPCController>(), data.duration);
		StartCoroutine(running);
	}

	IEnumerator scramble(NPCController npc, float duration)
	{
		npc.setTeam(NPCController.Team.PLAYER);
		yield return new WaitForSeconds(duration);
		npc.setTeam(npc.startTeam);
	}
}
