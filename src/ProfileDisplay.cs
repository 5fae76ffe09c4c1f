/*
 * Draws a character profile screen every frame with immediate-mode FUI calls: a photo at the top,
 * a row of three tabs under it, and the content of the current tab. That content is a biography
 * with traits, status counts with ammunition, or an inventory list. LateUpdate calls draw() when
 * drawsSelf is set. draw() handles tab input, draws the photo and then calls drawTab for each
 * visible tab; the current tab's drawTab call draws its content through drawBio, drawStatus or
 * drawInventory. The hovered row's tooltip and the row tag counter are reset at the start of
 * draw() and used at its end. setNewCharacterSequenceTime sets the photo, trait arrive and trait
 * apply timers that draw() and drawBio read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Draws the in-man-station inventory/status/bio ui.
/// </summary>
public class ProfileDisplay : MonoBehaviour {

    /// <summary>
    /// The integer values double as indices. draw() loops from 0 to COUNT - 1 to split the tab
    /// strip into equal hit areas, and it compares index differences to find which tabs sit next to
    /// the current one. COUNT is not a drawable tab, and NONE means no tab is hovered.
    /// </summary>
    public enum Tab {
        BIO = 0,
        STATUS = 1,
        INV = 2,

        COUNT = 3,
        NONE = -1
    }

    /// <summary>
    /// Tells drawTab how to draw one tab: it picks the drop, the text offset, the colour and the
    /// tag suffix. Only CURRENT also draws the tab's page.
    /// </summary>
    public enum TabMode {
        INACTIVE = 0,
        HOVER = 1,
        CURRENT = 2
    }

    /// <summary>
    /// Chosen by getInventoryMode. drawInventory shows the backpack panel for BACKPACK, and for the
    /// other three modes it shows the pod/parts panel plus the component list below it.
    /// </summary>
    public enum InventoryMode {
        BACKPACK = 0,
        POD_GENERAL = 1,
        PARTS_LOCKER = 2,
        PARTS_RECYCLING = 3
    }

    /// <summary>
    /// Look of one trait box in drawBio, chosen by the trait's alignment: a 9-slice background and
    /// a title font.
    /// </summary>
    [Serializable]
    public class TraitDisplay {
        public Sprite background;
        public TextMeshPro titleFont;
    }

    /// <summary>
    /// A scrollable list panel inside the tab area. types and values are parallel lists that
    /// getInventoryDetails refills before each draw, with values[i] being the count of types[i].
    /// The four margins are insets from the tab rectangle, and title is used to build the
    /// localisation key and the string tag.
    /// </summary>
    [Serializable]
    public class InventoryDetailPanel {
        public System.Collections.Generic.List<FL_UnitType> types = new System.Collections.Generic.List<FL_UnitType>();
        public System.Collections.Generic.List<int> values = new System.Collections.Generic.List<int>();
        public float topMargin;
        public float bottomMargin;
        public float leftMargin;
        public float rightMargin;
        public string title;

        /// <summary>
        /// page is the scroll offset in pixels that is subtracted from every row's y. The origin,
        /// destination and cooldown fields drive an eased move between two page values, with the
        /// cooldown running from 1 down to 0.
        /// </summary>
        private float page;
        private float pageScrollOrigin;
        private float pageScrollDestination;
        private float pageScrollCooldown;

        /// <summary>
        /// Draws the header, then the rows, then the scroll arrows; a press on an arrow changes
        /// page for later calls. The scroll animation only advances inside this method, so it must
        /// be called on every frame the panel is shown.
        /// </summary>
        public void draw(ProfileDisplay parent, FL_PlayerInventory inventory) {
            float left = parent.tabsLeft + leftMargin;
            float right = parent.tabsRight - rightMargin;
            float top = parent.tabsTop + topMargin;
            float bottom = parent.tabsBottom - bottomMargin;

            //Draw the header
            {
                // Header rectangle: the panel margins plus the shared header insets. The bottom is
                // still the panel bottom, so the heading is centred in all the height that remains
                // below its top.
                left = parent.tabsLeft + leftMargin + parent.inventoryHeaderLeftMargin;
                right = parent.tabsRight - rightMargin - parent.inventoryHeaderRightMargin;
                top = parent.tabsTop + topMargin + parent.inventoryHeaderTopMargin;

                float middleX = (left + right) * 0.5f;
                float middleY = (top + bottom) * 0.5f;
                float width = right - left;
                float height = bottom - top;

                FUI.drawString(parent.inventoryHeaderFont, I2.Loc.ScriptLocalization.Get("Profile/" + title + "PanelHeading"), title + " header", middleX, middleY, width, height, color: FUI.colorize(parent.headingColor));
            }

            //Draw the contents
            {
                left = parent.tabsLeft + leftMargin + parent.inventoryDetailLeftMargin;
                right = parent.tabsRight - rightMargin - parent.inventoryDetailRightMargin;
                top = parent.tabsTop + topMargin + parent.inventoryDetailTopMargin;

                float middleX = (left + right) * 0.5f;
                float middleY = (top + bottom) * 0.5f;
                float width = right - left;
                // Visible list height is taken from the screen height, not from bottom. Start from
                // the screen bottom less half a gutter and bottomMargin. Then subtract the list
                // top's distance from the screen top: half a gutter, the photo, a gutter,
                // topMargin and the detail inset. Unlike tabsTop and tabsBottom, it leaves out
                // tabCurrentOffset.
                float height = FUI.height - FUI.gutter * 0.5f - bottomMargin - (FUI.gutter * 0.5f + parent.photoHeight + FUI.gutter + topMargin + parent.inventoryDetailTopMargin);

                // The clip rectangle is one row taller than the computed height, so a row that is
                // only partly in view at the bottom is still drawn and cut at the clip edge.
                FUI.setClipRect(middleX, middleY, width, height + parent.listElementHeight);

                for (int i = 0; i < types.Count; i++) {
                    // Each row's y is its centre: row i sits listElementHeight * i below top,
                    // shifted up by page. The singular name is used only for a count of exactly 1.
                    parent.drawListElement(values[i] > 1 ? types[i].pluralName : types[i].singularName, values[i], left, right, top + parent.listElementHeight * i - page, toolTipLocalizationKey: "Profile/GroupDescription " + title);
                }

                //Pad out to be a little larger than the view area
                for (int i = types.Count; i <= Mathf.Floor(height / parent.listElementHeight); i++) {
                    parent.drawListElement(null, null, left, right, top + parent.listElementHeight * i - page, enabled: false);
                }

                FUI.clearClipRect();                
            }

            //Scroll arrows
            {
                float scrollButtonX = parent.tabsRight - rightMargin - parent.inventoryDetailRightMargin * 0.5f;
                float totalListHeight = (types.Count) * parent.listElementHeight;
                float viewHeight = bottom - top;
                // The largest scroll offset is the total list height minus the view height. When
                // the list fits, this is zero or negative. page < maxPage is then false at page 0,
                // and no down arrow appears.
                float maxPage = Mathf.Max(new float[] { totalListHeight - viewHeight });

                if (page > 0.0f) {
                    if (this.drawScrollButton(parent, scrollButtonX, parent.tabsTop + topMargin + parent.inventoryDetailTopMargin, 1)) {
                        pageScrollCooldown = 1.0f;
                        pageScrollOrigin = page;
                        // A press moves the destination, not the current page, by three quarters
                        // of the view height, clamped at 0. Pressing again during the animation
                        // adds to the earlier destination and restarts the easing from wherever
                        // page is now.
                        pageScrollDestination = Mathf.Max(pageScrollDestination - viewHeight * 0.75f, 0.0f);
                    }
                }
                if (page < maxPage) {
                    if (drawScrollButton(parent, scrollButtonX, parent.tabsBottom - bottomMargin, -1)) {
                        pageScrollCooldown = 1.0f;
                        pageScrollOrigin = page;
                        // The same step as the up arrow, clamped at maxPage so the last row can't
                        // scroll past the bottom of the view.
                        pageScrollDestination = Mathf.Min(pageScrollDestination + viewHeight * 0.75f, maxPage);
                    }
                }
                if (pageScrollCooldown > 0.0f) {
                    // The cooldown falls by Time.fixedUnscaledDeltaTime times
                    // inventoryPanelScrollSpeed on each call and stops at 0. With a speed of 2,
                    // the animation ends once those steps add up to 0.5.
                    pageScrollCooldown = Mathf.Max(pageScrollCooldown - Time.fixedUnscaledDeltaTime * parent.inventoryPanelScrollSpeed, 0.0f);

                    float pageSquint = 1.0f - pageScrollCooldown * pageScrollCooldown;

                    // The easing factor mixes 80% of 1 - c² with 20% of the linear 1 - c, where c
                    // is the cooldown. Example: c = 0.5 gives 0.8 * 0.75 + 0.2 * 0.5 = 0.7, so
                    // page is 70% of the way from origin to destination. At c = 0 it lands exactly
                    // on the destination.
                    page = Mathf.Lerp(pageScrollOrigin, pageScrollDestination, Mathf.Lerp(pageSquint, 1.0f - pageScrollCooldown, 0.2f));
                }
            }
        }

        /// <summary>
        /// The hit area is the arrow texture's size centred on (x, y). yFlip is +1 for the up arrow
        /// and -1 for the down arrow. It picks the shortcut input and, through a negative draw
        /// height, mirrors the texture vertically. Returns true only when FUI reports PRESSED.
        /// </summary>
        private bool drawScrollButton(ProfileDisplay parent, float x, float y, int yFlip) {
            Texture image = parent.inventoryScrollArrow;
            FUI.ButtonState state = FUI.getButtonState(x - image.width * 0.5f, x + image.width * 0.5f, y - image.height * 0.5f, y + image.height * 0.5f, parent.hoverInvScroll, parent.unhoverInvScroll, parent.pressInvScroll, shortcutInput: yFlip > 0 ? "Scroll Up" : "Scroll Down");
            float yOffset = 0;
            // DOWN takes priority over HOVER, and only the hover image gets the vertical nudge
            // from inventoryScrollArrowHoverOffset.
            if ((state & FUI.ButtonState.DOWN) > 0) {
                image = parent.inventoryScrollArrowDown;
            } else if ((state & FUI.ButtonState.HOVER) > 0) {
                image = parent.inventoryScrollArrowHover;
                yOffset = parent.inventoryScrollArrowHoverOffset;
            }
            FUI.drawTexture(image, x, y + yOffset, Color.white, image.width, image.height * yFlip);
            return (state & FUI.ButtonState.PRESSED) > 0;
        }

        /// <summary>
        /// Horizontal centre of the panel's list area, using the same insets as the rows in draw.
        /// </summary>
        public float getMiddleX(ProfileDisplay parent) {
            float left = parent.tabsLeft + leftMargin + parent.inventoryDetailLeftMargin;
            float right = parent.tabsRight - rightMargin - parent.inventoryDetailRightMargin;
            return (left + right) * 0.5f;
        }

        /// <summary>
        /// Right edge of the list area. getItemTargetX returns it for parts and components.
        /// </summary>
        public float getRightX(ProfileDisplay parent) {
            return parent.tabsRight - rightMargin - parent.inventoryDetailRightMargin;
        }

        public float getLineY(ProfileDisplay parent, int line) {
            float top = parent.tabsTop + topMargin + parent.inventoryDetailTopMargin;
            float bottom = parent.tabsBottom - bottomMargin;

            float y = top + (parent.inventoryDetailFont.fontSize + parent.inventoryDetailFont.lineSpacing) * (line + 0.5f);
            float yMax = bottom - (parent.inventoryDetailFont.fontSize + parent.inventoryDetailFont.lineSpacing) * (0.5f);
            return Mathf.Min(y, yMax);
        }
    }

    //General
    [Header("General")]
    public float width = 336.0f;
    /// <summary>
    /// Also places the tab strip, since tabsTop is computed from the bottom of the photo.
    /// </summary>
    public float photoHeight = 284.0f;
    /// <summary>
    /// When false, LateUpdate neither sets the input lock and projection nor draws. Nothing here
    /// draws the panel until draw() is called from outside.
    /// </summary>
    public bool drawsSelf = true;
    public Color shadowColor = Color.cyan;
    public Color highlightColor = Color.green;
    public Color headingColor;

    //Photo and tab buttons
    [Header("Photo")]
    public float photoTextRaise;
    public TextMeshPro photoFont;
    public Texture bioTabTexture;
    public float bioButtonCenter;
    public Texture statusTabTexture;
    public float statusButtonCenter;
    public Texture invTabCampaignTexture;
    public Texture invTabMissionTexture;
    public float invButtonCenter;
    public TextMeshPro tabButtonFont;
    public Color tabButtonTextActiveColor;
    public Color tabButtonTextHoverColor;
    public Color tabButtonTextInactiveColor;
    public Texture tabButtonInactiveBackground;
    public TextMeshPro tabButtonInactiveFont;
    [Header("Tab Buttons")]
    public float inactiveTabDrop = 14.0f;
    public float defaultTabDrop = -5.0f;
    public float hoverTabDrop = 5.0f;
    /// <summary>
    /// Height of the tab hit boxes in draw() and of the tab text rectangle in drawTab.
    /// </summary>
    public float tabButtonHeight = 61.0f;
    public float tabButtonTextInactiveY = 11.0f;
    public float tabButtonTextHoverY = 11.0f;
    public float tabButtonTextCurrentY = 11.0f;
    [Header("Tab Prompt")]
    public float buttonPromptInsetY;
    /// <summary>
    /// Width and height of the controller prompt icon drawn on tabs next to the current one.
    /// </summary>
    public float buttonPromptSize;
    [Header("Tab Audio")]
    public string hoverTabSound;
    public string unhoverTabSound;
    public string pressTabSound;

    //Bio tab
    [Header("Bio")]
    public float bioSummaryTop;
    public float bioSummaryMinHeight;
    public Sprite bioSummaryBackground;
    public FUI.BoxMargin bioNameMargin;
    public float bioNameBackgroundStart;
    public float bioNameBackgroundLeftMargin;
    public float bioNameBackgroundRightMargin;
    public TextMeshPro bioNameFont;
    public FUI.BoxMargin bioIDMargin;
    public TextMeshPro bioIDFont;
    public FUI.BoxMargin bioOffenseMargin;
    public TextMeshPro bioOffenseFont;
    public float bioTraitDrop;
    public float bioTraitMinHeight;
    public Sprite bioTraitBackground;
    public FUI.BoxMargin bioTraitAreaMargin;
    public TextMeshPro bioTraitTitleFont;
    public Vector2 bioTraitAreaTitleOffset;
    public TraitDisplay bioGoodTraitDisplay;
    public TraitDisplay bioBadTraitDisplay;
    public TextMeshPro bioTraitDetailFont;
    public FUI.BoxMargin bioTraitDetailMargin;
    public float bioTraitSpacing = 4.0f;
    public Vector2 bioTraitTitleOffset = new Vector2(55.0f, 11.0f);
    public Texture bioApprovalStamp;
    public float stampAreaBottomMargin;

    //Generic list styles used across inventory panels
    [Header("List")]
    public TextMeshPro listTitleFont;
    public Sprite listElementBackground;
    /// <summary>
    /// Row pitch used throughout. Rows are placed by their centres, while the row background takes
    /// its height from the listElementBackground texture instead.
    /// </summary>
    public float listElementHeight;
    public Color listElementColor;
    public Color listElementAltColor;
    public Color listElementHoverColor;
    public Color listElementDisabledColor;
    public Color listElementTextColor;
    public Color listElementTextHoverColor;
    public Color listElementTextDisabledColor;
    public TextMeshPro listElementFont;
    public FUI.BoxMargin listElementTextMargin;

    //Status and inventory tabs
    [Header("Status")]
    public float statusMainLeftMargin;
    public float statusMainRightMargin;
    public float statusMainFirstTopMargin;
    public float statusMainSecondTopMargin;
    public Vector2 statusAmmoTitleOffset;
    public float statusAmmoLeftMargin;
    public float statusAmmoRightMargin;
    public float statusAmmoTopMargin;
    [Header("Inventory")]
    public float inventoryHeaderLeftMargin;
    public float inventoryHeaderRightMargin;
    public float inventoryHeaderTopMargin;
    public float inventoryDetailLeftMargin;
    public float inventoryDetailRightMargin;
    public float inventoryDetailTopMargin;
    public TextMeshPro inventoryHeaderFont;
    public TextMeshPro inventoryDetailFont;
    public InventoryDetailPanel backpackPanel;
    public InventoryDetailPanel podPartsPanel;
    /// <summary>
    /// Speed of the detail panel scroll ease: the cooldown drops by this times the fixed timestep
    /// on each draw.
    /// </summary>
    public float inventoryPanelScrollSpeed = 2.0f;
    /// <summary>
    /// Extra gap between the bottom of the pod/parts list and the component list header.
    /// </summary>
    public float junkDrop = 12.0f;
    public Texture inventoryScrollArrow;
    public Texture inventoryScrollArrowHover;
    public Texture inventoryScrollArrowDown;
    public float inventoryScrollArrowHoverOffset = -2.0f;
    [Header("Inventory Audio")]
    public string hoverInvScroll;
    public string pressInvScroll;
    public string unhoverInvScroll;

    //Misc
    [Header("Misc")]
    public Tab currentTab;
    /// <summary>
    /// Rebuilt in each draw(). It stays NONE unless the pointer, not a shortcut, is over a tab
    /// button.
    /// </summary>
    public Tab hoverTab = Tab.NONE;
    public Texture defaultPhoto;
    public float backButtonX;
    public float backButtonY;

    //Animations
    [Header("Animation")]
    public AnimationCurve photoAnimation;
    public float photoAnimationDuration;
    public AnimationCurve traitArriveAnimation;
    public float traitArriveDuration;
    public float traitArriveDelay;
    /// <summary>
    /// 1 means the photo print animation is finished. Below 1 the photo is shifted and the tab
    /// buttons are not drawn.
    /// </summary>
    private float photoAnimationAlpha = 1.0f;
    /// <summary>
    /// Time left in the trait arrive phase, counting down to 0. The last* fields keep the earlier
    /// value, so drawBio can spot the frame a trait crosses its threshold and play its sound once.
    /// </summary>
    private float traitArriveAnimationTime;
    private float lastTraitArriveAnimationTime;
    public AnimationCurve traitApplyXAnimation;
    public AnimationCurve traitApplyYAnimation;
    public float traitApplyDuration;
    public float traitApplyDelay;
    /// <summary>
    /// Time left in the trait apply phase. It reaches 0 last, which getNewCharacterSequenceFinished
    /// checks.
    /// </summary>
    private float traitApplyAnimationTime;
    private float lastTraitApplyAnimationTime;
    public Color newCharacterBackground;
    public Color newCharacterBackgroundPositive;
    public Color newCharacterBackgroundNegative;
    public AnimationCurve tabPressRaise;
    public float tabPressRaiseDuration;
    /// <summary>
    /// Runs from 1 to 0 after a tab press. It drives the current tab's raise curve and the fade-in
    /// of the controller prompts.
    /// </summary>
    private float tabPressCooldown;
    /// <summary>
    /// Vertical shift of the current tab while it is drawn. tabsTop and tabsBottom include it, and
    /// drawTab sets it back to 0 before returning.
    /// </summary>
    private float tabCurrentOffset;

    private PageManager pageManager;
    private WorkbenchScreen workbenchParent;
    private WorkbenchScreenV2 workbenchV2Parent;
    private CharacterScreenV2 characterScreenV2Parent;

    /// <summary>
    /// Added to FUI string tags so that the tags of two instances of this component differ.
    /// </summary>
    private string instanceID;
    /// <summary>
    /// Counter for list row tags. draw() resets it to 0 and each labelled row bumps it, so every
    /// row gets its own tag within a frame.
    /// </summary>
    private int currentListReference;

    /// <summary>
    /// Tooltip key chosen by the hovered list row during this draw(), or null for none. draw()
    /// shows it last, over everything else.
    /// </summary>
    private string toolTip;
    private float toolTipTargetX;
    private float toolTipTargetY;
    private float toolTipTargetWidth;
    private float toolTipTargetHeight;
    private FUI.ToolTipLocation toolTipLocation;
    private bool toolTipAlreadyLocalised;
    public string toolTipSound;
    /// <summary>
    /// X of the last tooltip shown, or -1 when none was shown. A new tooltip, or one at a different
    /// x, plays toolTipSound once.
    /// </summary>
    private float lastToolTipX = -1.0f;

    private List<InventoryDetailPanel> detailPanels;

    /// <summary>
    /// Finds the PageManager on this object or a parent, which LateUpdate and the back button use.
    /// It also builds the instance id string that becomes the tag suffix.
    /// </summary>
    public void Start() {
        this.pageManager = GetComponentInParent<PageManager>();

        detailPanels = new List<InventoryDetailPanel>();
        detailPanels.Add(this.podPartsPanel);
        detailPanels.Add(this.backpackPanel);

        instanceID = GetInstanceID().ToString();
    }

    public void setWorkbenchParent(WorkbenchScreen parent) {
        this.workbenchParent = parent;
    }

    public void setWorkbenchV2Parent(WorkbenchScreenV2 parent) {
        this.workbenchV2Parent = parent;
    }

    public void setCharacterScreenV2Parent(CharacterScreenV2 parent) {
        this.characterScreenV2Parent = parent;
    }

    public void LateUpdate() {
        if (this.tabPressCooldown > 0.0f) {
            // Decays the tab raise using unscaled time before drawing. Example: with
            // tabPressRaiseDuration 0.25, the cooldown goes from 1 to 0 in 0.25 unscaled seconds.
            this.tabPressCooldown = Mathf.Max(this.tabPressCooldown - Time.unscaledDeltaTime / this.tabPressRaiseDuration, 0.0f);
        }

        if (this.drawsSelf) {
            if (this.pageManager != null) {
                // Input is locked while the page manager's scroll is not exactly 0, so only the page
                // at rest takes input.
                FUI.setInputLock(this.pageManager.scroll != 0.0f);
                this.pageManager.setFUIProjection(false);
            } else {
                FUI.setInputLock(false);
                FUI.setProjection(1.0f, 1.0f, 0.0f, 0.0f, false, false);
            }

            this.draw();
        }
    }

    /// <summary>
    /// One immediate-mode frame: reset per-frame state, handle tab input, draw the photo, draw the
    /// tabs with the current tab's page, draw the back button, and finally draw the tooltip
    /// gathered during the frame. Returns at once when there is no FUI instance.
    /// </summary>
    public void draw() {
        if (FUI.getInstance() == null) {
            return;
        }

        {
            // Must run before any list row is drawn, because rows take their tags from
            // currentListReference and may set toolTip.
            this.currentListReference = 0;
            this.toolTip = null;
        }

        // While any part of the new-character sequence is running, the view stays on the bio tab.
        if (this.photoAnimationAlpha < 1.0f || this.traitArriveAnimationTime > 0.0f || this.traitApplyAnimationTime > 0.0f) {
            this.currentTab = Tab.BIO;
        }

        //Update tab logic
        {
            // The tab strip is split into COUNT equal hit areas. Example: a width of 336 gives
            // three areas of 112 each, starting at tabsLeft.
            float tabWidth = (this.tabsRight - this.tabsLeft) / (float)Tab.COUNT;
            this.hoverTab = Tab.NONE;

            for (int i = 0; i < (int)Tab.COUNT; i++) {
                Tab currentTab = (Tab)i;
                string hoverSound = string.Empty;
                string unhoverSound = string.Empty;
                string pressSound = string.Empty;
                // Only tabs other than the current one make hover, unhover and press sounds.
                if (currentTab != this.currentTab) {
                    hoverSound = this.hoverTabSound;
                    unhoverSound = this.unhoverTabSound;
                    pressSound = this.pressTabSound;
                }
                string shortcut = null;
                // Only the tabs directly left and right of the current one get a shortcut.
                // Example: with STATUS (1) current, BIO (0) answers "Scroll Left" and INV (2)
                // answers "Scroll Right"; a tab two places away gets none.
                if (((int)currentTab - (int)this.currentTab) == -1) {
                    shortcut = "Scroll Left";
                } else if (((int)currentTab - (int)this.currentTab) == 1) {
                    shortcut = "Scroll Right";
                }
                FUI.ButtonState state = FUI.getButtonState(this.tabsLeft + tabWidth * i, this.tabsLeft + tabWidth * (i + 1), this.tabsTop, this.tabsTop + this.tabButtonHeight, hoverSound, unhoverSound, pressSound, shortcutInput: shortcut);
                // A press made through a shortcut also reports HOVER, so the SHORTCUT flag keeps
                // it from counting as pointer hover.
                if (((state & FUI.ButtonState.HOVER)) > 0 && ((state & FUI.ButtonState.SHORTCUT)) == 0) {
                    this.hoverTab = currentTab;
                }
                if (((state & FUI.ButtonState.PRESSED)) > 0) {
                    this.currentTab = currentTab;
                    this.tabPressCooldown = 1.0f;
                    // At most one tab change per frame. The tabs after the pressed one are not
                    // checked this frame, so they can't set hoverTab.
                    break;
                }
            }
        }

        PlayerPersistence playerPersistence = PlayerPersistence.instance;
        // Relies on PlayerPersistence.instance existing and carrying a Character component.
        Character character = playerPersistence.GetComponent<Character>();
        FUI.beginColorize(this.highlightColor, this.shadowColor);

        //Calculate photo rect
        float topX = FUI.gutter * 0.5f;
        // Photo rectangle: it starts three gutters in from the left and half a gutter down, and it
        // is width by photoHeight. tabsLeft and tabsTop use the same gutters, so the tab strip
        // starts one gutter below it.
        float leftX = FUI.gutter * 3.0f;
        float rightX = leftX + this.width;
        float bottomX = topX + this.photoHeight;
        float middleX = (leftX + rightX) * 0.5f;
        float middleY = (topX + bottomX) * 0.5f;

        //Draw photo
        FUI.drawColor(Color.black, middleX, middleY, width, photoHeight);
        FUI.setClipRect(middleX, middleY, width, photoHeight);
        if (this.photoAnimationAlpha < 1.0f) {
            // While the photo is printing, it is shifted up by photoHeight times the curve value.
            // The clip rectangle set above hides whatever leaves the frame.
            middleY -= this.photoHeight * this.photoAnimation.Evaluate(this.photoAnimationAlpha);
        }
        Texture photoTexture = this.defaultPhoto;
        // The campaign's photo for the character is used when there is a campaign and it returns
        // one; otherwise defaultPhoto is used.
        if (Campaign.instance != null) {
            Texture characterPhoto = Campaign.instance.getCharacterPhoto(character.data.photo);
            if (characterPhoto != null) {
                photoTexture = characterPhoto;
            }
        }
        if (photoTexture != null) {
            FUI.drawTexture(photoTexture, middleX, middleY, Color.white, width, photoHeight);
        }
        FUI.drawString(this.photoFont, character.data.shortName, "photo name", middleX, middleY - this.photoTextRaise + 125.0f, width - 160.0f, 32.0f, alignment: TextAlignmentOptions.Bottom);

        FUI.clearClipRect();

        //Draw tab backgrounds for active and inactive tabs
        {
            // Black backing over the whole tab area, drawn first so the tabs draw over it.
            FUI.drawColor(Color.black, (this.tabsRight + this.tabsLeft) * 0.5f, (this.tabsTop + this.tabsBottom) * 0.5f, this.tabsRight - this.tabsLeft, this.tabsBottom - this.tabsTop);
            // Draw order makes the overlap: inactive tabs from right to left, then the hovered
            // tab, then a black band over the lower half of the tab area, then the current tab and
            // its page on top. All of this waits until the photo animation is done.
            if (this.photoAnimationAlpha >= 1.0f) {
                for (int i = ((int)Tab.COUNT) - 1; i >= 0; i--) {
                    Tab currentTab = (Tab)i;
                    if (currentTab != this.hoverTab && currentTab != this.currentTab) {
                        //Draw tab
                        this.drawTab(currentTab, TabMode.INACTIVE);
                    }
                }
                if (this.hoverTab != Tab.NONE && this.hoverTab != this.currentTab) {
                    this.drawTab(this.hoverTab, TabMode.HOVER);
                }
                FUI.drawColor(Color.black, (this.tabsLeft + this.tabsRight) * 0.5f, this.tabsTop + (this.tabsBottom - this.tabsTop) * 0.75f, this.width, (this.tabsBottom - this.tabsTop) * 0.5f);
                if (this.currentTab != Tab.NONE) {
                    this.drawTab(this.currentTab, TabMode.CURRENT);
                }
            }
        }

        // Ends the colourising begun before the photo, so the back button and tooltip are drawn
        // without it.
        FUI.endColorize();

        //Back button
        if (this.pageManager != null) {
            // The back button appears only when this page has a PageManager that has a previous
            // page. It uses that page's labels and goes back through onPrevButton.
            PageManager previousPage = this.pageManager.getPrevious();
            if (previousPage != null) {
                if (FUI.drawButton(previousPage.getPrevLabel(), previousPage.getPrevSubLabel(), FUI.gutter * 3.0f + this.backButtonX, FUI.gutter * 0.5f + this.backButtonY, 0.0f, 0.0f, tooltip: "Previous Page")) {
                    this.pageManager.onPrevButton();
                }
            }
        }

        if (this.toolTip != null) {
            FUI.drawToolTip(toolTip, this.toolTipTargetX, this.toolTipTargetY, this.toolTipTargetWidth, this.toolTipTargetHeight, this.toolTipLocation, this.toolTipAlreadyLocalised);
            // Only the x position is compared. Moving to a row whose tooltip lands at the same x
            // plays no new sound.
            if (this.lastToolTipX != this.toolTipTargetX) {
                AkSoundEngine.PostEvent(this.toolTipSound, this.gameObject);
                this.lastToolTipX = this.toolTipTargetX;
            }
        } else {
            this.lastToolTipX = -1.0f;
        }
    }

    /// <summary>
    /// Draws one tab button. In CURRENT mode it also draws that tab's page, so the page content is
    /// only ever drawn through this call.
    /// </summary>
    private void drawTab(Tab tab, TabMode mode) {
        Texture tabIcon = null;
        string text = string.Empty;
        string textTag = string.Empty;
        float tabX = 0;
        float tabY = 0;
        float tabTop = 0;
        // The inventory is fetched for every tab, but the inventory mode is only worked out for
        // INV and then passed to drawInventory.
        FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
        InventoryMode inventoryMode = InventoryMode.POD_GENERAL;
        Color textColor = Color.black;

        switch (tab) {
            case Tab.BIO: {
                tabIcon = this.bioTabTexture;
                text = I2.Loc.ScriptLocalization.Get("Profile/Bio");
                textTag = "BioButton";
                tabX = this.bioButtonCenter + this.tabsLeft;
                break;
            }
            case Tab.STATUS: {
                tabIcon = this.statusTabTexture;
                text = I2.Loc.ScriptLocalization.Get("Profile/StatusTab");
                textTag = "StatusButton";
                tabX = this.statusButtonCenter + this.tabsLeft;
                break;
            }
            case Tab.INV: {
                inventoryMode = this.getInventoryMode(inventory);
                // Without a campaign, or during a mission, the mission icon is used, matching
                // getInventoryMode returning BACKPACK in the same cases.
                tabIcon = (Campaign.instance == null || Campaign.instance.inMission) ? this.invTabMissionTexture : this.invTabCampaignTexture;
                text = I2.Loc.ScriptLocalization.Get("Profile/Inv");
                textTag = "InvButton";
                tabX = this.invButtonCenter + this.tabsLeft;
                break;
            }
        }

        switch (mode) {
            case TabMode.CURRENT: {
                tabTop = this.defaultTabDrop;
                tabY = this.tabButtonTextCurrentY;
                textColor = FUI.colorize(this.tabButtonTextActiveColor);
                textTag += "C";
                break;
            }
            case TabMode.HOVER: {
                tabTop = this.hoverTabDrop;
                tabY = this.tabButtonTextHoverY;
                textColor = FUI.colorize(this.tabButtonTextHoverColor);
                textTag += "H";
                break;
            }
            case TabMode.INACTIVE: {
                tabTop = this.inactiveTabDrop;
                tabY = this.tabButtonTextInactiveY;
                textColor = FUI.colorize(this.tabButtonTextInactiveColor);
                textTag += "I";
                break;
            }
        }

        // The clip is set before tabCurrentOffset is updated below. It therefore uses the offset
        // of 0 left by the previous drawTab call, while the tab and its content move.
        this.clipToTabs();

        if (mode == TabMode.CURRENT && this.tabPressCooldown > 0.0f) {
            // The curve is read at progress 1 - cooldown, which runs from 0 to 1. Its value is
            // negated, so a positive curve value moves tabsTop and tabsBottom, and so the whole
            // current page, upward.
            this.tabCurrentOffset = -this.tabPressRaise.Evaluate(1.0f - this.tabPressCooldown);
        } else {
            this.tabCurrentOffset = 0.0f;
        }

        if (mode == TabMode.CURRENT) {
            // The current tab draws its own icon centred across the whole strip. The other tabs
            // draw the shared inactive background at their own centre, tinted with the text
            // colour.
            FUI.drawTexture(tabIcon, (this.tabsLeft + this.tabsRight) * 0.5f, this.tabsTop + tabIcon.height * 0.5f + tabTop, Color.white, tabIcon.width, tabIcon.height);
        } else {
            FUI.drawTexture(this.tabButtonInactiveBackground, tabX, this.tabsTop + this.tabButtonInactiveBackground.height * 0.5f + tabTop, textColor, this.tabButtonInactiveBackground.width, this.tabButtonInactiveBackground.height);
        }
        // The text rectangle loses twice the drop in height, so tabs that drop lower get a smaller
        // text box.
        FUI.drawString(mode == TabMode.CURRENT ? this.tabButtonFont : this.tabButtonInactiveFont, text, textTag, tabX, this.tabsTop + this.tabButtonHeight * 0.5f + tabTop + tabY, this.width, this.tabButtonHeight - tabTop * 2.0f, color: textColor);

        if (mode == TabMode.CURRENT) {
            PlayerPersistence playerPersistence = PlayerPersistence.instance;
            Character character = playerPersistence.GetComponent<Character>();
            FL_PlayerDamageHandler damageHandler = playerPersistence.GetComponent<FL_PlayerDamageHandler>();
            Upgrades upgrades = playerPersistence.GetComponent<Upgrades>();
            switch (this.currentTab) {
                case Tab.BIO: {
                    this.drawBio(character);
                    break;
                }
                case Tab.STATUS: {
                    this.drawStatus(character, inventory, damageHandler, upgrades);
                    break;
                }
                case Tab.INV: {
                    this.drawInventory(inventory, inventoryMode);
                    break;
                }
            }
        }

        // Resets the offset so that the prompts below, the other tabs and the rest of draw() see
        // tabsTop and tabsBottom at rest.
        this.tabCurrentOffset = 0;

        FUI.clearClipRect();

        // Prompts appear only on tabs next to the current one and on controller input. Their alpha
        // is 1 - tabPressCooldown, so after a tab change they fade in as the raise settles.
        if (FUI.usingControllerPrompts() && mode != TabMode.CURRENT) {
            string prompt = null;
            switch (tab) {
                case Tab.BIO: {
                    if (this.currentTab == Tab.STATUS) {
                        prompt = "Left DPad Alt";
                    }
                    break;
                }
                case Tab.STATUS: {
                    if (this.currentTab == Tab.BIO) {
                        prompt = "Right DPad Alt";
                    } else if (this.currentTab == Tab.INV) {
                        prompt = "Left DPad Alt";
                    }
                    break;
                }
                case Tab.INV: {
                    if (this.currentTab == Tab.STATUS) {
                        prompt = "Right DPad Alt";
                    }
                    break;
                }
            }
            if (prompt != null) {
                Texture promptTexture = FUI.getInstance().controllerPromptsPrefab.getPromptTextureDirect(prompt);
                if (promptTexture != null) {
                    Color promptColor = Color.white;
                    promptColor.a = 1.0f - this.tabPressCooldown;
                    FUI.drawTexture(promptTexture, tabX, this.tabsTop + this.buttonPromptInsetY, promptColor, this.buttonPromptSize, this.buttonPromptSize);
                }
            }
        }
    }

    private void clipToTabs() {
        FUI.setClipRect((this.tabsLeft + this.tabsRight) * 0.5f, (this.tabsTop + this.tabsBottom) * 0.5f, this.tabsRight - this.tabsLeft, this.tabsBottom - this.tabsTop);
    }

    /// <summary>
    /// Top of the tab strip, shifted by the current tab's raise while drawTab runs.
    /// </summary>
    public float tabsTop {
        get { return this.tabButtonTop(); }
    }

    public float tabsBottom {
        // Bottom of the tab area: half a gutter above the screen bottom, plus the same raise
        // offset, so content tied to the bottom moves with the tab too.
        get { return FUI.height - FUI.gutter * 0.5f + tabCurrentOffset; }
    }

    public float tabsLeft {
        // Matches the photo's left edge, so photo and tabs share a column width apart.
        get { return FUI.gutter * 3.0f; }
    }

    public float tabsRight {
        get { return this.tabsLeft + this.width; }
    }

    private float tabButtonTop() {
        // Half a gutter, the photo, then one more gutter: the strip starts one gutter below the
        // photo.
        return FUI.gutter * 0.5f + this.photoHeight + FUI.gutter + this.tabCurrentOffset;
    }

    private float tabButtonBottom() {
        return this.tabButtonTop() + this.tabButtonHeight;
    }

    #region Bio Tab

    /// <summary>
    /// Draws a summary box sized to the name, ID and offense text. Below it comes a fixed-height
    /// trait area, where each trait box arrives and then slides into place on the sequence timers,
    /// followed by an approval stamp once every arrived trait is applied. It updates the last*
    /// timers at the end, so it must run once per frame for the trait sounds to fire once.
    /// </summary>
    private void drawBio(Character character) {
        float top = 0;

        //Bio id text
        top = this.bioSummaryTop + this.tabsTop;

        //Full name
        string fullName = character.data.firstName + " " + character.data.surname;

        //Id
        string idString = I2.Loc.ScriptLocalization.Get("Profile/PrisonerTitle") + ": " + character.data.ID;

        //Offense
        string offenseString = I2.Loc.ScriptLocalization.Get("Profile/Offense") + ": " + I2.Loc.ScriptLocalization.Get("Offense/" + character.data.offense);

        {
            float idHeight = 0;

            idHeight += this.bioNameMargin.top + this.bioNameMargin.bottom;

            // Each string is measured at the tab width less its own left and right margins. The
            // same width is used when it is drawn, so measured and drawn heights match.
            Vector2 size = FUI.stringSize(this.bioNameFont, fullName, "profileBioName size test", this.tabsRight - this.tabsLeft - this.bioNameMargin.left - this.bioNameMargin.right);
            float nameFontHeight = size.y;
            idHeight += nameFontHeight;

            idHeight += this.bioIDMargin.top + this.bioIDMargin.bottom;

            float idFontHeight = FUI.stringSize(this.bioIDFont, idString, "profileBioID size test", this.tabsRight - this.tabsLeft - this.bioIDMargin.left - this.bioIDMargin.right).y;
            idHeight += idFontHeight;

            idHeight += this.bioOffenseMargin.top + this.bioOffenseMargin.bottom;

            float offenseFontHeight = FUI.stringSize(this.bioOffenseFont, offenseString, "profileBioOffense size test", this.tabsRight - this.tabsLeft - this.bioOffenseMargin.left - this.bioOffenseMargin.right).y;
            idHeight += offenseFontHeight;
            // The summary box is never shorter than bioSummaryMinHeight, even when the text needs
            // less.
            idHeight = Mathf.Max(this.bioSummaryMinHeight, idHeight);

            float summaryTop = top;
            FUI.draw9Slice(this.bioSummaryBackground, (this.tabsLeft + this.tabsRight) * 0.5f, top + idHeight * 0.5f, Color.white, this.bioSummaryBackground.texture.width, idHeight);

            //Name background
            {
                float originalTop = top;

                // A black band goes behind the name only when the name block (margins plus text)
                // is taller than bioNameBackgroundStart. It runs from that start to the block's
                // bottom. Example: margins 10 and 6 with a 30-pixel name give 46; with a start of
                // 40 the band covers 40 to 46 below the box top.
                if (this.bioNameMargin.top + nameFontHeight + this.bioNameMargin.bottom > this.bioNameBackgroundStart) {
                    float nameBackgroundTop = originalTop + this.bioNameBackgroundStart;
                    float nameBackgroundBottom = originalTop + this.bioNameMargin.top + nameFontHeight + this.bioNameMargin.bottom;
                    float nameBackgroundLeft = this.tabsLeft + this.bioNameBackgroundLeftMargin;
                    float nameBackgroundRight = this.tabsRight + this.bioNameBackgroundRightMargin;
                    FUI.drawColor(Color.black, (nameBackgroundLeft + nameBackgroundRight) * 0.5f, (nameBackgroundTop + nameBackgroundBottom) * 0.5f, nameBackgroundRight - nameBackgroundLeft, nameBackgroundBottom - nameBackgroundTop);
                }
            }

            //Name
            top += this.bioNameMargin.top;
            FUI.drawString(this.bioNameFont, fullName, "profileBioName-" + instanceID, (this.tabsRight - this.bioNameMargin.right + (this.tabsLeft + this.bioNameMargin.left)) * 0.5f, top + nameFontHeight * 0.5f, this.tabsRight - this.tabsLeft - this.bioNameMargin.left - this.bioNameMargin.right, nameFontHeight, color: FUI.colorize(this.headingColor));
            top += nameFontHeight + this.bioNameMargin.bottom;

            //Id
            top += this.bioIDMargin.top;
            FUI.drawString(this.bioIDFont, idString, "profileBioID-" + instanceID, (this.tabsRight - this.bioIDMargin.right + (this.tabsLeft + this.bioIDMargin.left)) * 0.5f, top + idFontHeight * 0.5f, this.tabsRight - this.tabsLeft - this.bioIDMargin.left - this.bioIDMargin.right, idFontHeight);
            top += idFontHeight + this.bioIDMargin.bottom;

            //Offense
            top += this.bioOffenseMargin.top;
            FUI.drawString(this.bioOffenseFont, offenseString, "profileBioOffense-" + instanceID, (this.tabsRight - this.bioOffenseMargin.right + (this.tabsLeft + this.bioOffenseMargin.left)) * 0.5f, top + offenseFontHeight * 0.5f, this.tabsRight - this.tabsLeft - this.bioOffenseMargin.left - this.bioOffenseMargin.right, offenseFontHeight);

            // Jumps to the box bottom instead of keeping the running text position, so any padding
            // from the minimum height is kept before the trait area.
            top = summaryTop + idHeight;
        }

        top += this.bioTraitDrop;

        //Trait area
        float bioTraitHeight = this.bioTraitMinHeight;

        // Bottom of the trait area, which is fixed at bioTraitMinHeight whatever the trait count.
        // The stamp is fitted above it.
        float maxTop = top + bioTraitHeight;

        this.clipToTabs();

        FUI.draw9Slice(this.bioTraitBackground, (this.tabsLeft + this.tabsRight) * 0.5f, top + bioTraitHeight * 0.5f, Color.white, this.bioTraitBackground.texture.width, bioTraitHeight);
        // Centring a rectangle the size of the tab area at top plus half its height puts that
        // rectangle's top edge at top + offset.y. The title's position is therefore set by the
        // offset rather than by the area's size.
        FUI.drawString(this.bioTraitTitleFont, I2.Loc.ScriptLocalization.Get("profile/TraitAreaTitle"), "profile-trait-area-title-" + instanceID, (this.tabsLeft + this.tabsRight) * 0.5f + this.bioTraitAreaTitleOffset.x, top + (this.tabsBottom - this.tabsTop) * 0.5f + this.bioTraitAreaTitleOffset.y, this.tabsRight - this.tabsLeft, this.tabsBottom - this.tabsTop);

        // Traits are drawn with clipping and colourising paused, so they can slide in from outside
        // the tab area and keep their own colours. The resume calls after the loop bring both back
        // for the stamp.
        FUI.pauseClipRect();
        FUI.pauseColorize();

        bool allTraitsApplied = true;

        //Draw traits
        {
            top += this.bioTraitAreaMargin.top;

            for (int i = 0; i < character.data.traits.Count; i++) {
                CharacterTrait trait = character.data.traits[i];
                if (trait == null) {
                    // A null trait takes no space and plays no animation, but it keeps its index,
                    // so later traits still use i for their delays.
                    continue;
                }

                if (i > 0) {
                    top += this.bioTraitSpacing;
                }

                //Fetch trait details
                TraitDisplay displayParams = trait.alignment == CharacterTrait.Alignment.NEGATIVE ? (this.bioBadTraitDisplay) : (this.bioGoodTraitDisplay);
                string localizedName = I2.Loc.ScriptLocalization.Get("Character Trait/" + trait.tag);
                string localizedDetail = I2.Loc.ScriptLocalization.Get("Character Trait Tooltip/" + trait.tag);

                //Measure total area
                float widthLeft = this.tabsLeft + this.bioTraitAreaMargin.left;
                float widthRight = this.tabsRight - this.bioTraitAreaMargin.right;
                float detailLeft = widthLeft + this.bioTraitDetailMargin.left;
                float detailRight = widthRight - this.bioTraitDetailMargin.right;
                float detailWidth = detailRight - detailLeft;
                float detailHeight = FUI.stringSize(this.bioTraitDetailFont, localizedDetail, "profile-bio-trait-detail-" + trait.tag + "-" + this.instanceID, detailWidth).y;
                float boxTop = top;
                float boxBottom = boxTop + this.bioTraitDetailMargin.top + detailHeight + this.bioTraitDetailMargin.bottom;
                // The layout moves on before the arrive check. Traits that haven't arrived yet
                // still hold their space, and arrived traits keep their final positions.
                top = boxBottom;

                //Arrive animation
                float arriveAlpha = Mathf.Clamp01((this.getTotalTraitArriveTime() - this.traitArriveAnimationTime - i * this.traitArriveDelay) / this.traitArriveDuration);
                if (arriveAlpha <= 0.0f) {
                    continue;
                }
                float arriveOffset = this.traitArriveAnimation.Evaluate(arriveAlpha);
                boxTop += arriveOffset;
                boxBottom += arriveOffset;

                //Apply animation
                float applyAlpha = Mathf.Clamp01((this.getTotalTraitApplyTime() - this.traitApplyAnimationTime - i * this.traitApplyDelay) / this.traitApplyDuration);
                // Only traits that have arrived reach this line, so a trait not yet shown does not
                // stop the stamp.
                allTraitsApplied &= applyAlpha == 1.0f;
                float applyOffset = this.traitApplyXAnimation.Evaluate(applyAlpha);
                widthLeft += applyOffset;
                widthRight += applyOffset;
                detailLeft += applyOffset;
                detailRight += applyOffset;
                applyOffset = this.traitApplyYAnimation.Evaluate(applyAlpha);
                boxTop += applyOffset;
                boxBottom += applyOffset;

                //Sounds
                float lastArriveAlpha = Mathf.Clamp01((this.getTotalTraitArriveTime() - this.lastTraitArriveAnimationTime - i * this.traitArriveDelay) / this.traitArriveDuration);
                // The sound plays on the first frame a trait's alpha rises above 0 compared with
                // the last stored time. The apply sound below works the same way at 1.
                if (arriveAlpha > 0.0f && lastArriveAlpha <= 0.0f) {
                    AkSoundEngine.PostEvent(trait.alignment == CharacterTrait.Alignment.NEGATIVE ? "Play_Negative_Trait" : "Play_Positive_Trait", this.gameObject);
                }
                float lastApplyAlpha = Mathf.Clamp01((this.getTotalTraitApplyTime() - this.lastTraitApplyAnimationTime - i * this.traitApplyDelay) / this.traitApplyDuration);
                if (applyAlpha >= 1.0f && lastApplyAlpha < 1.0f) {
                    AkSoundEngine.PostEvent("Play_Trait_Apply", this.gameObject);
                }

                //Draw trait
                FUI.draw9Slice(displayParams.background, (widthLeft + widthRight) * 0.5f, (boxTop + boxBottom) * 0.5f, Color.white, widthRight - widthLeft, boxBottom - boxTop);
                // A screen-sized rectangle centred half a screen past the wanted corner puts its
                // top-left at (widthLeft + offset.x, boxTop + offset.y). The title is placed by
                // that corner without being measured.
                FUI.drawString(displayParams.titleFont, localizedName, "profile-bio-trait-title-" + trait.tag + "-" + this.instanceID, widthLeft + this.bioTraitTitleOffset.x + FUI.width * 0.5f, boxTop + this.bioTraitTitleOffset.y + FUI.height * 0.5f, FUI.width, FUI.height);
                float detailTop = boxTop + this.bioTraitDetailMargin.top;
                float detailBottom = boxBottom - this.bioTraitDetailMargin.bottom;
                FUI.drawString(this.bioTraitDetailFont, localizedDetail, "profile-bio-trait-detail-" + trait.tag + "-" + this.instanceID, (detailLeft + detailRight) * 0.5f, (detailTop + detailBottom) * 0.5f, detailWidth, detailHeight);
            }
        }

        FUI.resumeColorize();
        FUI.resumeClipRect();

        //Stamp
        {
            top = top + this.bioTraitAreaMargin.bottom;
            float stampTop = top;
            float stampBottom = maxTop - this.stampAreaBottomMargin;
            if (allTraitsApplied) {
                // The stamp is never enlarged. It shrinks to fit the space between the last trait
                // and maxTop less stampAreaBottomMargin, and it is skipped when no space is left.
                // Example: a texture 100 high with 60 pixels free gives a scale of 0.6.
                float scale = Mathf.Min(this.bioApprovalStamp.height, stampBottom - stampTop) / this.bioApprovalStamp.height;
                if (scale > 0.0f) {
                    FUI.drawTexture(this.bioApprovalStamp, (this.tabsLeft + this.tabsRight) * 0.5f, (stampTop + stampBottom) * 0.5f, Color.white, this.bioApprovalStamp.width * scale, this.bioApprovalStamp.height * scale);
                }
            }
        }

        FUI.clearClipRect();
        // Stored so that the next frame's sound checks compare against this frame's timers.
        lastTraitArriveAnimationTime = traitArriveAnimationTime;
        lastTraitApplyAnimationTime = traitApplyAnimationTime;
    }

    #endregion

    /// <summary>
    /// The overloads chain down to the label/string version. Unit name becomes unit type, which
    /// becomes a count through getUnitCount and then a formatted string. This entry drops
    /// toolTipLocalizationKey, and the unit-type step adds its own "Profile/UnitDescription" key.
    /// </summary>
    private void drawListElement(string unitName, FL_PlayerInventory inventory, float left, float right, float y, bool useAltColors = false, bool disableIfZero = true, string toolTipLocalizationKey = null) {
        this.drawListElement(inventory.GetUnitType(unitName) as FL_UnitType, inventory, left, right, y, useAltColors, disableIfZero);
    }

    private void drawListElement(FL_UnitType unitType, FL_PlayerInventory inventory, float left, float right, float y, bool useAltColors = false, bool disableIfZero = true) {
        int count = this.getUnitCount(unitType, inventory);
        this.drawListElement(unitType.pluralName, count, left, right, y, useAltColors, disableIfZero, toolTipLocalizationKey: "Profile/UnitDescription " + unitType.name);
    }

    private void drawListElement(string label, int value, float left, float right, float y, bool useAltColours = false, bool disableIfZero = true, string toolTipLocalizationKey = null) {
        // A zero count shows "-", and other counts are grouped, so 1234 becomes "1,234". The row
        // is disabled only when disableIfZero is set and the value is 0.
        this.drawListElement(label, value == 0 ? "-" : value.ToString("#,##0"), left, right, y, useAltColours, disableIfZero && value == 0 ? false : true, toolTipLocalizationKey);
    }
    private void drawListElement(string label, string value, float left, float right, float y, bool useAltColours = false, bool enabled = true, string toolTipLocalizationKey = null) {
        // The final overload. Base, alternate or disabled colours are chosen first, and pointer
        // hover over a labelled row replaces them with the hover colours.
        Color backColor = useAltColours ? this.listElementAltColor : this.listElementColor;
        Color textColor = this.listElementTextColor;
        if (!enabled) {
            backColor = this.listElementDisabledColor;
            textColor = this.listElementTextDisabledColor;
        }
        bool hovered = false;
        // Rows without a label are never hovered and have no text, which is how the blank padding
        // rows in the detail panel and status list stay inert.
        if (label != null && label != string.Empty && ((FUI.getButtonState(left, right, y - this.listElementHeight * 0.5f, y + this.listElementHeight * 0.5f, string.Empty, string.Empty, string.Empty, false) & FUI.ButtonState.HOVER) != 0)) {
            backColor = this.listElementHoverColor;
            textColor = this.listElementTextHoverColor;
            // Every hovered row with a key overwrites the tooltip fields, so within a frame the
            // last one drawn wins. draw() reads them at its end.
            if (toolTipLocalizationKey != null) {
                this.toolTip = toolTipLocalizationKey;
                this.toolTipTargetX = left + right * 0.5f;
                this.toolTipTargetY = y;
                this.toolTipTargetWidth = right - left;
                this.toolTipTargetHeight = this.listElementHeight;
                this.toolTipLocation = FUI.ToolTipLocation.ABOVE;
                this.toolTipAlreadyLocalised = false;
                hovered = true;
            }
        }
        // The background height comes from the sprite's texture, not from listElementHeight, so
        // the row pitch and the visual height can differ.
        FUI.draw9Slice(this.listElementBackground, (left + right) * 0.5f, y, backColor, right - left, this.listElementBackground.texture.height);
        if (label != null && label != string.Empty) {
            // The tag is built from currentListReference and instanceID, so rows in the same frame
            // get distinct tags as long as draw() reset the counter.
            string tag = "profile-list-element-" + currentListReference + "-" + instanceID + "-";
            currentListReference++;
            textColor = FUI.colorize(textColor);
            string labelTag = tag + "label";
            string valueTag = tag + "value";
            FUI.drawString(this.listElementFont, label, labelTag, (left + this.listElementTextMargin.left + right - this.listElementTextMargin.right) * 0.5f, y + (this.listElementTextMargin.top - this.listElementTextMargin.bottom) * 0.5f, right - this.listElementTextMargin.right - left - this.listElementTextMargin.left, this.listElementHeight - this.listElementTextMargin.top - this.listElementTextMargin.bottom, color: textColor, alignment: TextAlignmentOptions.MidlineLeft);
            // The label and the value share one rectangle, left- and right-aligned, so a long
            // label can run into the value.
            FUI.drawString(this.listElementFont, value, valueTag, (left + this.listElementTextMargin.left + right - this.listElementTextMargin.right) * 0.5f, y + (this.listElementTextMargin.top - this.listElementTextMargin.bottom) * 0.5f, right - this.listElementTextMargin.right - left - this.listElementTextMargin.left, this.listElementHeight - this.listElementTextMargin.top - this.listElementTextMargin.bottom, color: textColor, alignment: TextAlignmentOptions.MidlineRight);

            if (hovered) {
                // After the label is drawn, the tooltip is centred over the label text's measured
                // width rather than over the whole row.
                this.toolTipTargetX = FUI.stringWidth(labelTag) * 0.5f + left + this.listElementTextMargin.left;
            }
        }
    }

    #region Status Tab

    /// <summary>
    /// Draws two groups of fixed rows: health, fuel, food and nanobots, then, in the alternate
    /// colour, warp, torpedo and resurrect. Below them comes an ammunition list. getItemTargetY
    /// repeats these row positions, so the two must change together.
    /// </summary>
    void drawStatus(Character character, FL_PlayerInventory inventory, FL_PlayerDamageHandler damageHandler, Upgrades upgrades) {
        //Draw main list
        {
            float top = this.tabsTop + this.statusMainFirstTopMargin;
            float left = this.tabsLeft + this.statusMainLeftMargin;
            float right = this.tabsRight - this.statusMainRightMargin;

            {
                // Current health is rounded up and maximum health rounded down, both floored at 0.
                // Example: 12.3 of 50.9 shows "13/50". Only a current health below or at 0 shows
                // the bold zero text.
                int health = Mathf.CeilToInt(Mathf.Max(damageHandler.CurrentHealth, 0.0f));
                int maxHealth = Mathf.FloorToInt(Mathf.Max(damageHandler.MaxHealth, 0.0f));
                string healthLabel = health.ToString("#,##0") + "/" + maxHealth.ToString("#,##0");
                if (health == 0) {
                    healthLabel = "<b>" + I2.Loc.ScriptLocalization.Get("Profile/HealthCountZero") + "</b>";
                }
                this.drawListElement(I2.Loc.ScriptLocalization.Get("Profile/HealthLabel"), healthLabel, left, right, top, toolTipLocalizationKey: "Profile/UnitDescription Health");
                top += this.listElementHeight;
            }

            {
                int fuelCount = this.getUnitCount("Fuel", inventory);
                string fuelText = string.Empty;
                // Three forms: bold zero text, singular text or plural text, with "COUNT" in the
                // localised string replaced by the grouped count.
                if (fuelCount <= 0) {
                    fuelText = "<b>" + I2.Loc.ScriptLocalization.Get("Profile/FuelCountZero") + "</b>";
                } else if (fuelCount == 1) {
                    fuelText = I2.Loc.ScriptLocalization.Get("Profile/FuelCountSingular").Replace("COUNT", fuelCount.ToString("#,##0"));
                } else {
                    fuelText = I2.Loc.ScriptLocalization.Get("Profile/FuelCount").Replace("COUNT", fuelCount.ToString("#,##0"));
                }
                this.drawListElement(I2.Loc.ScriptLocalization.Get("Profile/FuelLabel"), fuelText, left, right, top, toolTipLocalizationKey: "Profile/UnitDescription Fuel");
                top += this.listElementHeight;
            }

            {
                int foodCount = this.getUnitCount("Food", inventory);
                string foodText = string.Empty;
                if (foodCount <= 0) {
                    foodText = "<b>" + I2.Loc.ScriptLocalization.Get("Profile/FoodCountZero") + "</b>";
                } else if (foodCount == 1) {
                    foodText = I2.Loc.ScriptLocalization.Get("Profile/FoodCountSingular").Replace("COUNT", foodCount.ToString("#,##0"));
                } else {
                    foodText = I2.Loc.ScriptLocalization.Get("Profile/FoodCount").Replace("COUNT", foodCount.ToString("#,##0"));
                }
                this.drawListElement(I2.Loc.ScriptLocalization.Get("Profile/FoodLabel"), foodText, left, right, top, toolTipLocalizationKey: "Profile/UnitDescription Food");
                top += this.listElementHeight;
            }
            // Passing disableIfZero: false keeps the row enabled even when the count is 0, so it
            // still shows "-" in the normal colour.
            this.drawListElement("Nanobot", inventory, left, right, top, disableIfZero: false);
            top += this.listElementHeight;


            // The second group restarts from its own margin instead of following the first, so the
            // two groups can be laid out independently.
            top = this.tabsTop + this.statusMainSecondTopMargin;
            this.drawListElement("Warp", inventory, left, right, top, true, disableIfZero: false);
            top += this.listElementHeight;
            this.drawListElement("Torpedo", inventory, left, right, top, true, disableIfZero: false);
            top += this.listElementHeight;
            this.drawListElement("Resurrect", inventory, left, right, top, true, disableIfZero: false);
            top += this.listElementHeight;
        }

        //Draw ammunition
        {
            // Placed by its top-left corner with the same screen-sized rectangle trick used for
            // the trait titles.
            FUI.drawString(this.listTitleFont, I2.Loc.ScriptLocalization.Get("Profile/AmmunitionTitle"), "profile-ammunition-title", this.tabsLeft + this.statusAmmoTitleOffset.x + FUI.width * 0.5f, this.tabsTop + this.statusAmmoTitleOffset.y + FUI.height * 0.5f, FUI.width, FUI.height, color: FUI.colorize(this.headingColor));

            //Set up metrics
            float left = this.tabsLeft + this.statusAmmoLeftMargin;
            float right = this.tabsRight - this.statusAmmoRightMargin;
            float top = this.tabsTop + this.statusAmmoTopMargin;
            int missingCount = 0;
            foreach (vp_UnitBankInstance ammunitionType in inventory.UnitBankInstances) {
                if (ammunitionType.UnitType is AmmoItem) {
                    AmmoItem item = ammunitionType.UnitType as AmmoItem;
                    int count = this.getUnitCount(item, inventory);
                    // An ammo type is listed when it has an upgrade level above 0 or a non-zero
                    // count. The others are only counted.
                    if (upgrades.getLevel(ammunitionType.Type) > 0 || count > 0) {                        
                        this.drawListElement(item, inventory, left, right, top);
                        top += this.listElementHeight;
                    } else {
                        missingCount += 1;
                    }
                }
            }

            // One disabled, unlabelled row for each hidden ammo type, so the list always has as
            // many rows as there are ammo unit banks.
            for (int i = 0; i < missingCount; i++) {
                string label = null;
                string value = null;
                this.drawListElement(label, value, left, right, top, enabled: false);
                top += this.listElementHeight;
            }
        }
    }

    #endregion

    /// <summary>
    /// Returns the total count of a given unit that the player has in their inventory and that has not been awarded in a care package yet.
    /// </summary>
    private int getUnitCount(string title, FL_PlayerInventory inventory) {
        // The subtraction happens only when a CharacterScreenV2 parent has been set. Otherwise
        // this is the plain inventory count.
        int count = inventory.GetUnitCount(title);
        if (this.characterScreenV2Parent != null) {
            count -= this.characterScreenV2Parent.countUnawardedCarePackageItems(inventory.GetUnitType(title) as FL_UnitType, count);
        }
        return count;
    }

    /// <summary>
    /// Returns the total count of a given unit that the player has in their inventory and that has not been awarded in a care package yet.
    /// </summary>
    private int getUnitCount(FL_UnitType unitType, FL_PlayerInventory inventory) {
        int count = inventory.getUnitCount(unitType);
        if (this.characterScreenV2Parent != null) {
            count -= this.characterScreenV2Parent.countUnawardedCarePackageItems(unitType, count);
        }
        return count;
    }

    #region Inventory Tab

    /// <summary>
    /// Checked in order: no campaign or in a mission gives the backpack, no workbench parent gives
    /// the general pod view, and then the older workbench's recycling flag or the newer workbench's
    /// state picks locker or recycling. The older workbench wins if both are set.
    /// </summary>
    private InventoryMode getInventoryMode(FL_PlayerInventory inventory) {
        if (Campaign.instance == null || Campaign.instance.inMission) {
            return InventoryMode.BACKPACK;
        } else if (this.workbenchParent == null && this.workbenchV2Parent == null) {
            return InventoryMode.POD_GENERAL;
        } else if (this.workbenchParent != null) {
            return this.workbenchParent.getPartsRecycling() ? InventoryMode.PARTS_RECYCLING : InventoryMode.PARTS_LOCKER;
        } else {
            switch (this.workbenchV2Parent.getState()) {
                case WorkbenchScreenV2.State.PARTS: {
                    return InventoryMode.PARTS_LOCKER;
                }
                case WorkbenchScreenV2.State.RECYCLING: {
                    return InventoryMode.PARTS_RECYCLING;
                }
                default: {
                    return InventoryMode.POD_GENERAL;
                }
            }
        }
    }

    void drawInventory(FL_PlayerInventory inventory, InventoryMode mode) {
        if (mode == InventoryMode.BACKPACK) {
            // The backpack panel is refilled from the mission inventory on each frame before it
            // draws.
            this.getInventoryDetails(ref this.backpackPanel.types, ref this.backpackPanel.values, inventory.missionInventory);
            this.backpackPanel.draw(this, inventory);
        }
        if (mode == InventoryMode.POD_GENERAL || mode == InventoryMode.PARTS_LOCKER || mode == InventoryMode.PARTS_RECYCLING) {
            // All three pod modes draw the same panel from every part, followed by the component
            // list. The mode itself changes nothing further here.
            this.getInventoryDetails(ref this.podPartsPanel.types, ref this.podPartsPanel.values, inventory.getAllPartsAsFLUnits());
            this.podPartsPanel.draw(this, inventory);

            //Draw header
            {
                float left = this.tabsLeft + this.podPartsPanel.leftMargin + this.inventoryHeaderLeftMargin;
                float right = this.tabsRight - this.podPartsPanel.rightMargin - this.inventoryHeaderRightMargin;
                // The junk header starts half a row below the pod panel's bottom edge, plus the
                // header inset and junkDrop, and runs to tabsBottom.
                float top = this.tabsBottom - this.podPartsPanel.bottomMargin + this.listElementHeight * 0.5f + inventoryHeaderTopMargin + this.junkDrop;
                float bottom = this.tabsBottom;

                float middleX = (left + right) * 0.5f;
                float middleY = (top + bottom) * 0.5f;
                float width = right - left;
                float height = bottom - top;

                FUI.drawString(this.inventoryHeaderFont, I2.Loc.ScriptLocalization.Get("Profile/PodJunkPanelHeading"), "PodJunk header", middleX, middleY, width, height, color: FUI.colorize(this.headingColor));
            }

            //Draw contents
            {
                float left = this.tabsLeft + this.podPartsPanel.leftMargin + this.inventoryDetailLeftMargin;
                float right = this.tabsRight - this.podPartsPanel.rightMargin - this.inventoryDetailRightMargin;
                // The header inset is added and then subtracted, so this is tabsBottom -
                // bottomMargin + half a row + junkDrop + inventoryDetailTopMargin. Rows are
                // centred from there, one pitch apart, in Names.ALL_COMPONENTS order.
                float top = this.tabsBottom - this.podPartsPanel.bottomMargin + this.listElementHeight * 0.5f + this.inventoryHeaderTopMargin + this.junkDrop + this.inventoryDetailTopMargin - this.inventoryHeaderTopMargin;

                float middleX = (left + right) * 0.5f;

                float middleY = top;
                for (int i = 0; i < Names.ALL_COMPONENTS.Length; i++) {
                    string componentType = Names.ALL_COMPONENTS[i];
                    int count = inventory.GetUnitCount(componentType);
                    string componentName = string.Empty;
                    // Exactly one uses the plain name. Zero or several use the "_COLLECTIVE" name,
                    // falling back to the plain name when that localises to an empty string.
                    if (count == 1) {
                        componentName = I2.Loc.ScriptLocalization.Get("Component/" + componentType);
                    } else {
                        string collectiveName = I2.Loc.ScriptLocalization.Get("Component/" + componentType + "_COLLECTIVE");
                        if (collectiveName != string.Empty) {
                            componentName = collectiveName;
                        } else {
                            componentName = I2.Loc.ScriptLocalization.Get("Component/" + componentType);
                        }
                    }
                    this.drawListElement(componentName, count, left, right, middleY + this.listElementHeight * i, toolTipLocalizationKey: "Profile/GroupDescription Materials");
                }
            }
        }
    }

    /// <summary>
    /// Counts the repeated entries in units, where each entry is one unit, and writes the distinct
    /// types sorted by singularName into types, with their counts at the same index in values. The
    /// lists are filled in place, grown with placeholders and trimmed at the end, so both keep the
    /// same length.
    /// </summary>
    private void getInventoryDetails(ref List<FL_UnitType> types, ref List<int> values, List<FL_UnitType> units) {
        Dictionary<FL_UnitType, int> typeToCountDict = new Dictionary<FL_UnitType, int>();
        foreach (FL_UnitType unitType in units) {
            if (typeToCountDict.ContainsKey(unitType)) {
                typeToCountDict[unitType] = typeToCountDict[unitType] + 1;
            } else {
                typeToCountDict.Add(unitType, 1);
            }
        }
        List<FL_UnitType> orderedTypeList = new List<FL_UnitType>(typeToCountDict.Keys);
        // Sorted by singular name, so the panel order doesn't depend on the order units arrive in.
        orderedTypeList.Sort((FL_UnitType a, FL_UnitType b) => { return a.singularName.CompareTo(b.singularName); });

        //Extend arrays
        int i = 0;
        int count = types.Count;
        foreach (FL_UnitType type in orderedTypeList) {
            int value = typeToCountDict[type];
            if (value == 0) {
                continue;
            }

            // Grows both lists by one placeholder whenever the write index reaches their current
            // length.
            for (; count <= i; count++) {
                types.Add(null);
                values.Add(0);
            }

            types[i] = type;
            values[i] = value;
            i++;
        }

        // Trims leftovers from a longer earlier fill. Example: lists of 5 with 3 types now remove
        // entries 3 and 4.
        if (count > i) {
            types.RemoveRange(i, count - i);
            values.RemoveRange(i, count - i);
        }
    }

    /// <summary>
    /// Right edge of the row where an item of this type is listed: the pod panel for parts and
    /// components, the ammo list for ammo, and the main status list for anything else. index is not
    /// used.
    /// </summary>
    public float getItemTargetX(FL_UnitType type, int index) {
        if (type is PartItem) {
            return this.podPartsPanel.getRightX(this);
        } else if (type is ComponentItem) {
            return this.podPartsPanel.getRightX(this);
        } else if (type is AmmoItem) {
            return this.tabsRight - this.statusAmmoRightMargin;
        }
        return this.tabsRight - this.statusMainRightMargin;
    }

    /// <summary>
    /// Screen y of the row for this type, matching the layouts in drawInventory and drawStatus.
    /// Returns 0 when no row is found.
    /// </summary>
    public float getItemTargetY(FL_UnitType type, int index) {
        if (type is PartItem) {
            // Parts use line positions from the detail font's pitch, not listElementHeight.
            return this.podPartsPanel.getLineY(this, index);
        } else if (type is ComponentItem) {
            int componentIndex = 0;
            for (int i = 0; i < Names.ALL_COMPONENTS.Length; i++) {
                if (type.name == Names.ALL_COMPONENTS[i]) {
                    componentIndex = i;
                    break;
                }
            }

            // A component's row is its index in Names.ALL_COMPONENTS. A name not in that list uses
            // index 0.
            return this.tabsBottom - this.podPartsPanel.bottomMargin + this.inventoryDetailTopMargin + this.listElementHeight * (componentIndex + 0.5f);
        } else if (type is AmmoItem) {
            float top = this.tabsTop + this.statusAmmoTopMargin;
            int ammoCount = 0;
            FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
            Upgrades upgrades = PlayerPersistence.instance.GetComponent<Upgrades>();
            foreach (vp_UnitBankInstance ammunitionType in inventory.UnitBankInstances) {
                // Only ammo types with an upgrade level above 0 are counted and matched here.
                // Types shown in drawStatus only because of their count are not.
                if (ammunitionType.UnitType is AmmoItem && upgrades.getLevel(ammunitionType.Type) > 0) {
                    if (ammunitionType.UnitType == type) {
                        return this.listElementHeight * (ammoCount + 0.5f) + top;
                    }
                    ammoCount++;
                }
            }
        } else {
            // Fixed row indices from drawStatus: fuel, food and nanobots are rows 1 to 3 of the
            // first group (health is row 0), and warp, torpedo and resurrect are rows 0 to 2 of
            // the second.
            switch (type.name) {
                case "Fuel": {
                    return this.tabsTop + this.statusMainFirstTopMargin + this.listElementHeight * 1.0f;
                }
                case "Food": {
                    return this.tabsTop + this.statusMainFirstTopMargin + this.listElementHeight * 2.0f;
                }
                case "Nanobot": {
                    return this.tabsTop + this.statusMainFirstTopMargin + this.listElementHeight * 3.0f;
                }
                case "Warp": {
                    return this.tabsTop + this.statusMainSecondTopMargin + this.listElementHeight * 0.0f;
                }
                case "Torpedo": {
                    return this.tabsTop + this.statusMainSecondTopMargin + this.listElementHeight * 1.0f;
                }
                case "Resurrect": {
                    return this.tabsTop + this.statusMainSecondTopMargin + this.listElementHeight * 2.0f;
                }
            }
        }
        return 0.0f;
    }

    /// <summary>
    /// Parts and components are shown on the inventory tab, and every other type on the status tab.
    /// </summary>
    public Tab getItemTargetTab(FL_UnitType type) {
        if (type is PartItem || type is ComponentItem) {
            return Tab.INV;
        }
        return Tab.STATUS;
    }

    #endregion

    #region Player Creation Sequence

    /// <summary>
    /// The arrive phase lasts one duration plus one delay for each trait after the first. Example:
    /// duration 0.5, delay 0.25 and 3 traits give 1.0. With 0 or 1 traits it is just the duration.
    /// </summary>
    public float getTotalTraitArriveTime() {
        float total = this.traitArriveDuration;
        PlayerPersistence playerPersistence = PlayerPersistence.instance;
        Character character = playerPersistence.GetComponent<Character>();
        {
            int traitCount = character.data.traits.Count;
            if (traitCount > 1) {
                total += this.traitArriveDelay * (traitCount - 1);
            }
        }
        return total;
    }

    /// <summary>
    /// The apply phase is built the same way, from the apply duration and delay.
    /// </summary>
    public float getTotalTraitApplyTime() {
        float total = this.traitApplyDuration;
        PlayerPersistence playerPersistence = PlayerPersistence.instance;
        Character character = playerPersistence.GetComponent<Character>();
        {
            int traitCount = character.data.traits.Count;
            if (traitCount > 1) {
                total += this.traitApplyDelay * (traitCount - 1);
            }
        }
        return total;
    }

    /// <summary>
    /// time is the seconds since the sequence began. The photo takes the first
    /// photoAnimationDuration, then the trait arrive phase runs, and after that the apply phase.
    /// The print sound plays when a positive time comes in while the photo alpha is still exactly
    /// 0.
    /// </summary>
    public void setNewCharacterSequenceTime(float time) {
        if (time > 0.0f && this.photoAnimationAlpha == 0.0f) {
            AkSoundEngine.PostEvent("Play_Print_Character_Photo", this.gameObject);
        }

        this.photoAnimationAlpha = Mathf.Clamp01(time / this.photoAnimationDuration);

        this.lastTraitArriveAnimationTime = this.traitArriveAnimationTime;
        // Time left in the arrive phase stays at its full total until the photo is done, then
        // falls to 0. Example: photo 1.0 and arrive total 2.0: time 0 gives 2.0 (clamped), time
        // 1.5 gives 1.5 and time 3 gives 0.
        this.traitArriveAnimationTime = Mathf.Clamp((this.getTotalTraitArriveTime() - time) + this.photoAnimationDuration, 0.0f, this.getTotalTraitArriveTime());

        this.lastTraitApplyAnimationTime = this.traitApplyAnimationTime;
        // The apply phase waits for both the photo and the arrive phase. With photo 1.0, arrive
        // 2.0 and apply 1.5, it stays at 1.5 until time 3 and reaches 0 at time 4.5.
        this.traitApplyAnimationTime = Mathf.Clamp((this.getTotalTraitApplyTime() - time) + this.photoAnimationDuration + this.getTotalTraitArriveTime(), 0.0f, this.getTotalTraitApplyTime());
    }

    /// <summary>
    /// Jumps every timer to its finished state, and also the last* copies, so no arrive or apply
    /// sounds fire on the next draw.
    /// </summary>
    public void skipNewCharacterSequence() {
        this.photoAnimationAlpha = 1.0f;
        this.traitArriveAnimationTime = 0.0f;
        this.lastTraitArriveAnimationTime = 0.0f;
        this.traitApplyAnimationTime = 0.0f;
        this.lastTraitApplyAnimationTime = 0.0f;
    }

    public bool getNewCharacterSequenceFinished() {
        // True once the apply phase has no time left, which is also the state after
        // skipNewCharacterSequence.
        return this.traitApplyAnimationTime <= 0.0f;
    }

    public UnityEngine.Color getNewCharacterBackgroundColour() {
        // The special colour applies only after the photo is done and while traits are still
        // arriving. It follows the trait that is currently arriving.
        if (this.photoAnimationAlpha == 1.0f && this.traitArriveAnimationTime > 0.0f) {
            PlayerPersistence playerPersistence = PlayerPersistence.instance;
            Character character = playerPersistence.GetComponent<Character>();
            List<CharacterTrait> traits = character.data.traits;
            // The index of the arriving trait is the elapsed arrive time divided by the delay,
            // rounded down and capped at the last trait. Example: total 2.0, 1.2 left and delay
            // 0.5 give 0.8 / 0.5 = 1.6, which is trait 1.
            CharacterTrait trait = traits[Mathf.Min(Mathf.FloorToInt((this.getTotalTraitArriveTime() - this.traitArriveAnimationTime) / this.traitArriveDelay), traits.Count - 1)];
            return trait.alignment != CharacterTrait.Alignment.NEGATIVE ? this.newCharacterBackgroundPositive : this.newCharacterBackgroundNegative;
        }
        return this.newCharacterBackground;
    }

    #endregion
}
