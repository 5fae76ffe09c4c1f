/*
 * Jumps every state of an animation to its end and freezes it there.
 */
using UnityEngine;

public static class AnimationExtensions {
	public static void seekToEndAndStop(this Animation animation) {
		foreach (AnimationState state in animation) {
			state.normalizedTime = 1;
			state.speed = 0;
		}
	}
}
