/*
 * Lays out and labels salvaged parts in the debrief junk panel. layoutForItems sorts the inherited
 * items by how many components each part breaks into, then groups runs of the same unit into
 * buckets. It then wraps the buckets into lines, fits each group's spacing to the content width,
 * and positions every item. draw paints the panel background and labels each bucket whose first
 * item has arrived and has not started processing. Nothing is labelled until layoutForItems has
 * filled the buckets.
 */
using UnityEngine;
using System.Collections.Generic;

public class JunkSalvageItemContainer : SalvageItemContainer {
    private List<ItemBucket> itemBuckets;
    private float contentsLeft;
    private float contentsRight;
    private float contentsTop;
    private float contentsBottom;

    public JunkSalvageItemContainer(float x, float y, Color color, float width, float height, float contentsLeft, float contentsRight, float contentsTop, float contentsBottom) : base(x, y, color, width, height) {
        this.itemBuckets = new List<ItemBucket>();
        this.contentsLeft = contentsLeft;
        this.contentsRight = contentsRight;
        this.contentsTop = contentsTop;
        this.contentsBottom = contentsBottom;
    }

    public override void draw() {
        DebriefV2 debrief = DebriefV2.instance;
        FUI.drawTexture(debrief.mainBackground, this.x, this.y, debrief.mainBackgroundColor);

        for (int i = 0; i < this.itemBuckets.Count; i++) {
            ItemBucket bucket = this.itemBuckets[i];
            if (bucket.items[0].arrival >= 1 && bucket.items[0].getProcessProgress() == 0) {
                FUI.drawString(
                    debrief.regularFont,
                    bucket.items.Count > 1 ? bucket.unit.pluralName : bucket.unit.singularName,
                    "debrief-junk-container-item-" + bucket.unit.name,
                    bucket.x, bucket.y + debrief.itemGroupLabelDrop,
                    this.width, this.height);
            }
        }
    }

    /// <summary>
    /// Every item's unit must be a PartItem, since the casts are used without checks. Parts with
    /// more components in total sort first, so a part with counts 2 and 3 (total 5) goes before one
    /// totalling 4. Ties sort by singular name.
    /// </summary>
    public int SortForRecycling(SalvageItem item1, SalvageItem item2) {
        PartItem part1 = item1.unit as PartItem;
        PartItem part2 = item2.unit as PartItem;
        int amount1 = 0;
        for (int i = 0; i < part1.destructComponents.Length; i++) {
            amount1 += part1.destructComponents[i].count;
        }
        int amount2 = 0;
        for (int i = 0; i < part2.destructComponents.Length; i++) {
            amount2 += part2.destructComponents[i].count;
        }
        if (amount1 > amount2) return -1;
        if (amount1 < amount2) return 1;
        
        return part1.singularName.CompareTo(part2.singularName);
    }

    public override void layoutForItems() {
        DebriefV2 debrief = DebriefV2.instance;
        // Sorts the shared items list in place.
        this.items.Sort(SortForRecycling);
        ItemBucket bucket = null;
        for (int i = 0; i < this.items.Count; i++) {
            SalvageItem spawnItem = this.items[i];
            // A new bucket starts whenever the unit changes from the previous item.
            if (bucket == null || spawnItem.unit != bucket.unit) {
                bucket = new ItemBucket(spawnItem.unit);
                this.itemBuckets.Add(bucket);
            }

            bucket.items.Add(spawnItem);
        }

        List<List<ItemBucket>> lines = new List<List<ItemBucket>>();
        float contentSpace = this.contentsRight - this.contentsLeft;
        float runningLineWidth = 0;
        for (int i = 0; i < this.itemBuckets.Count; i++) {
            ItemBucket bucket1 = this.itemBuckets[i];
            float groupWidth = (bucket1.items.Count - 1) * debrief.junkGroupSpacing;
            // A line is opened when the running width plus this group would exceed the content
            // width. The first bucket always opens a line.
            if (lines.Count == 0 || runningLineWidth + groupWidth > contentSpace) {
                lines.Add(new List<ItemBucket>());
                runningLineWidth = 0;
            }
            lines[lines.Count - 1].Add(bucket1);
            runningLineWidth += debrief.junkGroupMargin;
            runningLineWidth += groupWidth;
        }

        for (int lineI = 0; lineI < lines.Count; lineI++) {
            List<ItemBucket> line = lines[lineI];
            float startX = this.contentsLeft;
            // The row step is the smaller of a fixed line height and an even share of the content
            // height. A single line sits at contentsTop.
            float startY = Mathf.Min(this.contentsTop + debrief.junkGroupLineHeight * lineI, lines.Count > 1 ? this.contentsTop + (this.contentsBottom - this.contentsTop) * lineI / lines.Count : this.contentsTop);

            for (int groupI = 0; groupI < line.Count; groupI++) {
                ItemBucket thisBucket = line[groupI];
                float iconWidth = thisBucket.items[0].unit.logIcon.texture.width;

                // Fit icons in group
                float itemSpacing = Mathf.Min(debrief.junkGroupSpacing, (contentSpace) / (thisBucket.items.Count - 1));
                float groupWidth = (thisBucket.items.Count - 1) * itemSpacing;

                // Centred over the group, and used as the label position.
                thisBucket.x = startX + groupWidth * 0.5f;
                thisBucket.y = startY;

                for (int partI = 0; partI < thisBucket.items.Count; partI++) {
                    SalvageItem item = thisBucket.items[partI];
                    item.setPosition(startX + partI * itemSpacing, startY);
                }

                startX += groupWidth + debrief.junkGroupMargin;
            }
        }
    }

    /// <summary>
    /// Holds one run of salvage items with the same unit, plus its label position.
    /// </summary>
    private class ItemBucket {
        public FL_UnitType unit;
        public List<SalvageItem> items;
        public float x;
        public float y;
        public ItemBucket(FL_UnitType unit) {
            this.unit = unit;
            this.items = new List<SalvageItem>();
        }
    }
}
