/*
 * When destroyed, the point removes itself from its parent shape, then clears that reference.
 */
using UnityEngine;

namespace TORVATRA
{
	[System.Serializable]
	[ExecuteInEditMode]
	public class DMMapPoint : MonoBehaviour
	{
		[HideInInspector]
		public DMMapShape parentShape;

		public void OnDestroy()
		{
			parentShape.RemovePoint(this);
			parentShape = null;
		}

	}
}
