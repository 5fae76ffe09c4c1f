/*
 * Lets keys step the attached light's intensity (Minus, Equals) and the scene's ambient intensity
 * (brackets) at runtime. Start records both starting values, and Update scales each by the square
 * of its step index over ten. Indices stop at zero but have no upper limit.
 */
using UnityEngine;

public class DebugLightControl : MonoBehaviour {

	public float defaultIntensity;
	public Light lightComponent;
	public float ambientDefaultIntensity;
	public int intensityIndex = 10;
	public int ambientIntensityIndex = 10;


	// Use this for initialization
	void Start () {

		lightComponent = GetComponent<Light> ();
		if (lightComponent != null) {
			defaultIntensity = lightComponent.intensity;
		}
		ambientDefaultIntensity = RenderSettings.ambientIntensity;
	}
	
	// Update is called once per frame
	void Update () {
	
		// With no Light on this object, only the ambient keys act.
		if (lightComponent) {
			int lastIntensityIndex = intensityIndex;

			if (Input.GetKeyDown (KeyCode.Minus)) {
				intensityIndex = Mathf.Max (intensityIndex - 1, 0);
			}

			if (Input.GetKeyDown (KeyCode.Equals)) {
				intensityIndex = intensityIndex + 1;
			}

			if (intensityIndex != lastIntensityIndex) {
				// Squared scaling: index 5 gives 0.25 times default, index 10 restores it and
				// index 20 quadruples it.
				lightComponent.intensity = Mathf.Pow (((float)intensityIndex) / 10.0f, 2) * defaultIntensity;
			}
		}

		int lastAmbientIntensityIndex = ambientIntensityIndex;

		if (Input.GetKeyDown (KeyCode.LeftBracket)) {
			ambientIntensityIndex = Mathf.Max (ambientIntensityIndex - 1, 0);
		}
		
		if (Input.GetKeyDown (KeyCode.RightBracket)) {
			ambientIntensityIndex = ambientIntensityIndex + 1;
		}
		if (lastAmbientIntensityIndex != ambientIntensityIndex)
			RenderSettings.ambientIntensity = Mathf.Pow (((float)ambientIntensityIndex) / 10.0f, 2) * ambientDefaultIntensity;
	}
}
