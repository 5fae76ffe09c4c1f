/*
 * Holds the name, status and component texts of one debrief row.
 */
using UnityEngine.UI;

public class LootEntry : global::UnityEngine.MonoBehaviour
{
	public Text typeText;
	public Text countText;
	public Text totalText;
}
