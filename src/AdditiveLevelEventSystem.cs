/*
 * Keeps an extra EventSystem from registering while another is already current.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AdditiveLevelEventSystem : EventSystem {
	protected override void OnEnable() {
		if(EventSystem.current == null) {
			base.OnEnable();
		}
	}
}
