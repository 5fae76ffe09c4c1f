/*
 * Animates one salvaged unit through the debrief: its icon drops into place, then it either flies
 * and shrinks into a profile tab and goes into the player's inventory, or plays a recycle effect
 * and pays out the part's component units. update follows the debrief manager's global state,
 * while processState picks which of the stowing or recycling phases this item takes part in; each
 * phase first counts down processDelay. setPosition and setTargetPosition feed both the icon
 * drawing and any recycle effect, and draw hands over to drawLateLower and drawLateUpper once that
 * effect has begun. ensureStowed and ensureRecycled pay out anything left unfinished when the
 * debrief jumps ahead, and the check on process keeps each item from paying out twice.
 */
using System;
using UnityEngine;

public class SalvageItem
{
    public FL_UnitType unit;
    public float x;
    public float y;
    public float arrival;
    public float arrivalDelay;
    /// <summary>
    /// Progress of stowing or recycling from 0 to 1; reaching 1 means the payout has happened, and
    /// the ensure methods check it.
    /// </summary>
    protected float process;
    public float processDelay;
    protected float processTargetX;
    protected float processTargetY;
    public ProfileDisplay.Tab processTargetTab;
    protected DebriefV2.State processState;
    /// <summary>
    /// Lies in [-1, 1); its sign picks the side the icon drops in from, and draw scales
    /// itemArrivalMaxHoriz by it.
    /// </summary>
    protected float arrivalDirection;
    /// <summary>
    /// Position of the previous draw, used to spread a motion trail; both at zero is treated as not
    /// yet drawn.
    /// </summary>
    protected float lastDrawX;
    protected float lastDrawY;
    protected RecycleEffect.Instance recycleEffect;

    public SalvageItem(FL_UnitType unit)
    {
        this.unit = unit;

        arrival = 0f;
        
        arrivalDirection = UnityEngine.Random.value * 2f - 1f;
    }

    public void setPosition(float x, float y)
    {
        this.x = x;
        this.y = y;

        if (recycleEffect != null)
        {
            // Recycle the item from its current position.
            recycleEffect.setOrigin(x, y);
        }
    }

    public void setTargetPosition(float x, float y)
    {
        this.processTargetX = x;
        this.processTargetY = y;

        if (recycleEffect != null)
        {
            // Recycle the item toward its target position.
            recycleEffect.setTarget(x, y);
        }
    }

    public void setProcessState(DebriefV2.State state)
    {
        processState = state;

        // Only recycling builds an effect; other states leave any existing effect as it is.
        if (state == DebriefV2.State.RECYCLING)
        {
            // Build a recycle effect that runs from the item's current position toward its target position (which will likely be set after this call).
            recycleEffect = new RecycleEffect.Instance(DebriefV2.instance.recycleEffect, unit as PartItem, true);
            recycleEffect.setOrigin(x, y);
        }
    }

