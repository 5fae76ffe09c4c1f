using UnityEngine;

/// <summary>
/// Something on the star map (the campaign, a location, an entity) that can stop the map's turn to
/// show an event panel: the map asks whether it wants to interrupt in the current state, shows its
/// title, text, effect, image and audio with its display settings, and tells it when the player has
/// dismissed the panel.
/// </summary>
public interface IStarMapInterruption
{
	bool wantsToInterruptStarMap(StarMap.State state);

	void onStarMapInterruptionFinished();

	string getStarMapInterruptionTitle();

	StarMapInterruptionDisplayConfig getStarMapInterruptionDisplayConfig();

	Texture getStarMapInterruptionImage();

	string getStarMapInterruptionText();

	string getStarMapInterruptionEffectText();

	string getStarMapInterruptionAudioEvent();
}
