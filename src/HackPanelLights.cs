/*
 * Stores public float and int settings only; it has no behaviour.
 */
using UnityEngine;

public class HackPanelLights : MonoBehaviour {
    public float minX;
    public float yOffset;
    public float minZ;

    public float xDelta;
    public float zDelta;
    public int rows;
    public int columns;
    
}
