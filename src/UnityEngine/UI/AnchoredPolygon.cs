/*
 * Remaps the base polygon's vertices so each keeps a fixed size near the edge or corner it is
 * anchored to, instead of stretching with the rect. Coordinates are treated as fractions from 0 to
 * 1; an anchored axis is scaled by defaultSize over the rect's width or height, measured from 0
 * for left or top and from 1 for right or bottom, while a centered axis passes through unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI {
	public class AnchoredPolygon : SimplePolygon {
		public List<AnchorType> anchors;
		public int defaultSize = 100;

		protected List<Vector2> anchoredPoints;
		private RectTransform cachedRectTransform;

		public enum AnchorType {
			TOP_LEFT, TOP, TOP_RIGHT,
			LEFT, MIDDLE, RIGHT,
			BOTTOM_LEFT, BOTTOM, BOTTOM_RIGHT
		}

		// Recalculate the point positions based on their anchors
		public override List<Vector2> getPoints() {
			List<Vector2> srcPoints = base.getPoints();
			// The output buffer is sized from the first call's point count and reused afterwards,
			// so callers receive the same list each time.
			if(anchoredPoints == null) {
				anchoredPoints = new List<Vector2>(srcPoints.Count);
				for(int i = 0 ; i < srcPoints.Count ; i++) {
					anchoredPoints.Add(new Vector2());
				}
			}

			if(cachedRectTransform == null) {
				cachedRectTransform = GetComponent<RectTransform>();
			}

			// With defaultSize 100 and a 400-wide rect, widthScale is 0.25, so a TOP_LEFT x of 0.2
			// becomes 0.05.
			float widthScale = (defaultSize * 1.0f) / cachedRectTransform.rect.width;
			float heightScale = (defaultSize * 1.0f) / cachedRectTransform.rect.height;

			for(int i = 0 ; i < srcPoints.Count ; i++) {
				Vector2 pPoint = srcPoints[i];
				Vector2 aPoint = anchoredPoints[i];
				// Vertices beyond the anchors list default to MIDDLE and are returned unchanged.
				AnchorType aType = AnchorType.MIDDLE;
				if(anchors.Count > i) {
					aType = anchors[i];
				}
				switch(aType) {
					default:
						break;
					case AnchorType.TOP_LEFT:
						aPoint.x = widthScale * pPoint.x;
						aPoint.y = heightScale * pPoint.y;
						break;
					case AnchorType.TOP:
						aPoint.x = pPoint.x;
						aPoint.y = heightScale * pPoint.y;
						break;
					case AnchorType.TOP_RIGHT:
						// Mirrors about the right edge: x 0.8 with widthScale 0.25 gives 1 - 0.2 *
						// 0.25 = 0.95.
						aPoint.x = 1 - (1 - pPoint.x) * widthScale;
						aPoint.y = heightScale * pPoint.y;
						break;
					case AnchorType.LEFT:
						aPoint.x = widthScale * pPoint.x;
						aPoint.y = pPoint.y;
						break;
					case AnchorType.MIDDLE:
						aPoint.x = pPoint.x;
						aPoint.y = pPoint.y;
						break;
					case AnchorType.RIGHT:
						aPoint.x = 1 - (1 - pPoint.x) * widthScale;
						aPoint.y = pPoint.y;
						break;
					case AnchorType.BOTTOM_LEFT:
						aPoint.x = widthScale * pPoint.x;
						aPoint.y = 1 - (1 - pPoint.y) * heightScale;
						break;
					case AnchorType.BOTTOM:
						aPoint.x = pPoint.x;
						aPoint.y = 1 - (1 - pPoint.y) * heightScale;
						break;
					case AnchorType.BOTTOM_RIGHT:
						aPoint.x = 1 - (1 - pPoint.x) * widthScale;
						aPoint.y = 1 - (1 - pPoint.y) * heightScale;
						break;
				}
				anchoredPoints[i] = aPoint;
			}
			return anchoredPoints;
		}

	}
}
