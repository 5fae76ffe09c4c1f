// Stand-in for the PigeonCoop trail-effects plug-in: the game's scripts import its namespace
// but use none of its types, so the namespace only has to exist.
namespace PigeonCoopToolkit.Effects.Trails { internal static class NamespaceMarker { } }
