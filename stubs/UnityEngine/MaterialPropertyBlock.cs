// Stand-in for the engine's MaterialPropertyBlock: shader property values by name (or by the number
// Shader.PropertyToID gives the name), held as set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        internal Dictionary<int, object> values = new Dictionary<int, object>();

        public void SetColor(string name, Color value) => values[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => values[nameID] = value;
        public void SetFloat(string name, float value) => values[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => values[nameID] = value;
        public void SetTexture(string name, Texture value) => values[Shader.PropertyToID(name)] = value;
        public void SetVector(string name, Vector4 value) => values[Shader.PropertyToID(name)] = value;

        /// The values as they are now (a draw keeps the block's values of its moment).
        internal MaterialPropertyBlock Snapshot() => new MaterialPropertyBlock { values = new Dictionary<int, object>(values) };
    }
}
