// Stand-in for the engine's Display: the monitors attached; there is the one display.
namespace UnityEngine
{
    public class Display
    {
        public static Display[] displays = { new Display() };
    }
}
