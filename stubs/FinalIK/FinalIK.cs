// Stand-in for the FinalIK inverse-kinematics plug-in: the game's scripts import its namespace
// but use none of its types, so the namespace only has to exist.
namespace RootMotion.FinalIK { internal static class NamespaceMarker { } }
