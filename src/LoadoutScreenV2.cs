/*
 * Runs the pre-mission loadout page, drawn each frame through FUI immediate-mode calls. Start
 * unloads the leaving player's weapons and clears every slot selection. buildElements lays out one
 * equipped spot per shown slot and one row spot per unlocked item. LateUpdate hit-tests those
 * spots, animates items between them, draws everything with hover descriptions, and writes clicks
 * into the slots' selectedIndex. Those selections are the shared state: each element's equipped
 * value chases them over equipTime, and the start button is disabled while any shown slot is empty
 * or an item is still moving.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using I2.Loc;

/// <summary>
/// onNavigateTo is the entry each time the page is reached; it rebuilds the layout from the current
/// upgrades.
/// </summary>
public class LoadoutScreenV2 : MonoBehaviour, IPageNavigateListener
{
	/// <summary>
	/// Centre point and hitbox size of one clickable spot; buttonState is refreshed from the cursor
	/// at the top of each drawn LateUpdate frame.
	/// </summary>
	protected class LoadoutAnchor
	{
		public float x, y, width, height;
		public FUI.ButtonState buttonState;
	};
	/// <summary>
	/// One unlocked item of one slot: slotIndex and itemIndex point back into
	/// equipmentSlots.slots[slotIndex].itemTypes, equippedAnchor is shared by every item of that
	/// slot, and unequippedAnchor is the item's own spot in the row.
	/// </summary>
	protected class LoadoutElement
	{
		public int slotIndex;
		public int itemIndex;
		public Texture texture;
		public LoadoutAnchor equippedAnchor;
		public LoadoutAnchor unequippedAnchor;
		public string ammo;
		/// <summary>
		/// While animating it moves by deltaTime / equipTime per frame, so the exact tests against
		/// 0 and 1 elsewhere mean the item is at rest.
		/// </summary>
		public float equipped; // 1 if equipped, 0 if not
		/// <summary>
		/// Sign of the arc offset added to y during the move; set only when the move starts from
		/// rest.
		/// </summary>
		public int jumpDirection;
		public string itemTitle;
		public string description;
		public string equipAudioEvent;
		public string unequipAudioEvent;
	}
	/// <summary>
	/// Panel positions for one shown slot: the equipped panel centre and the horizontal extent of
	/// the row strip, widened to cover every item in the row; index is the slot index.
	/// </summary>
	protected class LoadoutBackground
	{
		public float equippedX, equippedY;
		public float unequippedLeft, unequippedRight, unequippedY;
		public int index;
	};

	/// <summary>
	/// Used both for a pressed row item and for an item resting in its equipped spot.
	/// </summary>
	public float equippedScale = 1.25f;
	/// <summary>
	/// Alpha of the black silhouette drawn where an item sits in its row while it is lifted or
	/// equipped.
	/// </summary>
	public float equippedShadow = 0.5f;
	/// <summary>
	/// Multiplies the alpha of the row ammo backing while the item is not at rest in its row.
	/// </summary>
	public float unequippedAmmoSelectedFade = 0.1f;

	/// <summary>
	/// Set in Start and cleared in OnDisable only when it still points to this component.
	/// </summary>
	public static LoadoutScreenV2 instance;
	private PageManager pageManager;

	[Header("Display")]
	public TextMeshPro titleFont;
	public float titleDrop;
	public Texture nextPageIllustration;
	public Vector2 nextPageButtonOffset;
	public CampaignLocationDetailDisplay locationDetailPrefab;
	public Texture backgroundIllustration;
	public FUI.BoxMargin elementsMargin;
	public Vector2 equippedToUnequippedOffset;
	public Vector2 equippedHitboxSize;
	public Color backgroundColor;
	public Texture equippedBackground;
	public Texture equippedBackgroundHover;
	public Vector2 equippedBackgroundOffset;
	public TextMeshPro equipSlotTitleFont;
	public Vector2 equipSlotTitleOffset;
	public TextMeshPro equippedItemNameFont;
	public Vector2 equippedItemNameOffset;
	public TextMeshPro ammoFont;
	public Vector2 equippedAmmoOffset;
	public Sprite unequippedBackground;
	public Sprite unequippedBackgroundHover;
	public float unequippedBackgroundLeftMargin;
	public float unequippedBackgroundRightMargin;
	public float unequippedBackgroundDrop;
	public Vector2 unequippedHitboxSize;
	public Texture unequippedAmmoBackground;
	public Vector2 unequippedAmmoBackgroundOffset;
	public Vector2 unequippedAmmoOffset;

	[Header("Description")]
	public int descriptionWidth;
	public float descriptionPadding;
	public float descriptionVerticalMargin;
	public float descriptionTopPadding;
	public float descriptionBottomPadding;
	public Sprite descriptionBackground;
	public TextMeshPro descriptionFont;
	public TextMeshPro overlayActionInputFont;
	public float actionButtonSize;
	public float actionButtonSizeTrim;

	/// <summary>
	/// Fetched from the page manager each drawn frame; buildElements returns without building while
	/// it is null, because the panel edges depend on its width.
	/// </summary>
	[HideInInspector] public ProfileDisplay profile;

	[Header("Animation")]
	public float equipTime = 0.25f;
	public float equipJump = 200f;
	public float hoverLift = 10f;
	public AnimationCurve selectionBrightnessIdle;

	[Header("Misc")]
	public float illPreparedChance = 1f;
	public string hoverAudioEvent = "UI_hover_info";
	public string unHoverAudioEvent = "UI_dehover_info";

	protected EquipmentSlots equipmentSlots;
	protected FL_PlayerInventory inventory;
	protected Upgrades upgrades;
	protected Character character;
	protected List<LoadoutAnchor> anchors;
	protected List<LoadoutElement> elements;
	protected List<LoadoutBackground> backgrounds;

	/// <summary>
	/// Carries the hovered element across frames so the hover sound posts once per new hover and
	/// the unhover sound once when hover ends.
	/// </summary>
	protected LoadoutElement lastHoverElement;

	void Start()
	{
		instance = this;
		pageManager = GetComponent<PageManager>();
		pageManager.drawsSelf = false;
		PlayerPersistence leavingPlayer = Campaign.instance.getPlayer();
		equipmentSlots = leavingPlayer.GetComponent<EquipmentSlots>();
		inventory = leavingPlayer.GetComponent<FL_PlayerInventory>();
		upgrades = leavingPlayer.GetComponent<Upgrades>();
		character = leavingPlayer.GetComponent<Character>();

		// Unload weapons
		FL_UnitBankType[] ubtypes = inventory.weaponTypes;
		foreach (FL_UnitBankType type in ubtypes)
		{
			inventory.TryUnload(type, 0);
		}

		// Unequip
		foreach (EquipmentSlots.Slot slot in equipmentSlots.slots)
		{
			// -1 means no selection; with every slot cleared, the start button stays disabled
			// until the player picks an item for each shown slot.
			slot.selectedIndex = -1;
		}
	}

	void OnDisable()
	{
		if (instance == this) instance = null;
	}

	/// <summary>
	/// Rebuilds anchors, elements and backgrounds from scratch, so any earlier layout and button
	/// states are dropped.
	/// </summary>
	public void buildElements()
	{
		if (profile == null) return;

		anchors = new List<LoadoutAnchor>();
		elements = new List<LoadoutElement>();
		backgrounds = new List<LoadoutBackground>();

		// Playable area: the main panel inset by elementsMargin.
		float minX = mainPanelLeft() + elementsMargin.left;
		float maxX = mainPanelRight() - elementsMargin.right;
		float minY = mainPanelTop() + elementsMargin.top;
		float maxY = mainPanelBottom() - elementsMargin.bottom;

		// Counts only slots that got a row, while the spacing divisor uses the total slot count.
		// With 3 slots and only slots 0 and 2 shown, rows land at minY and halfway to maxY.
		int segmentIndex = 0;

		FL_FPWeapon[] playerWeapons = PlayerPersistence.instance.GetComponentsInChildren<FL_FPWeapon>(true);

		for (int i = 0; i < equipmentSlots.slots.Count; i ++)
		{
			// PRIMARY, SECONDARY and TOOL keep only slot 0, 1 or 2; ALL and FOON keep every slot.
			switch (Campaign.instance.weaponRestriction)
			{
				case Campaign.WeaponRestriction.ALL:
				case Campaign.WeaponRestriction.FOON:
					break;
				case Campaign.WeaponRestriction.PRIMARY:
					if (i != 0) continue;
					break;
				case Campaign.WeaponRestriction.SECONDARY:
					if (i != 1) continue;
					break;
				case Campaign.WeaponRestriction.TOOL:
					if (i != 2) continue;
					break;
			}

			EquipmentSlots.Slot slot = equipmentSlots.slots[i];
			bool needAnchor = true;
			float anchorY = -1f;
			int itemCount = 0;
			LoadoutAnchor anchor = null;

			// Number of unlocked types in the slot; only the spacing divisor below uses it.
			int itemLimit = 0;
			for (int j = 0; j < slot.itemTypes.Count; j ++)
			{
				if (upgrades.getLevel(slot.itemTypes[j]) > 0) itemLimit ++;
			}

			for (int j = 0; j < slot.itemTypes.Count; j ++)
			{
				vp_ItemType type = slot.itemTypes[j];

				int level = upgrades.getLevel(type);
				// A level above 0 means the item is unlocked; locked items get no element.
				if (level > 0)
				{
					// The row is made on the first unlocked item, so a slot with none gets no row,
					// anchor or background.
					if (needAnchor)
					{
						anchorY = minY + (maxY - minY) * (float)segmentIndex / (float)(equipmentSlots.slots.Count - 1);

						LoadoutBackground background = new LoadoutBackground();
						// The extent starts inverted so the first Min and Max below replace both
						// ends.
						background.unequippedLeft = FUI.width;
						background.unequippedRight = 0f;
						background.index = i;
						backgrounds.Add(background);
						segmentIndex ++;

						needAnchor = false;

						anchor = new LoadoutAnchor();
						anchor.x = minX;
						anchor.y = anchorY;
						anchor.width = equippedHitboxSize.x;
						anchor.height = equippedHitboxSize.y;
						anchors.Add(anchor);
					}

					// The level name keys the workbench texture lookup and both localization
					// strings below.
					string levelName = Upgrade.getLevelName(((Object)type).name, Mathf.Max(upgrades.getLevel(type), 1));

					LoadoutElement element = new LoadoutElement();
					element.slotIndex = i;
					element.itemIndex = j;
					element.texture = upgrades.findUpgrade(levelName).workbenchTexture;
					element.equippedAnchor = anchor;
					element.unequippedAnchor = new LoadoutAnchor();
					// Items sit evenly from the offset start to maxX. For more than five types the
					// divisor is max(unlocked - 1, 4): with 7 types and 3 unlocked, items land at
					// 0, 1/4 and 2/4 of the span. Otherwise it is types - 1 (at least 1: the one
					// type of a slot sits at the start).
					element.unequippedAnchor.x = minX + equippedToUnequippedOffset.x + (maxX - minX - equippedToUnequippedOffset.x) * itemCount / (slot.itemTypes.Count > 5 ? Mathf.Max(itemLimit - 1, 4) : Mathf.Max(slot.itemTypes.Count - 1, 1));
					element.unequippedAnchor.y = anchorY + equippedToUnequippedOffset.y;
					element.unequippedAnchor.width = unequippedHitboxSize.x;
					element.unequippedAnchor.height = unequippedHitboxSize.y;
					// Shown as the ammo text unless a positive count is found below.
					element.ammo = "-";

					vp_UnitBankType ubType = (vp_UnitBankType)type;
					if (ubType != null)
					{
						// Sums two inventory counts; a total of 0 leaves the dash.
						int ammoCount = inventory.GetUnitCount(ubType.Unit) + inventory.getBankTypeUnitCount(ubType);
						if (ammoCount > 0)
						{
							element.ammo = ammoCount.ToString();
						}
					}

					element.itemTitle = ScriptLocalization.Get("Upgrade/" + levelName);
					element.description = "<b>" + element.itemTitle + "</b>\n" + ScriptLocalization.Get("UpgradeDescriptionAtLevel/" + levelName);
					// Starts at the current selection, so rebuilding does not replay the equip
					// animation.
					element.equipped = slot.selectedIndex == element.itemIndex ? 1 : 0;

					// Audio events come from the player's weapon of this type; when that weapon
					// has an UpgradeLevel it must match the current level, and a later match
					// overwrites an earlier one.
					foreach (FL_FPWeapon weapon in playerWeapons)
					{
						if (weapon.GetComponent<vp_ItemIdentifier>().GetItemType() == type)
						{
							UpgradeLevel upgradeLevel = weapon.GetComponent<UpgradeLevel>();
							if ((upgradeLevel == null) || (upgradeLevel.level == upgrades.getLevel(type)))
							{
								element.equipAudioEvent = weapon.wieldAudioEvent;
								element.unequipAudioEvent = weapon.unwieldAudioEvent;
							}
						}
					}

					// Both kinds of spot go into anchors for hit-testing; the shared equipped
					// anchor was added once when the row was made.
					anchors.Add(element.unequippedAnchor);

					elements.Add(element);

					// segmentIndex was already advanced, so the row just made is at segmentIndex -
					// 1.
					LoadoutBackground background2 = backgrounds[segmentIndex - 1];
					background2.equippedX = anchor.x + equippedBackgroundOffset.x;
					background2.equippedY = anchor.y + equippedBackgroundOffset.y;
					background2.unequippedLeft = Mathf.Min(background2.unequippedLeft, element.unequippedAnchor.x - unequippedBackgroundLeftMargin);
					background2.unequippedRight = Mathf.Max(background2.unequippedRight, element.unequippedAnchor.x + unequippedBackgroundRightMargin);
					background2.unequippedY = element.unequippedAnchor.y + unequippedBackgroundDrop;

					itemCount ++;
				}
			}
		}
	}

	/// <summary>
	/// Order matters: hit-test, animate, backgrounds, ammo, row items, equipped items, destination
	/// detail, start button, then the hover box drawn last so it sits on top.
	/// </summary>
	protected void LateUpdate()
	{
		// Nothing is drawn or handled until scenes finish loading and the page is within 2 scroll
		// units of rest.
		if (!PageManager.master.allScenesLoaded
		 || (LoadScreen.hasInstance && LoadScreen.instance.isLoading)
		 || (pageManager != null && Mathf.Abs(pageManager.scroll) >= 2f))
			return;

		LoadoutElement hoverElement = null;
		float hoverX = 0f;
		float hoverY = 0f;
		float hoverHeight = 0f;

		// Must come before buildElements, which does nothing without a profile.
		profile = pageManager.getProfileDisplay();
		pageManager.draw(true);

		// Built on the first drawn frame; onNavigateTo rebuilds on later visits.
		if (elements == null)
		{
			buildElements();
		}

		foreach (LoadoutAnchor anchor in anchors)
		{
			// Hitbox is centred on the anchor point.
			anchor.buttonState = FUI.getButtonState(anchor.x - anchor.width * 0.5f, anchor.x + anchor.width * 0.5f, anchor.y - anchor.height * 0.5f, anchor.y + anchor.height * 0.5f);
		}

		// True while any item is moving or was just clicked into a slot; it disables the start
		// button this frame.
		bool unequippedFinalElement = false;

		// Handle lerping weapon equipping
		foreach (LoadoutElement element in elements)
		{
			float goalEquipped = equipmentSlots.slots[element.slotIndex].selectedIndex == element.itemIndex ? 1 : 0;

			// Steps equipped toward the goal and clamps at it. With equipTime 0.25 at 60 fps each
			// step is about 0.067, so the move takes 15 frames.
			if (goalEquipped != element.equipped && equipTime > 0f)
			{
				if (goalEquipped > element.equipped)
				{
					if (element.equipped == 0f)
					{
						element.jumpDirection = -1;
					}

					element.equipped = Mathf.Min(element.equipped + Time.deltaTime / equipTime, goalEquipped);
				}
				else
				{
					if (element.equipped == 1f)
					{
						// An item pushed out because another item of the slot was chosen jumps
						// with +1; one cleared by unequipping (selectedIndex -1) uses -1, the same
						// as an item being equipped.
						if (equipmentSlots.slots[element.slotIndex].selectedIndex >= 0)
						{
							element.jumpDirection = 1;
						}
						else
						{
							element.jumpDirection = -1;
						}
					}

					element.equipped = Mathf.Max(element.equipped - Time.deltaTime / equipTime, goalEquipped);
				}

				unequippedFinalElement = true;
			}
		}

		float left = mainPanelLeft();
		float right = mainPanelRight();
		float top = mainPanelTop();
		float bottom = mainPanelBottom();

		// Keeps the background illustration inside the main panel.
		FUI.setClipRect((right + left) * 0.5f, (top + bottom) * 0.5f, right - left, bottom - top);

		FUI.drawTexture(backgroundIllustration, (right + left) * 0.5f, (top + bottom) * 0.5f);

		FUI.clearClipRect();

		FUI.drawString(titleFont, ScriptLocalization.Get("Loadout/ScreenTitle"), "loadout title", FUI.width * 0.5f, FUI.height * 0.5f - titleDrop, FUI.width, FUI.height);

		// Backgrounds
		foreach (LoadoutBackground background in backgrounds)
		{
			// Panel hover highlights appear only under the gamepad cursor.
			bool hoverEquippedBackground = FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD && FUI.isUnderCursor(background.equippedX - equippedBackground.width * 0.5f, background.equippedX + equippedBackground.width * 0.5f, background.equippedY - equippedBackground.height * 0.5f, background.equippedY + equippedBackground.height * 0.5f, FUI.currentCursorState);
			if (hoverEquippedBackground)
			{
				FUI.beginAdditive();
				FUI.drawTexture(equippedBackgroundHover, background.equippedX, background.equippedY);
				FUI.endAdditive();
			}

			FUI.drawTexture(equippedBackground, background.equippedX, background.equippedY, getContainerColor(hoverEquippedBackground));
			FUI.drawString(equipSlotTitleFont, ScriptLocalization.Get("Loadout/SlotTitle" + background.index), "slot title " + background.index, background.equippedX + equipSlotTitleOffset.x + FUI.width * 0.5f, background.equippedY + equipSlotTitleOffset.y + FUI.height * 0.5f, FUI.width, FUI.height);

			bool hoverUnequippedBackground = FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD && FUI.isUnderCursor(background.unequippedLeft, background.unequippedRight, background.unequippedY - unequippedBackground.texture.height * 0.5f, background.unequippedY + unequippedBackground.texture.height * 0.5f, FUI.currentCursorState);
			if (hoverUnequippedBackground)
			{
				FUI.beginAdditive();
				// The hover sprite is widened by the width difference between the hover and normal
				// textures so it frames the normal strip.
				FUI.draw9Slice(unequippedBackgroundHover, (background.unequippedLeft + background.unequippedRight) * 0.5f, background.unequippedY, Color.white, (background.unequippedRight - background.unequippedLeft) + unequippedBackgroundHover.texture.width - unequippedBackground.texture.width, unequippedBackgroundHover.texture.height, 0f);
				FUI.endAdditive();
			}
			FUI.draw9Slice(unequippedBackground, (background.unequippedLeft + background.unequippedRight) * 0.5f, background.unequippedY, getContainerColor(hoverUnequippedBackground), (background.unequippedRight - background.unequippedLeft), unequippedBackground.texture.height, 0f);
		}

		// Ammo
		foreach (LoadoutElement element in elements)
		{
			// Ammo count and item name show at the equipped spot only once the item has fully
			// arrived.
			if (element.equipped == 1f)
			{
				FUI.drawString(ammoFont, element.ammo, "ammo-equipped-" + element.itemIndex.ToString() + element.slotIndex.ToString(), element.equippedAnchor.x + equippedAmmoOffset.x - FUI.width * 0.5f, element.equippedAnchor.y + equippedAmmoOffset.y + FUI.height * 0.5f, FUI.width, FUI.height);
				FUI.drawString(equippedItemNameFont, element.itemTitle, "item title " + element.itemTitle, element.equippedAnchor.x + equippedItemNameOffset.x + FUI.width * 0.5f, element.equippedAnchor.y + equippedItemNameOffset.y + FUI.height * 0.5f, FUI.width, FUI.height);
			}

			Color shadowColor = Color.white;
			// The row ammo backing fades while the item is away from its row; the row ammo text
			// shows only at rest.
			if (element.equipped != 0f) shadowColor.a *= unequippedAmmoSelectedFade;
			FUI.drawTexture(unequippedAmmoBackground, element.unequippedAnchor.x + unequippedAmmoBackgroundOffset.x - unequippedAmmoBackground.width * 0.5f, element.unequippedAnchor.y + unequippedAmmoBackgroundOffset.y - unequippedAmmoBackground.height * 0.5f, shadowColor);
			if (element.equipped == 0f)
				FUI.drawString(ammoFont, element.ammo, "ammo-unequipped-" + element.itemIndex.ToString() + element.slotIndex.ToString(), element.unequippedAnchor.x + unequippedAmmoOffset.x - FUI.width * 0.5f, element.unequippedAnchor.y + unequippedAmmoOffset.y + FUI.height * 0.5f, FUI.width, FUI.height);
		}

		// Unequipped elements
		foreach (LoadoutElement element in elements)
		{
			vp_ItemType type = equipmentSlots.slots[element.slotIndex].itemTypes[element.itemIndex];

			if (element.equipped == 0f)
			{
				float lift = 0f;
				float scale = 1f;

				// Hover lifts the item by hoverLift and records where the description box should
				// go.
				if ((element.unequippedAnchor.buttonState & FUI.ButtonState.HOVER) != 0)
				{
					lift = hoverLift;

					hoverElement = element;
					hoverX = element.unequippedAnchor.x;
					hoverY = element.unequippedAnchor.y - lift;
					hoverHeight = element.texture.height * 0.5f;

					if (hoverElement != lastHoverElement)
					{
						AkSoundEngine.PostEvent(hoverAudioEvent, gameObject);
						lastHoverElement = hoverElement;
					}
				}

				// A pressed or just-released item is drawn at equippedScale.
				if ((element.unequippedAnchor.buttonState & (FUI.ButtonState.DOWN | FUI.ButtonState.RELEASED)) != 0)
				{
					scale = equippedScale;
				}

				// The silhouette stays at the rest position under the lifted item.
				if (lift != 0f)
				{
					FUI.drawTexture(element.texture, element.unequippedAnchor.x, element.unequippedAnchor.y, new Color(0, 0, 0, equippedShadow));
				}
				FUI.drawTexture(element.texture, element.unequippedAnchor.x, element.unequippedAnchor.y - lift, Color.white, element.texture.width * scale, element.texture.height * scale);

				// Selecting here starts the move next frame, because the goal check already ran
				// this frame; unequippedFinalElement keeps the start button off in the meantime.
				if ((element.unequippedAnchor.buttonState & FUI.ButtonState.RELEASED) != 0)
				{
					equipmentSlots.slots[element.slotIndex].selectedIndex = element.itemIndex;
					unequippedFinalElement = true;
					AkSoundEngine.PostEvent(element.equipAudioEvent, gameObject);
				}
			}
			else
			{
				FUI.drawTexture(element.texture, element.unequippedAnchor.x, element.unequippedAnchor.y, new Color(0, 0, 0, equippedShadow));
			}
		}

		if (hoverElement == null && lastHoverElement != null)
		{
			AkSoundEngine.PostEvent(unHoverAudioEvent, gameObject);
			lastHoverElement = null;
		}

		// Equipped elements (draw the outgoing items first and the selected ones last so that overlap is handled right)
		for (int pass = 0; pass < 2; pass ++)
		{
			foreach (LoadoutElement element in elements)
			{
				bool needsProcessing = element.equipped != 0f && (equipmentSlots.slots[element.slotIndex].selectedIndex == element.itemIndex) == (pass == 1);
				if (needsProcessing)
				{
					vp_ItemType type = equipmentSlots.slots[element.slotIndex].itemTypes[element.itemIndex];

					// Eases progress with (m + m²) / 2, mirrored when jumpDirection is +1. At
					// equipped 0.5 this gives 0.375 for -1 and 0.625 for +1.
					float midCurve = element.equipped;
					if (element.jumpDirection > 0)
					{
						midCurve = 1f - midCurve;
					}
					midCurve = midCurve * 0.5f + midCurve * midCurve * 0.5f;
					if (element.jumpDirection > 0)
					{
						midCurve = 1f - midCurve;
					}
					float midCurveAmount = midCurve * Mathf.PI;

					// (1 - cos(pi·m)) / 2: 0 at the row, 1 at the equipped spot, 0.5 halfway.
					float fullX = -Mathf.Cos(midCurveAmount) * 0.5f + 0.5f;

					float x = element.equippedAnchor.x * fullX + element.unequippedAnchor.x * (1f - fullX);
					float sX = Mathf.Sin(midCurveAmount);
					// Blends the two anchor heights by midCurve and adds an arc of sin(pi·m) ·
					// equipJump · horizontal distance · direction, zero at both ends. Pass 1
					// blends from the lifted row height so the move continues from the hover lift.
					float y = element.equippedAnchor.y * midCurve + (element.unequippedAnchor.y - (pass == 1 ? hoverLift : 0f)) * (1f - midCurve) + sX * equipJump * (element.unequippedAnchor.x - element.equippedAnchor.x) * element.jumpDirection;
					float scale = element.equipped == 1f ? equippedScale : 1f;
					FUI.drawTexture(element.texture, x, y, Color.white, element.texture.width * scale, element.texture.height * scale);

					if (element.equipped == 1f)
					{
						// Once fully equipped, hovering the equipped spot shows its description,
						// releasing there clears the slot, and hovering its row spot puts the box
						// over the silhouette.
						if ((element.equippedAnchor.buttonState & FUI.ButtonState.HOVER) > 0)
						{
							hoverElement = element;
							hoverX = x;
							hoverY = y;
							hoverHeight = element.texture.height * scale * 0.5f;
						}
						if ((element.equippedAnchor.buttonState & FUI.ButtonState.RELEASED) > 0)
						{
							equipmentSlots.slots[element.slotIndex].selectedIndex = -1;
							AkSoundEngine.PostEvent(element.unequipAudioEvent, gameObject);
						}
						if ((element.unequippedAnchor.buttonState & FUI.ButtonState.HOVER) > 0)
						{
							hoverElement = element;
							hoverX = element.unequippedAnchor.x;
							hoverY = element.unequippedAnchor.y;
							hoverHeight = element.texture.height * scale * 0.5f;
						}
					}
				}
			}
		}

		// Mirrors the centre of the profile tab column onto the right side of the screen for the
		// destination detail.
		Rect titleSafeRect = new Rect(FUI.width - (profile.tabsLeft + profile.tabsRight) * 0.5f, FUI.height * 0.5f, profile.tabsRight - profile.tabsLeft, FUI.height - FUI.gutter);
		locationDetailPrefab.drawDestinationDetail(titleSafeRect);

		FUI.drawGutter(FUI.width - FUI.gutter * 3f - nextPageIllustration.width * 0.5f, FUI.height - FUI.gutter * 0.5f - nextPageIllustration.height * 0.5f, nextPageIllustration.width + FUI.gutter * 2f, nextPageIllustration.height + FUI.gutter * 2f);
		FUI.drawTexture(nextPageIllustration, FUI.width - FUI.gutter * 3f - nextPageIllustration.width * 0.5f, FUI.height - FUI.gutter * 0.5f - nextPageIllustration.height * 0.5f);

		string tooltip = null;
		bool buttonEnabled = true;
		// Disabled if anything is moving or any shown slot has no selection.
		foreach (LoadoutBackground background in backgrounds)
		{
			if (unequippedFinalElement || equipmentSlots.slots[background.index].selectedIndex == -1)
			{
				tooltip = "Loadout/StartButtonFinishLoadoutToolTip";
				buttonEnabled = false;
				break;
			}
		}

		// startMission runs only when drawButton reports a press.
		if (FUI.drawButton("Loadout/StartButtonLabel", "Loadout/StartButtonSubLabel", FUI.width - FUI.gutter * 3f + nextPageButtonOffset.x, FUI.height - FUI.gutter * 0.5f + nextPageButtonOffset.y, 1f, 1f, null, buttonEnabled, null, null, null, tooltip, "Next Page"))
		{
			startMission();
		}

		if (hoverElement != null)
		{
			string descriptionText = hoverElement.description;

			// Hovering the row spot of an equipped item swaps the description for the
			// currently-equipped text.
			if (hoverElement.equipped == 1f && (hoverElement.unequippedAnchor.buttonState & FUI.ButtonState.HOVER) != 0)
			{
				descriptionText = "<b>" + hoverElement.itemTitle + "</b>\n" + ScriptLocalization.Get("Loadout/ItemCurrentlyEquipped");
			}

			float descriptionTextHeight = FUI.stringSize(descriptionFont, descriptionText, "loadout-description-" + hoverElement.itemTitle, descriptionWidth - descriptionPadding * 2f).y;

			bool isController = FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD;

			string overlayActionInputText = string.Empty;
			// Prompt: unequip on the equipped spot, none on its row silhouette, equip for a row
			// item.
			if (hoverElement.equipped == 1f)
			{
				if ((hoverElement.unequippedAnchor.buttonState & FUI.ButtonState.HOVER) == 0)
				{
					overlayActionInputText = "<b>" + (isController ? ScriptLocalization.Get("Loadout/Unequip") : ScriptLocalization.Get("Loadout/ClickToUnequip")) + "</b>";
				}
			}
			else
			{
				overlayActionInputText = "<b>" + (isController ? ScriptLocalization.Get("Loadout/Equip") : ScriptLocalization.Get("Loadout/ClickToEquip")) + "</b>";
			}

			// With a gamepad prompt, the line height comes from the icon size instead of the
			// measured text.
			float overlayActionInputTextHeight;
			if (isController && overlayActionInputText != string.Empty)
			{
				overlayActionInputTextHeight = actionButtonSize - actionButtonSizeTrim;
			}
			else
			{
				overlayActionInputTextHeight = FUI.stringSize(overlayActionInputFont, overlayActionInputText, "loadout-overlay-actioninput-" + hoverElement.itemTitle, descriptionWidth - descriptionPadding * 2f).y;
			}

			// The box is stacked upward from the hover point: bottom padding, action line,
			// description, then top padding. With hoverY 500, hoverHeight 100 and margin 1.2,
			// boxBottom is 380.
			float boxBottom = hoverY - hoverHeight * descriptionVerticalMargin;
			float actionInputBottom = boxBottom - descriptionBottomPadding;
			float actionInputTop = actionInputBottom - overlayActionInputTextHeight;
			float descriptionBottom = actionInputTop;
			float descriptionTop = descriptionBottom - descriptionTextHeight;
			float boxTop = descriptionTop - descriptionTopPadding;

			FUI.draw9Slice(descriptionBackground, hoverX, (boxTop + boxBottom) * 0.5f, Color.white, descriptionWidth, boxBottom - boxTop, 0f);
			FUI.drawString(descriptionFont, descriptionText, "loadout-description-" + hoverElement.itemTitle, hoverX, (descriptionTop + descriptionBottom) * 0.5f, descriptionWidth - descriptionPadding * 2f, descriptionBottom - descriptionTop);
			if (overlayActionInputText != string.Empty)
			{
				if (isController && overlayActionInputText != string.Empty)
				{
					// The icon sits left of the text, and the pair is centred on hoverX.
					Texture buttonIcon = FUI.getInstance().controllerPromptsPrefab.getPromptTexture("Accept1");
					float overlayActionInputTextWidth = actionButtonSize + FUI.stringSize(overlayActionInputFont, overlayActionInputText, "loadout-overlay-action-input-controller-" + hoverElement.itemTitle).x;
					FUI.drawTexture(buttonIcon, hoverX - overlayActionInputTextWidth * 0.5f + actionButtonSize * 0.5f, (actionInputTop + actionInputBottom) * 0.5f, Color.white, actionButtonSize, actionButtonSize);
					FUI.drawString(overlayActionInputFont, overlayActionInputText, "loadout-overlay-action-input-controller-" + hoverElement.itemTitle, hoverX + actionButtonSize * 0.5f, (actionInputTop + actionInputBottom) * 0.5f, overlayActionInputTextWidth - actionButtonSize, actionInputBottom - actionInputTop);
				}
				else
				{
					FUI.drawString(overlayActionInputFont, overlayActionInputText, "loadout-overlay-action-input-" + hoverElement.itemTitle, hoverX, (actionInputTop + actionInputBottom) * 0.5f, descriptionWidth - descriptionPadding * 2f, actionInputBottom - actionInputTop);
				}
			}
		}
	}

	/// <summary>
	/// Returns the element matching the slot's current selection, or null when none matches,
	/// including when the selection is -1.
	/// </summary>
	protected LoadoutElement findEquippedElement(int slotIndex)
	{
		int itemIndex = equipmentSlots.slots[slotIndex].selectedIndex;
		foreach (LoadoutElement element in elements)
		{
			if (element.slotIndex == slotIndex && element.itemIndex == itemIndex)
			{
				return element;
			}
		}
		return null;
	}

	/// <summary>
	/// Hover brightens the base colour by the idle curve, clamped per channel to 0–1.
	/// </summary>
	protected Color getContainerColor(bool hover)
	{
		Color result = backgroundColor;
		if (hover)
		{
			// Loops the curve over its last key time; with the last key at 2 and Time.time 5.3, it
			// evaluates at 1.3.
			float brightness = selectionBrightnessIdle.Evaluate(Time.time % selectionBrightnessIdle.keys[selectionBrightnessIdle.length - 1].time);
			result.r = Mathf.Clamp01(result.r + brightness);
			result.g = Mathf.Clamp01(result.g + brightness);
			result.b = Mathf.Clamp01(result.b + brightness);
		}
		return result;
	}

	/// <summary>
	/// Panel edges are in 1920×1080 layout space, inset on each side by the profile width plus four
	/// gutters.
	/// </summary>
	protected float mainPanelLeft()
	{
		return profile.width + FUI.gutter * 4f;
	}
	protected float mainPanelRight()
	{
		return 1920f - profile.width - FUI.gutter * 4f;
	}
	protected float mainPanelTop()
	{
		return FUI.gutter * 0.5f;
	}
	protected float mainPanelBottom()
	{
		return 1080f - FUI.gutter * 0.5f;
	}

	/// <summary>
	/// Resetting lastHoverElement lets the hover sound play on the first hover after arriving.
	/// </summary>
	public void onNavigateTo()
	{
		WiseGlobal.instance.GetComponent<WiseMusic>().SetPageState(WiseMusic.PAGE_STATE.LOADOUT);
		buildElements();
		lastHoverElement = null;
	}

	public void onArriveAt()
	{

	}

	public void onLeave()
	{

	}

	/// <summary>
	/// For ILL_PREPARED, a random item at rest in its row replaces its slot's selection. Then FOON,
	/// READY_FOR_ANYTHING or neither decides the extra item before the mission starts.
	/// </summary>
	protected void startMission()
	{
		if (character.hasTrait(CharacterTrait.Tag.ILL_PREPARED) && Random.value <= illPreparedChance)
		{
			List<LoadoutElement> potentialElements = new List<LoadoutElement>();

			foreach (LoadoutElement element in elements)
			{
				if (element.equipped == 0f) potentialElements.Add(element);
			}

			if (potentialElements.Count > 0)
			{
				LoadoutElement randomElement = potentialElements[Random.Range(0, potentialElements.Count)];
				equipmentSlots.slots[randomElement.slotIndex].selectedIndex = randomElement.itemIndex;
			}
		}

		if (Campaign.instance.weaponRestriction == Campaign.WeaponRestriction.FOON)
		{
			equipmentSlots.equipFoon();
		}
		else if (character.hasTrait(CharacterTrait.Tag.READY_FOR_ANYTHING))
		{
			equipmentSlots.equipExtraItem();
		}
		else
		{
			equipmentSlots.unequipExtraItem();
		}

		Campaign.instance.startMission();
	}
}
