// The namespace of the game's sound-engine helpers. The star map and the debrief import it; the
// helpers they use (WiseGlobal, WiseMusic) are global, so it only has to exist for the directive.
namespace Wise
{
}
