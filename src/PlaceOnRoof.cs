using UnityEngine;

//again useful for positioning gameobjects quickly
public class PlaceOnRoof : MonoBehaviour {

	// Use this for initialization
	void Start () {
		RaycastHit hit;
		// Moves the pivot onto the first solid surface above; no offset is applied for the
		// object's size.
		if (Physics.Raycast(transform.position, Vector3.up, out hit, Mathf.Infinity, FL_Layer.Mask.SolidObjects)) {
			transform.position = new Vector3(transform.position.x, hit.point.y, transform.position.z);
		}
	}
}
