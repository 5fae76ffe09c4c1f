// Stand-in for the engine's Cursor.
namespace UnityEngine
{
    public class Cursor { }
}
