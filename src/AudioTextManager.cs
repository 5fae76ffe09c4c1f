using UnityEngine;

/// <summary>
/// The player's audio-text component: PlayerPersistence hands it out (audioTextManager) and the
/// player object carries it; nothing in the game's scripts asks anything more of it.
/// </summary>
public class AudioTextManager : MonoBehaviour
{
}
