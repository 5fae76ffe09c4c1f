// Stand-in for the engine's Material: holds named float properties (set by the start's builders).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        // Replaced rather than changed, so that a copied material keeps its own values.
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        internal void SetFloat(string name, float value) => floats = new Dictionary<string, float>(floats) { [name] = value };
        public void CopyPropertiesFromMaterial(Material mat) => floats = new Dictionary<string, float>(mat.floats);
    }
}
