using UnityEngine;

/// <summary>
/// The camera that draws the first-person weapon over the world. The developer console's
/// weapon toggle (hideCheat) stops it drawing, for clean screenshots.
/// </summary>
[RequireComponent(typeof(Camera))]
public class DrawManualCamera : MonoBehaviour
{
	public static bool hideCheat;

	private Camera manualCamera;

	void Awake()
	{
		manualCamera = GetComponent<Camera>();
	}

	void LateUpdate()
	{
		manualCamera.enabled = !hideCheat;
	}
}
