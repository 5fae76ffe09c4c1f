// Stand-in for the engine's MaterialPropertyBlock: shader property values by name, held as set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        internal Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetColor(string name, Color value) => values[name] = value;
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetTexture(string name, Texture value) => values[name] = value;
        public void SetVector(string name, Vector4 value) => values[name] = value;

        /// The values as they are now (a draw keeps the block's values of its moment).
        internal MaterialPropertyBlock Snapshot() => new MaterialPropertyBlock { values = new Dictionary<string, object>(values) };
    }
}
