// The namespace of the game's UI code. The debrief imports it; nothing it uses lives there, so it
// only has to exist for the directive.
namespace Code.UI
{
}
