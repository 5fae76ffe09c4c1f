using UnityEngine;

/// <summary>
/// The player's fog: setFog fades the scene's fog density to a module's value over fadeTime seconds.
/// </summary>
public class FogController : MonoBehaviour
{
    public float fadeTime = 1f;

    float fromDensity;
    float toDensity;
    float fadeStart = -1f;

    public void setFog(float density)
    {
        RenderSettings.fog = true;
        fromDensity = RenderSettings.fogDensity;
        toDensity = density;
        fadeStart = Time.time;
        if (fadeTime <= 0f) apply(1f);
    }

    void Update()
    {
        if (fadeStart >= 0f) apply((Time.time - fadeStart) / fadeTime);
    }

    void apply(float progress)
    {
        progress = Mathf.Clamp01(progress);
        RenderSettings.fogDensity = Mathf.Lerp(fromDensity, toDensity, progress);
        if (progress >= 1f) fadeStart = -1f;
    }
}
