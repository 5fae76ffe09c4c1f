// Stand-in for the engine's TextAnchor: where a text sits in its box.
namespace UnityEngine
{
    public enum TextAnchor { MiddleCenter, MiddleLeft, UpperLeft }
}
