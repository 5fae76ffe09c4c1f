/*
 * Holds two UI Text references, one for a type label and one for a count label.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoodieEntry : MonoBehaviour
{
	public Text typeText;
	public Text countText;
}
