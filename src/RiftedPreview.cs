using UnityEngine;

/// <summary>
/// Optional per-NPC sprite shown in the rifter's placement preview.
/// </summary>
public class RiftedPreview : MonoBehaviour
{
    public Sprite sprite; // Sprite to use during teleport preview
}
