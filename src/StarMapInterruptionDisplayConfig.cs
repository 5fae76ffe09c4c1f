/*
 * Holds inspector-set title font, title padding, text background colours and an audio event name.
 */
using UnityEngine;
using TMPro;

public class StarMapInterruptionDisplayConfig : MonoBehaviour
{
    public TextMeshPro titleFont;
    public float titleBottomPadding;
    public float titleTopPadding = 3;
    public Color flavourTextBackground;
    public Color gameplayTextBackground;
    public string audioEvent;


}
