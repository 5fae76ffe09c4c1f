// Stand-in for the SWS waypoint-movement plug-in: the game's scripts import its namespace
// but use none of its types, so the namespace only has to exist.
namespace SWS { internal static class NamespaceMarker { } }
