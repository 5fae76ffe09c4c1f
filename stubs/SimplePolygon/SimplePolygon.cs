// Stand-in for the UI polygon plug-in's SimplePolygon: a UI graphic filled inside a polygon whose
// points are given in 0..1 units of its rect; derived polygons work their points out otherwise.
using System.Collections.Generic;
using UnityEngine;

public class SimplePolygon : UnityEngine.UI.Graphic
{
    public List<Vector2> points = new List<Vector2>();

    public virtual List<Vector2> getPoints() => points;
}