    public void update()
    {
        DebriefV2 manager = DebriefV2.instance;
        float deltaTime = Mathf.Min(Time.deltaTime, 0.05f); // Don't advance the arrival time too quickly.

        if (recycleEffect != null)
        {
            recycleEffect.update();
        }

        switch (manager.getState())
        {
            case DebriefV2.State.POPULATING:
                {
                    arrivalDelay -= deltaTime;
                    
                    if (arrivalDelay < 0f)
                    {
                        float oldArrival = this.arrival;

                        // Only the overshoot past zero counts, then the delay stays at zero, so
                        // later frames add deltaTime / itemArrivalTime; with itemArrivalTime 0.5,
                        // a delay going from 0.01 to -0.04 adds 0.08.
                        arrival = Mathf.Min(this.arrival - (arrivalDelay / manager.itemArrivalTime), 1f); // Note that arrivalDelay is negative, so this is subtraction.
                        arrivalDelay = 0f;

                        // The sound plays only on the frame that arrival crosses 1.
                        if (oldArrival < 1f && arrival >= 1f && unit.grabSound != null)
                        {
                            AkSoundEngine.PostEvent(unit.grabSound, DebriefV2.instance.gameObject);
                        }
                    }
                }
                break;
            case DebriefV2.State.STOWING:
                {
                    // The manager's phase must match this item's assigned process; items given the
                    // other process stay idle.
                    if (processState == DebriefV2.State.STOWING)
                    {
                        processDelay -= deltaTime;

                        if (processDelay < 0f && process < 1f)
                        {
                            // Process is still zero only on the first advancing frame, so the
                            // sound plays once.
                            if (process == 0f && unit.grabSound != null)
                            {
                                AkSoundEngine.PostEvent(unit.grabSound, DebriefV2.instance.gameObject);
                            }

                            // With itemStowTime 0.5, process gains 2 per second and finishes after
                            // half a second of advancing.
                            process = Mathf.Min(process - (processDelay / manager.itemStowTime), 1f); // Note that processDelay is negative, so this is subtraction.
                            processDelay = 0f;

                            // Each processing frame sets the tab, so the profile display shows the
                            // tab of the item being processed.
                            manager.profileDisplay.currentTab = processTargetTab;

                            if (process >= 1f)
                            {
                                // Process is now 1, so neither this branch nor ensureStowed pays
                                // out again.
                                stowItem();
                            }
                        }
                    }
                }
                break;
            case DebriefV2.State.RECYCLING:
                {
                    if (processState == DebriefV2.State.RECYCLING)
                    {
                        processDelay -= deltaTime;

                        if (processDelay < 0f && process < 1f)
                        {
                            if (process == 0f)
                            {
                                recycleEffect.start();
                            }

                            // Recycling progress comes from the effect's own timing, not from
                            // itemStowTime.
                            process = recycleEffect.getProgress();

                            manager.profileDisplay.currentTab = processTargetTab;

                            if (process >= 1f)
                            {
                                recycleItem();
                            }
                        }
                    }
                }
                break;
            case DebriefV2.State.POPULATED:
                {
                    arrival = 1f;
                }
                break;
            case DebriefV2.State.STOWED:
                {
                    arrival = 1f;

                    ensureStowed();
                }
                break;
            case DebriefV2.State.FINISHED:
                {
                    arrival = 1f; // This should already be the case, but just forcing it.
                    arrival = 1f;

                    ensureStowed();
                    ensureRecycled();
                }
                break;
        }
    }

    protected void stowItem()
    {
        PlayerPersistence persistence = PlayerPersistence.instance;
        FL_PlayerInventory inventory = persistence.GetComponent<FL_PlayerInventory>();

        // Each stowed item gives one unit of its salvage type.
        inventory.TryGiveMissionUnit(unit.getSalvageType());
    }

    public void ensureStowed()
    {
        if (process < 1f && processState == DebriefV2.State.STOWING)
        {
            // Rather than do repeated partial stowing, just stow the remainder.  It's the same number of units in the end.
            stowItem();

            process = 1f;
        }
    }

    protected void recycleItem()
    {
        PlayerPersistence persistence = PlayerPersistence.instance;
        Character character = persistence.GetComponent<Character>();
        FL_PlayerInventory inventory = persistence.GetComponent<FL_PlayerInventory>();
        PartItem part = unit as PartItem;

        // The trait bonus is worked out separately for each component entry.
        foreach (PartItem.ComponentCount cc in part.destructComponents)
        {
            int count = cc.count;
            int bonusCount = 0;

            if (character.hasTrait(CharacterTrait.Tag.RECYCLER))
            {
                // With count 3 and recyclerBonus 0.5, junk gets a bonus of 1, plus 1 more half the
                // time; other parts get ceil(1.5) = 2.
                if (part is JunkItem)
                {
                    bonusCount = Mathf.FloorToInt(count * Character.recyclerBonus);
                    if (UnityEngine.Random.value < (count * Character.recyclerBonus - bonusCount))
                    {
                        ++bonusCount;
                    }
                }
                else
                {
                    bonusCount = Mathf.CeilToInt(count * Character.recyclerBonus);
                }

                count += bonusCount;
            }

            inventory.TryGiveUnits(cc.componentItem, count);
        }
    }

