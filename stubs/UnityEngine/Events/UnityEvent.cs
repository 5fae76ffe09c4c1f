// Stand-in for the engine's UnityEvent.
namespace UnityEngine.Events
{
    public class UnityEvent<T0> { }
}
