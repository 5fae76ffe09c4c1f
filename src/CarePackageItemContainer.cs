/*
 * Animates and lays out the items of a care package on the character screen. Each CarePackageItem
 * moves two values from 0 to 1 in update(), according to the screen's state: arrival, which drops
 * the icon in, and process, which flies it to a target while it shrinks and spins. draw() turns
 * those values into a position, and fills the gap since the last frame with fading copies.
 * CarePackageItemContainer sorts the shared item list and groups runs of the same unit into
 * buckets. It then staggers the arrival and delivery delays, wraps the buckets into lines and sets
 * each item's position. Its draw() only paints bucket backgrounds and labels, and it draws nothing
 * until layoutForItems has filled the buckets.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarePackageItem {
	public FL_UnitType unit;
	public int count;
	public float x;
	public float y;
	/// <summary>
	/// Arrival runs from 0 to 1, and the icon is drawn only once it is above 0. arrivalDelay is
	/// counted down first, and layoutForItems sets it.
	/// </summary>
	public float arrival;
	public float arrivalDelay;
	/// <summary>
	/// Delivery progress runs from 0 to 1. Reaching 1 hides the icon, because draw requires process
	/// below 1.
	/// </summary>
	protected float process;
	public float processDelay;
	protected float processTargetX;
	protected float processTargetY;
	/// <summary>
	/// The position drawn on the previous frame, used to spread copies across fast movement. (0,0)
	/// is treated as not yet set.
	/// </summary>
	protected float lastDrawX;
	protected float lastDrawY;

	public CarePackageItem(FL_UnitType unit, int count) {
		this.unit = unit;
		this.count = count;

		this.arrival = 0;
		this.process = 0;
	}

	public void setPosition(float x, float y) {
		this.x = x;
		this.y = y;
	}

	public void setTargetPosition(float x, float y) {
		this.processTargetX = x;
		this.processTargetY = y;
	}

    public void update()
    {
        CharacterScreenV2 screen = CharacterScreenV2.instance;
        // The step is capped at 0.05 s, so a 0.3 s hitch advances the animation by only 0.05 s.
        float dt = Mathf.Min(Time.deltaTime, 0.05f);
        switch (screen.getState())
        {
            case CharacterScreenV2.State.UNSEEN:
            case CharacterScreenV2.State.NEW_CHARACTER_ANIM:
            case CharacterScreenV2.State.CHARACTER:
            case CharacterScreenV2.State.CARE_PACKAGE_ANIM:
                // The states before arrival keep arrival at 0, so the icon stays hidden.
                this.arrival = 0;
                break;
            case CharacterScreenV2.State.CARE_PACKAGE_ARRIVAL:
                this.arrivalDelay -= dt;
                if (this.arrivalDelay < 0)
                {
                    float oldArrival = this.arrival;
                    // The overshoot past the delay is turned into progress. With 0.01 s of delay
                    // left and dt 0.03, arrivalDelay becomes -0.02. With a duration of 0.5 that
                    // adds 0.04. Zeroing the delay makes each later frame add dt/duration.
                    this.arrival = Mathf.Min(this.arrival - this.arrivalDelay / screen.carePackageArrivalDuration, 1);
                    this.arrivalDelay = 0;
                    // The sounds fire only on the single frame in which arrival crosses 1.
                    if (oldArrival < 1 && this.arrival >= 1)
                    {
                        if (unit.grabSound != null)
                        {
                            AkSoundEngine.PostEvent(unit.grabSound, CharacterScreenV2.instance.gameObject);
                        }
                        if (unit is PartItem && unit.notifySound != null)
                        {
                            AkSoundEngine.PostEvent(unit.notifySound, CharacterScreenV2.instance.gameObject);
                        }
                    }
                }
                break;
            case CharacterScreenV2.State.CARE_PACKAGE_CLICKBREAK:
                this.arrival = 1;
                break;
            case CharacterScreenV2.State.CARE_PACKAGE_DELIVERY:
                // Arrive instantly during delivery
                this.arrival = 1;

                this.processDelay -= dt;
                if (this.processDelay < 0 && this.process < 1)
                {
                    // process is still 0 on the first frame the delay runs out, so the grab sound
                    // plays once per item.
                    if (this.process == 0 && unit.grabSound != null)
                    {
                        AkSoundEngine.PostEvent(unit.grabSound, CharacterScreenV2.instance.gameObject);
                    }

                    // This uses the same overshoot pattern as arrival, scaled by the delivery
                    // duration.
                    this.process = Mathf.Min(this.process - this.processDelay / screen.carePackageDeliveryDuration, 1);
                    this.processDelay = 0;
                }
                break;
            default:
                // Any other state jumps straight to fully arrived and fully delivered.
                this.arrival = 1;
                ensureDelivered();
                break;
        }
    }

	public void ensureDelivered() {
		if (this.process < 1) {
			this.process = 1;
		}
	}

	public void draw() {
		CharacterScreenV2 screen = CharacterScreenV2.instance;

		if (this.unit != null            &&
			this.unit.logIcon != null    &&
			this.unit.logIcon.texture != null &&
			this.arrival > 0 &&
			this.process < 1) {

			float drawX = this.x;
			float drawY = this.y;
			// The icon size starts as the texture's pixel size.
			float iconScale = this.unit.logIcon.texture.width;
			float iconHeight = this.unit.logIcon.texture.height;
			float rot = 0;

			if (this.arrival < 1) {
				// While arriving, the curve gives a vertical offset for the current arrival value.
				drawY += screen.carePackageArrival.Evaluate(this.arrival);
			}

			if (this.process > 0) {
				float escape = this.process;
				// travel = 2p² - p. At p = 0.25 it is -0.125, so the icon moves slightly away from
				// the target. It reaches 0 at p = 0.5 and 1 at p = 1.
				float travel = (-escape) * (1 - escape) + escape * escape; // draw back a little before progress
				drawX = (1 - travel) * drawX + travel * this.processTargetX;
				drawY = (1 - travel) * drawY + travel * this.processTargetY;

				// Size falls by 1 - p², to zero at the end, while rotation grows to 0.75π radians.
				iconScale *= (1 - this.process*this.process);
				iconHeight *= (1 - this.process*this.process);
				rot = this.process * Mathf.PI * 0.75f;
			}

			float displacement = Mathf.Max(Mathf.Abs(this.lastDrawX - drawX), Mathf.Abs(this.lastDrawY - drawY)); // dist covered since last frame
			float stepSize = 1; // how many pixels to cover each "step"
			// A jump of 3.7 pixels gives 3 steps, so 4 copies are drawn.
			float steps = Mathf.FloorToInt(displacement / stepSize); // use steps to smooth fast movement, draw ghosts inbetween
			// On the first draw the last position is seeded with the current one, so no trail
			// comes from the origin.
			if (this.lastDrawX == 0 && this.lastDrawY == 0) {
				this.lastDrawX = drawX;
				this.lastDrawY = drawY;
			}
			Color color = Color.white;
			for (int i = 0; i <= steps; i++) {
				float progress = (i + 1) / (steps + 1); // positions are only between last frame and now
				float squareNowness = progress * 2 - 1; // tip the scales in favor of NOW
				float stepX = drawX * squareNowness + this.lastDrawX * (1 - squareNowness);
				float stepY = drawY * squareNowness + this.lastDrawY * (1 - squareNowness);
				// With 3 steps the copies have alpha 0.0625, 0.25, 0.5625 and 1. The last copy
				// sits exactly at the current position.
				color.a = progress*progress;
				FUI.drawTexture(this.unit.logIcon.texture,stepX,stepY,color,iconScale,iconHeight,rot);
			}
			this.lastDrawX = drawX;
			this.lastDrawY = drawY;
		}
	}

	public float getProcessProgress() {
		return this.process;
	}

	/// <summary>
	/// Parts open the inventory tab, and every other unit opens the status tab.
	/// </summary>
	public ProfileDisplay.Tab getProfileTab() {
		if (this.unit is PartItem) return ProfileDisplay.Tab.INV;
		return ProfileDisplay.Tab.STATUS;
	}
}

public class CarePackageItemContainer {
	/// <summary>
	/// This is the caller's list. layoutForItems sorts it in place.
	/// </summary>
	public List<CarePackageItem> items;
	/// <summary>
	/// Filled only by layoutForItems, so draw shows nothing before it runs.
	/// </summary>
	private List<ItemBucket> itemBuckets;
	private float contentsLeft;
	private float contentsRight;
	private float contentsTop;
	private float contentsBottom;

	public CarePackageItemContainer(List<CarePackageItem> items, float contentsLeft, float contentsRight, float contentsTop, float contentsBottom) {
		this.items = items;
		this.itemBuckets = new List<ItemBucket>();
		this.contentsLeft = contentsLeft;
		this.contentsRight = contentsRight;
		this.contentsTop = contentsTop;
		this.contentsBottom = contentsBottom;
	}

	public void draw() {
		CharacterScreenV2 screen = CharacterScreenV2.instance;
		for (int i = 0; i < this.itemBuckets.Count; i++) {
			ItemBucket bucket = this.itemBuckets[i];
			// A bucket's label and background appear only once its first item has fully arrived.
			if (bucket.items[0].arrival >= 1) {
				if (bucket.unit is PartItem) {
					FUI.drawTexture(screen.carePartBackground,
						bucket.x, bucket.y,
						Color.white,
						screen.carePartBackground.width * screen.carePartBackgroundScale,
						screen.carePartBackground.height * screen.carePartBackgroundScale
					);
				}
				FUI.drawString(
					screen.carePackageGroupFont,
					bucket.items.Count > 1 ? bucket.unit.pluralName : bucket.unit.singularName,
					"care-package-container-item-" + bucket.unit.name,
					bucket.x, bucket.y + screen.carePackageLabelDrop,
					140, 28);
			}
		}
	}

	/// <summary>
	/// Parts sort before non-parts. Then the names in the preference list come first, in list
	/// order. All other units sort by singular name.
	/// </summary>
	public int SortForLayout(CarePackageItem item1, CarePackageItem item2) {
		FL_UnitType unit1 = item1.unit;
		FL_UnitType unit2 = item2.unit;
		string name1 = unit1.name;
		string name2 = unit2.name;

		// Parts are biggest so they go first, otherwise these are ordered by usefulness
		if ((item1.unit is PartItem) && !(item2.unit is PartItem)) return -1;
		if (!(item1.unit is PartItem) && (item2.unit is PartItem)) return 1;
		string[] preferenceOrder = {
			"Fuel", "Food", "Nanobot", "Warp", "Torpedo"
		};
		foreach (string name in preferenceOrder) {
			bool is1 = name1 == name;
			bool is2 = name2 == name;
			if (is1 && !is2) return -1;
			if (is2 && !is1) return 1;
			// Two units with the same listed name compare equal, which keeps matching units next
			// to each other.
			if (is1 && is2)  return 0;
		}
		return unit1.singularName.CompareTo(unit2.singularName);
	}


	public void layoutForItems() {
		CharacterScreenV2 screen = CharacterScreenV2.instance;
		// sortedParts is the same list object, so sorting reorders this.items.
		List<CarePackageItem> sortedParts = this.items;
		sortedParts.Sort(SortForLayout);
		ItemBucket bucket = null;
		float deliveryDelay = 0;
		for (int i = 0; i < sortedParts.Count; i++) {
			CarePackageItem spawnItem = sortedParts[i];
			// A new bucket starts whenever the unit changes. After the sort, each run of one unit
			// becomes one bucket.
			if (bucket == null || spawnItem.unit != bucket.unit) {
				if (bucket != null) {
					deliveryDelay += screen.carePackageGroupDeliveryDelay;
				}
				bucket = new ItemBucket(spawnItem.unit);
				this.itemBuckets.Add(bucket);
			} else {
				// For units A, A, B the delivery delays are 0, itemDelay, and itemDelay +
				// groupDelay.
				deliveryDelay += screen.carePackageItemDeliveryDelay;
			}

			bucket.items.Add(spawnItem);
			// Arrival is staggered by sorted index, separately from delivery.
			spawnItem.arrivalDelay = i * screen.carePackageArrivalDelay;
			spawnItem.processDelay = deliveryDelay;
		}

		List<List<ItemBucket>> lines = new List<List<ItemBucket>>();
		float contentSpace = this.contentsRight - this.contentsLeft;
		float runningLineWidth = 0;
		for (int i = 0; i < this.itemBuckets.Count; i++) {
			ItemBucket bucket1 = this.itemBuckets[i];
			// A single item has width 0, and only the gaps between items count.
			float groupWidth = (bucket1.items.Count - 1) * screen.carePackageGroupSpacing;
			// A new line starts when this group would overflow the content width. The first bucket
			// always opens a line, even if it is too wide.
			if (lines.Count == 0 || runningLineWidth + groupWidth > contentSpace) {
				lines.Add(new List<ItemBucket>());
				runningLineWidth = 0;
			}
			lines[lines.Count - 1].Add(bucket1);
			runningLineWidth += screen.carePackageGroupMargin;
			runningLineWidth += groupWidth;
		}

		for (int lineI = 0; lineI < lines.Count; lineI++) {
			List<ItemBucket> line = lines[lineI];
			float startX = this.contentsLeft;
			float startY = Mathf.Min(this.contentsTop + screen.carePackageGroupLineHeight * lineI, lines.Count > 1 ? this.contentsTop + (this.contentsBottom - this.contentsTop) * lineI / lines.Count : this.contentsTop);

			for (int groupI = 0; groupI < line.Count; groupI++) {
				ItemBucket thisBucket = line[groupI];
				float groupWidth = (thisBucket.items.Count - 1) * screen.carePackageGroupSpacing;
				// The bucket's x is centred over its items, and the label is drawn there.
				thisBucket.x = startX + groupWidth * 0.5f;
				thisBucket.y = startY;

				for (int partI = 0; partI < thisBucket.items.Count; partI++) {
					CarePackageItem item = thisBucket.items[partI];
					item.setPosition(startX + partI * screen.carePackageGroupSpacing, startY);
				}

				// The next group starts after this one's width plus the margin.
				startX += groupWidth + screen.carePackageGroupMargin;
			}
		}
	}

	/// <summary>
	/// Holds one run of items with the same unit, plus the label position that layoutForItems sets.
	/// </summary>
	private class ItemBucket {
		public FL_UnitType unit;
		public List<CarePackageItem> items;
		public float x;
		public float y;
		public ItemBucket(FL_UnitType unit) {
			this.unit = unit;
			this.items = new List<CarePackageItem>();
		}
	}
}
