// Stand-in for the minimap asset's shape: a polygon of points drawn on the map at its layer. The
// asset's point class ships with the game's scripts (src/TORVATRA), so points are held as components.
using System.Collections.Generic;
using UnityEngine;

namespace TORVATRA
{
    public class DMMapShape : MonoBehaviour
    {
        public int layer;
        public List<Component> points = new List<Component>();

        public void RemovePoint(Component point) => points.Remove(point);
    }
}
