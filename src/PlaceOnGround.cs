using UnityEngine;

//snaps gameobject to ground
//useful for positioning gameobjects quickly
public class PlaceOnGround : MonoBehaviour {

	// Use this for initialization
	void Start () {
		RaycastHit hit;
		// Lifts the object by its pivot's height above its collider's bottom so the bottom rests on the hit point;
		// without a collider the pivot sits on the hit point.
		if (Physics.Raycast(transform.position, Vector3.down, out hit, Mathf.Infinity, FL_Layer.Mask.SolidObjects)) {
			//assume pivot is roughly at the bottom center of mesh and then set y pos so the bottom is right at the contact point with a flat surface
			
			Collider col = GetComponent<Collider>();
			
			float halfWidth = 0.0f;
			
			if(col != null) {
				halfWidth = transform.position.y - col.bounds.min.y;
			}
			
			transform.position = new Vector3(transform.position.x, hit.point.y + halfWidth, transform.position.z);
		}
	}
}
