/*
 * Clears this object's trail every time it is enabled, dropping stale points.
 */
using UnityEngine;

public class ClearTrailRenderer : MonoBehaviour {
	void OnEnable() {
		var trail = GetComponent<TrailRenderer>();
		if (trail != null) {
			trail.Clear();
		}
	}
}
