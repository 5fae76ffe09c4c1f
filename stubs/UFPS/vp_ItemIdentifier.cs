// Stand-in for the FPS framework's item identifier: names the item type an object (a weapon, a
// pickup) stands for.
using UnityEngine;

public class vp_ItemIdentifier : MonoBehaviour
{
    public vp_ItemType Type;
    public vp_ItemType GetItemType() => Type;
}
