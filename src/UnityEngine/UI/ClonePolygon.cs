/*
 * Borrows another SimplePolygon's shape. getPoints returns the source's points, or null when no
 * source is set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.UI
{
public class ClonePolygon : SimplePolygon {
	public SimplePolygon source;

	public override List<Vector2> getPoints() {
		if (this.source != null) {
			return this.source.getPoints();
		} else {
			return null;
		}
	}
}
}
