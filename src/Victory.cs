using UnityEngine;
using UnityEngine.UI;

public class Victory : MonoBehaviour
{
	/// <summary>
	/// Shows the number of clone respawns in the victory label.
	/// </summary>
	private void Start()
	{
		var text = GetComponent<Text>();
		if ( text != null )
		{
			text.text = "Victory!\n\nClone Generation: " + Campaign.instance.respawns;
		}
	}
}
