using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LayoutTests
{
    [Fact]
    public void J99_CappedFitterEnvelopesItsParentAndPolygonsFollowTheRect()
    {
        using (var game = new GameBoot())
        {
            RectTransform panel = null, fitted = null;
            AnchoredPolygon polygon = null;
            ClonePolygon clone = null;
            game.Build(() =>
            {
                var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
                panel = new GameObject("Panel", typeof(RectTransform)).GetComponent<RectTransform>();
                panel.SetParent(canvas.transform, false);
                panel.sizeDelta = new Vector2(1000f, 400f);
                var go = new GameObject("Fitted", typeof(RectTransform));
                go.transform.SetParent(panel, false);
                var fitter = go.AddComponent<CappedAspectRatioFitter>();
                fitter.aspectRatio = 16f / 9f;
                fitter.aspectMode = CappedAspectRatioFitter.AspectMode.EnvelopeParent;
                polygon = go.AddComponent<AnchoredPolygon>();
                polygon.points = new List<Vector2> { new Vector2(0.2f, 0.2f), new Vector2(0.8f, 0.8f) };
                polygon.anchors = new List<AnchoredPolygon.AnchorType> { AnchoredPolygon.AnchorType.TOP_LEFT, AnchoredPolygon.AnchorType.BOTTOM_RIGHT };
                clone = new GameObject("Clone", typeof(RectTransform)).AddComponent<ClonePolygon>();
                clone.source = polygon;
                fitted = go.GetComponent<RectTransform>();
            });
            game.Host.Frames(1);

            // Enveloping a parent wider than 16:9 would size by width; the cap pins both sides to 400 * 16/9.
            Assert.Equal(400f * 16f / 9f, fitted.rect.width, 2);
            Assert.Equal(400f * 16f / 9f, fitted.rect.height, 2);

            // Resizing the parent refits the child: an 800x600 parent is narrower than 16:9, so the
            // height fills it and the width follows at 16:9.
            panel.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 800f);
            panel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 600f);
            float width = 600f * 16f / 9f;
            Assert.Equal(width, fitted.rect.width, 2);
            Assert.Equal(600f, fitted.rect.height, 2);

            // Anchored points keep their 100-unit offsets from their edges in the new rect.
            List<Vector2> points = clone.getPoints();
            Assert.Equal(0.2f * 100f / width, points[0].x, 4);
            Assert.Equal(0.2f * 100f / 600f, points[0].y, 4);
            Assert.Equal(1f - 0.2f * 100f / width, points[1].x, 4);
            Assert.Equal(1f - 0.2f * 100f / 600f, points[1].y, 4);
        }
    }
}
