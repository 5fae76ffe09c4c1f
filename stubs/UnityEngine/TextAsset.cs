// Stand-in for the engine's TextAsset: a file's contents, read as bytes.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] bytes) { data = (byte[])bytes.Clone(); }

        public byte[] bytes => (byte[])data.Clone();
    }
}
