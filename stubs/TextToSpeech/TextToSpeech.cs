// Stand-in for the cloud text-to-speech plug-in's examples: the game's scripts import its namespace
// but use none of its types, so the namespace only has to exist.
namespace FrostweepGames.Plugins.GoogleCloud.TextToSpeech.Examples { internal static class NamespaceMarker { } }
