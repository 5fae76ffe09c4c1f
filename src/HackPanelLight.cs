/*
 * Swaps its own renderer between three materials. Assigning .material gives this renderer its own
 * instance, unlike HackPanel's sharedMaterial assignment.
 */
using UnityEngine;

public class HackPanelLight : MonoBehaviour {
    public Material unhackedMaterial;
    public Material hackedMaterial;
    public Material hackingMaterial;
    MeshRenderer meshRenderer;

    protected void Awake() {
        meshRenderer = GetComponent<MeshRenderer>();
    }

    public void setHacked() {
        meshRenderer.material = hackedMaterial;
    }
    public void setUnhacked() {
        meshRenderer.material = unhackedMaterial;
    }   
    public void setHacking() {
        meshRenderer.material = hackingMaterial;
    }

}
