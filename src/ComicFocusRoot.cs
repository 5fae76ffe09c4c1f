/*
 * When the pointer enters, claims focus from the master PageManager. setFocus hides the
 * desaturator objects while focused and shows them otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class ComicFocusRoot : MonoBehaviour, IPointerEnterHandler {
	public List<GameObject> desaturators;

	public void OnPointerEnter(PointerEventData eventData) {
		PageManager.master.claimFocus(this);
	}

	public void setFocus(bool hasFocus) {
		foreach (GameObject desat in this.desaturators) {
			desat.SetActive(!hasFocus);
		}
	}
}
