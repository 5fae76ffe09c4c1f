/*
 * Each MakeRoom call funnels into setMode, which rescales the room's ordinary lights from the
 * intensity each had when first touched, and turns the emergency lights on only for RED. It then
 * puts one shared material on every renderer under the linked meshes and pushes the same mode on
 * to the linked volumes. The light list is filled once, lazily, and meshes only change after
 * InitLightMeshMaterials has supplied a material set. The flicker sound needs both the flag and a
 * real change of mode.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A room's lighting as ShipLightingManager switches it: normal, dark (lights dimmed), super dark
/// (lights off), red (only the emergency lights) or full bright. The room's lights change intensity,
/// the light meshes linked to it take the matching material, and linked volumes follow it. A flicker
/// change plays the manager's flicker sound when the player is near.
/// </summary>
public class AmbientLightVolume : MonoBehaviour
{
    /// <summary>
    /// NONE is the default value of mode, so the very first setMode on a volume always counts as a
    /// change for the flicker check.
    /// </summary>
    public enum Mode { NONE, NORMAL, DARK, SUPER_DARK, RED, FULL_BRIGHT }

    public bool isCrawlspace;
    public bool isEntry;
    public List<AmbientLightVolume> LinkedLightVolumes = new List<AmbientLightVolume>();
    public List<InstantiateRandomPrefab> LinkedMeshes = new List<InstantiateRandomPrefab>();
    public List<Light> lights = new List<Light>();
    public List<Light> emergencyLights = new List<Light>();
    public float darkIntensity = 0.25f;
    public float fullBrightIntensity = 2f;

    public Mode mode { get; private set; }

    ShipLightingLightMeshMaterials meshMaterials;
    /// <summary>
    /// Holds each light's intensity from the first time setMode saw it, so modes scale that base
    /// instead of compounding. For example, a light at 4 goes to 1 in DARK (0.25) and back to 4 in
    /// NORMAL, not to 1.
    /// </summary>
    readonly Dictionary<Light, float> ownIntensity = new Dictionary<Light, float>();
    bool lightsFound;
    bool applying;

    public void InitLightMeshMaterials(ShipLightingLightMeshMaterials materials)
    {
        meshMaterials = materials;
    }

    public void MakeRoomNormal(bool flicker = false) { setMode(Mode.NORMAL, flicker); }
    public void MakeRoomDark(bool flicker = false) { setMode(Mode.DARK, flicker); }
    public void MakeRoomSuperDark() { setMode(Mode.SUPER_DARK, false); }
    public void MakeRoomRed() { setMode(Mode.RED, false); }
    public void MakeRoomFullBright() { setMode(Mode.FULL_BRIGHT, false); }

    void setMode(Mode newMode, bool flicker)
    {
        Mode oldMode = mode;
        mode = newMode;
        findLights();

        // NORMAL gives 1, DARK gives darkIntensity and FULL_BRIGHT gives fullBrightIntensity;
        // SUPER_DARK, RED and NONE give 0, which switches the ordinary lights off.
        float share = newMode == Mode.NORMAL ? 1f : newMode == Mode.DARK ? darkIntensity : newMode == Mode.FULL_BRIGHT ? fullBrightIntensity : 0f;
        foreach (Light light in lights)
        {
            if (light == null) continue;
            if (!ownIntensity.ContainsKey(light)) ownIntensity[light] = light.intensity;
            light.intensity = ownIntensity[light] * share;
            // A zero share disables the light outright rather than leaving it enabled at intensity
            // 0.
            light.enabled = share > 0f;
        }
        foreach (Light light in emergencyLights)
        {
            if (light != null) light.enabled = newMode == Mode.RED;
        }

        Material material = meshMaterial(newMode);
        if (material != null)
        {
            foreach (InstantiateRandomPrefab mesh in LinkedMeshes)
            {
                if (mesh == null) continue;
                foreach (Renderer renderer in mesh.GetComponentsInChildren<Renderer>())
                {
                    renderer.sharedMaterial = material;
                }
            }
        }

        // Volumes linked both ways would pass a change back and forth; one already applying is skipped.
        applying = true;
        foreach (AmbientLightVolume linked in LinkedLightVolumes)
        {
            // The caller's applying flag is still true here, so a chain such as A to B to A stops
            // at A, while B still passes the change on to its own other links.
            if (linked != null && !linked.applying) linked.setMode(newMode, flicker);
        }
        applying = false;

        // When reached through a link, this compares the linked volume's own previous mode, so
        // only volumes that actually changed play the sound.
        if (flicker && oldMode != newMode) playFlickerAudio(newMode == Mode.NORMAL);
    }

    void findLights()
    {
        if (lightsFound) return;
        lightsFound = true;
        // A list already filled in the inspector is kept as it is. Otherwise child lights are
        // gathered once, leaving out any already listed as emergency lights, so emergencyLights
        // must be filled before the first mode change.
        if (lights.Count > 0) return;
        foreach (Light light in GetComponentsInChildren<Light>())
        {
            if (!emergencyLights.Contains(light)) lights.Add(light);
        }
    }

    /// <summary>
    /// NORMAL and FULL_BRIGHT share the On material, while SUPER_DARK and NONE fall to Off. A null
    /// result, when no materials were given, leaves the meshes untouched.
    /// </summary>
    Material meshMaterial(Mode forMode)
    {
        if (meshMaterials == null) return null;
        switch (forMode)
        {
        case Mode.NORMAL:
        case Mode.FULL_BRIGHT:
            return meshMaterials.On;
        case Mode.DARK:
            return meshMaterials.Dim;
        case Mode.RED:
            return meshMaterials.Emergecy;
        default:
            return meshMaterials.Off;
        }
    }

    void playFlickerAudio(bool on)
    {
        ShipLightingManager manager = ShipLightingManager.instance;
        if (manager == null || PlayerPersistence.instance == null) return;
        string audioEvent = on ? manager.flickerOnAudio : manager.flickerOffAudio;
        if (string.IsNullOrEmpty(audioEvent)) return;
        // Uses straight 3D distance from the player to this volume's own transform, not to the
        // nearest light.
        if (Vector3.Distance(PlayerPersistence.instance.transform.position, transform.position) > manager.maxFlickerAudioDistance) return;
        AkSoundEngine.PostEvent(audioEvent, gameObject);
    }
}
