// Stand-in for the engine's AudioClip: a named sound asset; no samples are held.
namespace UnityEngine
{
    public class AudioClip : Object { }
}