    public void ensureRecycled()
    {
        if (process < 1f && processState == DebriefV2.State.RECYCLING)
        {
            recycleItem();

            process = 1f;
        }
    }

    public void draw()
    {
        // The icon hides once the recycle effect has progressed; from then on the late draw
        // methods show the effect instead.
        if (recycleEffect == null || recycleEffect.getProgress() == 0f)
        {
            DebriefV2 manager = DebriefV2.instance;

            if (unit != null && unit.logIcon != null && unit.logIcon.texture != null && arrival > 0f && process < 1f)
            {
                float x = this.x;
                float y = this.y;
                float width = unit.logIcon.texture.width;
                float height = unit.logIcon.texture.height;
                float rotation = 0f;

                if (arrival < 1f)
                {
                    x += (1f - arrival) * manager.itemArrivalMaxHoriz * arrivalDirection;
                    // The vertical offset eases out: at arrival 0.5 it is 1 - (0.125 + 0.25) =
                    // 0.625 of itemArrivalVert.
                    y -= (1f - (arrival * arrival * 0.5f + arrival * 0.5f)) * manager.itemArrivalVert;
                }

                if (process > 0f && processState == DebriefV2.State.STOWING)
                {
                    // This works out to 2p² - p: at p 0.25 it is -0.125, so the icon pulls back
                    // slightly, then it reaches 0 at p 0.5 and 1 at p 1.
                    float tweened = (-process) * (1f - process) + process * process;

                    x = (1f - tweened) * x + tweened * this.processTargetX;
                    y = (1f - tweened) * y + tweened * this.processTargetY;
                    // The icon shrinks to nothing and turns up to 0.75π radians as it reaches the
                    // tab.
                    width *= 1f - process * process;
                    height *= 1f - process * process;
                    rotation = process * Mathf.PI * 0.75f;
                }

                {
                    float spacing = 1f; // At least this distance between drawn quads (more if the change in position is large).
                    // For a move of 3.4 units, numQuads is 3, and the loop draws four quads.
                    float numQuads = Mathf.FloorToInt(Mathf.Max(Mathf.Abs(lastDrawX - x), Mathf.Abs(lastDrawY - y)) / spacing);

                    if (lastDrawX == 0f && lastDrawY == 0f)
                    {
                        // This is the first drawing call since this sprite was created.
                        lastDrawX = x;
                        lastDrawY = y;
                    }

                    Color color = Color.white;

                    for (int i = 0; i <= numQuads; ++i)
                    {
                        // For numQuads 3, factor runs 0.25, 0.5, 0.75 and 1, giving blend -0.5, 0,
                        // 0.5 and 1 and alpha 0.0625, 0.25, 0.5625 and 1, so fainter quads trail
                        // back past the previous position and the current one is opaque.
                        float factor = (i + 1f) / (numQuads + 1f);
                        float blend = factor * 2f - 1f;

                        color.a = factor * factor;

                        FUI.drawTexture(unit.logIcon.texture, x * blend + lastDrawX * (1f - blend), y * blend + lastDrawY * (1f - blend), color, width, height, rotation);
                    }
                }

                lastDrawX = x;
                lastDrawY = y;
            }
        }
    }

    public void drawLateLower()
    {
        if (recycleEffect != null && recycleEffect.getProgress() > 0f)
        {
            // The effect shows only once it has started; before that, draw shows the plain icon.
            recycleEffect.drawLower();
        }
    }

    public void drawLateUpper()
    {
        if (recycleEffect != null && recycleEffect.getProgress() > 0f)
        {
            recycleEffect.drawUpper();
        }
    }

    public float getProcessProgress()
    {
        return process;
    }

    public void clearRecycleEffect()
    {
        // After this, draw no longer hides the icon on the effect's account, and the late draw
        // methods do nothing.
        recycleEffect = null;
    }
}
