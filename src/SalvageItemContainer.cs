/*
 * Holds a list of salvage items plus a tinted rectangle; draw and layoutForItems are empty hooks
 * that subclasses override.
 */
using System.Collections.Generic;
using UnityEngine;

public class SalvageItemContainer
{
    public List<SalvageItem> items;
    protected float x;
    protected float y;
    protected Color color;
    protected float width;
    protected float height;

    public SalvageItemContainer(float x, float y, Color color, float width, float height)
    {
        items = new List<SalvageItem>();

        this.x = x;
        this.y = y;
        this.color = color;
        this.width = width;
        this.height = height;
    }

    public virtual void draw()
    {
    }

    public void addItem(SalvageItem item)
    {
        // Adding an item does not place it; layoutForItems sets positions.
        items.Add(item);
    }

    public virtual void layoutForItems()
    {
    }
}
