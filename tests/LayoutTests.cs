using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LayoutTests
{
    [Fact]
    public void J99_TheClonesPhotoPanelEnvelopesItsStripAtTheCappedRatioAndItsCornersKeepTheirSize()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            StartMenuHelpers.Open(game, "character");
            RectTransform strip = GameObject.Find("PhotoStrip").GetComponent<RectTransform>();
            RectTransform panel = Object.FindObjectOfType<CappedAspectRatioFitter>().GetComponent<RectTransform>();

            // The page's canvas was scaled to the screen once it opened, and the panel refitted: the
            // strip is wider than 16:9, so enveloping it would size by width; the cap pins the width
            // to the strip's height at 16:9, and the height keeps the panel's 16:9 ratio.
            float side = strip.rect.height * 16f / 9f;
            Assert.True(strip.rect.width > side);
            Assert.Equal(side, panel.rect.width, 2);
            Assert.Equal(16f / 9f, panel.rect.width / panel.rect.height, 3);

            // The outline has the panel's shape, whose corner points keep 20 units from their edges
            // (a fifth of the 100-unit size they were drawn at), whatever the panel's size. On the
            // 16:9 screen the detail column keeps its whole width.
            List<Vector2> points = Object.FindObjectOfType<ClonePolygon>().getPoints();
            Assert.Equal(20f / side, points[0].x, 4);
            Assert.Equal(20f / panel.rect.height, points[0].y, 4);
            Assert.Equal(1f - 20f / side, points[2].x, 4);
            Assert.Equal(1f - 20f / panel.rect.height, points[2].y, 4);
            Assert.Equal(1f, Object.FindObjectOfType<AspectRatioWidthScaler>().transform.localScale.x);
        }
    }
}
