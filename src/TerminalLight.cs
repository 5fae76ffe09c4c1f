/*
 * Swaps this object's mesh material between the default and disabled materials on request.
 */
using UnityEngine;
using static FL_Events;

public class TerminalLight : MonoBehaviour {

	public Material defaultMaterial;
	public Material disabedMaterial;


	public void Disable () {
		GetComponent<MeshRenderer>().material = disabedMaterial;
	}


	public void Enable () {
		GetComponent<MeshRenderer>().material = defaultMaterial;
	}
}
