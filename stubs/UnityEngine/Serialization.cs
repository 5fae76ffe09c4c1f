// Stand-in for the engine's UnityEngine.Serialization namespace: the game's scripts import it but
// use none of its types, so the namespace only has to exist.
namespace UnityEngine.Serialization { internal static class NamespaceMarker { } }
