// Stand-in for the engine's Dropdown.
namespace UnityEngine.UI
{
    public class Dropdown : UnityEngine.UI.Selectable
    {
        public class OptionData { }
    }
}
