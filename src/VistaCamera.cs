/*
 * Makes this camera follow the player's first-person camera just before culling, copying its field
 * of view scaled by fovScale.
 */
using UnityEngine;

public class VistaCamera : MonoBehaviour
{
	public Vector3 rotationOffset;

	protected Camera vistaCamera;
	protected FL_FPCamera playerCamera;
	protected Transform playerCameraTransform;
	public float fovScale = 1.0f;

	public void Start()
	{
		vistaCamera = GetComponent<Camera>();
		GameObject playerObj = PlayerPersistence.instance.gameObject;
		playerCamera = playerObj.GetComponentInChildren<FL_FPCamera>();
		playerCameraTransform = playerCamera.transform;
	}

	public void OnPreCull()
	{
		vistaCamera.fieldOfView = playerCamera.Camera.fieldOfView * fovScale;
		Quaternion globalVistaCamRotation = Quaternion.Euler(rotationOffset);
		// The offset is on the left of the product, so it rotates in world space rather than in
		// the player camera's local space.
		transform.rotation = globalVistaCamRotation * playerCameraTransform.rotation;
	}
}
