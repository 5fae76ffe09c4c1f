/*
 * Marks an object's surface type, its ID, and whether decals or mines may attach.
 */
using UnityEngine;

public class FL_SurfaceIdentifier : MonoBehaviour {

    public FL_SurfaceType SurfaceType;
    public int SurfaceID;
    public bool AllowDecals = true;
    public bool canAttachMines = true;
}
