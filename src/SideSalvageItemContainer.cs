/*
 * A debrief side panel that sorts its salvage items by unit name and places them in a row. A
 * titled panel draws its localized title and packs the icons near its middle; an untitled one
 * spreads them evenly near the bottom and labels each icon once it has arrived and before it is
 * processed. x is treated as the panel's horizontal centre.
 */
using UnityEngine;
using System.Collections;

public class SideSalvageItemContainer : SalvageItemContainer
{
    private string title;
    private float itemTitleWidth;

    public SideSalvageItemContainer(float x, float y, Color color, float width, float height, string title) : base(x, y, color, width, height)
    {
        this.title = title;
        if (this.title != null)
        {
            // Turns "SCRAP" into "Scrap"; that form is used in the localization key and the
            // element id.
            this.title = this.title.ToUpper().Substring(0, 1) + this.title.ToLower().Substring(1);
        }
    }

    public override void draw()
    {
        DebriefV2 manager = DebriefV2.instance;

        FUI.draw9Slice(manager.sideContainerBackground, x, y, color, width, height, 0f);

        if (title != null)
        {
            FUI.drawString(manager.regularFont, I2.Loc.ScriptLocalization.Get("Debrief/Container Title " + title), "debrief-container-" + title,
                x + manager.sideContainerTitleOffset.x, y + manager.sideContainerTitleOffset.y, width, height);
        }
        else
        {
            for (int i = 0; i < items.Count; ++i)
            {
                SalvageItem item = items[i];

                // The label appears only between arrival and the start of processing.
                if (item.arrival >= 1f && item.getProcessProgress() == 0f)
                {
                    FUI.drawString(manager.emphasisFont, item.unit.singularName + "!", "debrief-container-item-" + i,
                        item.x + manager.itemLabelXOffset, item.y + manager.itemLabelDrop, itemTitleWidth, height,
                        null, TMPro.TextAlignmentOptions.Center);
                }
            }
        }
    }

    public int SortForRecycling(SalvageItem item1, SalvageItem item2)
    {
        return item1.unit.name.CompareTo(item2.unit.name);
    }

    public override void layoutForItems()
    {
        // Sorting by unit name puts items of the same unit next to each other.
        items.Sort(new System.Comparison<SalvageItem>(SortForRecycling));

        if (title != null)
        {
            // Stack the icons horizontally, near the vertical center of the container.
            DebriefV2 manager = DebriefV2.instance;
            float increment = manager.sideContainerInnerSpacing;
            
            if (items.Count > 1)
            {
                // With width 300, margin 20, five items and spacing 80, increment becomes min(80,
                // 260 / 4) = 65, so the row fits inside the margins.
                increment = Mathf.Min(increment, (width - manager.sideContainerInnerMargin * 2f) / (items.Count - 1));
            }

            float xOff = x - width * 0.5f + manager.sideContainerInnerMargin;

            for (int i = 0; i < items.Count; ++i)
            {
                SalvageItem item = items[i];

                item.setPosition(xOff + increment * i, y + manager.sideContainerTitledInnerDrop);
            }
        }
        else
        {
            // Evenly space the icons horizontally across the container, near the bottom.
            DebriefV2 manager = DebriefV2.instance;
            float increment = x - width * 0.5f;
            // With width 300, three items and spacing 60, xGap is (300 - 180) / 4 = 30, so the
            // centres sit 60, 150 and 240 from the left edge.
            float xGap = (width - items.Count * manager.sideContainerInnerSpacing) / (items.Count + 1f);

            for (int i = 0; i < items.Count; ++i)
            {
                SalvageItem item = items[i];

                item.setPosition(increment + xGap * (i + 1) + manager.sideContainerInnerSpacing * (i + 0.5f), y + manager.sideContainerInnerDrop);
            }

            // Each label spans one gap plus one icon slot, so neighbouring centred labels do not
            // overlap.
            itemTitleWidth = xGap + manager.sideContainerInnerSpacing;
        }
    }
}
