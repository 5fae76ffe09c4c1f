/*
 * A workbench slot for one upgrade line, named by baseUpgradeName; refreshUpgrades reads the
 * player's level and finds the built and next upgrades. A state machine in Update moves the
 * visuals through the AnimState stages toward a target. Within each stage animAlpha runs from 0 to
 * 1 over a configured time, sound events are posted on transitions, and refreshDisplay sets the
 * glow, unknown, blueprint and item images. setDisplay jumps straight to a state, while animateTo
 * sets a target that Update walks toward after an optional delay. Pointer and submit events drive
 * hover scaling, pressed tints, the overlay and building. init must supply the owning screen
 * before display or click code runs.
 */
using I2.Loc;
using TMPro;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class UpgradeElement : MonoBehaviour, System.IComparable<UpgradeElement>, IPointerClickHandler, ISubmitHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Update walks these stages in declared order. BUILT moves back to DISCOVERING when given
        /// any target other than UNDISCOVERED.
        /// </summary>
        public enum AnimState { UNDISCOVERED, DISCOVERING, COLLECTING, COLLECTING_COMPLETION, BUILDABLE, BUILDING, BUILT }

        /// <summary>
        /// Reads straight from the next upgrade, so it needs refreshUpgrades to have found one.
        /// </summary>
        public bool isProgress { get { return m_nextUpgrade.isProgress; } }
        public Upgrade builtUpgrade { get { return m_builtUpgrade; } }
        public Upgrade nextUpgrade { get { return m_nextUpgrade; } }

        [Header("Main")]
        public string       baseUpgradeName;

        [Header("Display")]
        public UpgradeOverlay  overlay;
        /// <summary>
        /// applyRandomRotation picks an angle uniformly within half this value either way; 10 gives
        /// -5 to +5 degrees.
        /// </summary>
        public float        randomItemRotation          = 10;   // Degrees SHORTLY (+/-) (NOT +/-360*)
        public float        randomBlueprintRotation     = 5;    // Degrees SHORTLY (+/-) (NOT +/-360*)
        public float        hoverAnimTime               = 0.2f; // Seconds
        public float        hoverScale                  = 1.5f; // Factor
        public float        discoveryAnimTime           = 0.5f; // Seconds
        public float        collectingAnimTime          = 1;    // Seconds
        public float        buildableAnimTime           = 1;    // Seconds
        /// <summary>
        /// While BUILDABLE, the glow alpha is rerolled each frame within [1 - flicker, 1]; 0.5
        /// gives 0.5 to 1.
        /// </summary>
        public float        buildableGlowFlicker        = 0.5f; // Alpha 
        public float        buildAnimTime               = 1;    // Seconds
        public Color        buildAnimItemColour         = Color.yellow;

        [Header("Audio")]
        public string       reveal;
        public string       collecting;
        public string       readyToBuild;
        public string       build;
        public string       hoverBlueprint;
        public string       hoverBlueprintReady;
        public string       hoverItem;
        public string       cantBuild;

        [Header("Sub Objects")]
        public GameObject   glow;
        public GameObject   unknown;
        public GameObject   blueprint;
        /// <summary>
        /// One object per level: a built level N shows items[N - 1], and the BUILDING stage shows
        /// items[currentLevel].
        /// </summary>
        public GameObject[] items;

        /// <summary>
        /// Filled lazily by getBaseUpgrade.
        /// </summary>
        private Upgrade         baseUpgrade;
        /// <summary>
        /// The player's level for this line; 0 when nothing is built or no name is set.
        /// </summary>
        private int             currentLevel;
        private GameObject      item;
        private Upgrade         m_builtUpgrade;
        private Upgrade         m_nextUpgrade;
        /// <summary>
        /// Seconds left before the state machine advances; it counts down only while animating.
        /// </summary>
        private float           animDelay;
        private bool            _isAnimating;
        private AnimState       animState;
        /// <summary>
        /// Progress from 0 to 1 within the current stage; in COLLECTING it is the fraction of the
        /// phase collected.
        /// </summary>
        private float           animAlpha;
        private AnimState       targetAnimState;
        /// <summary>
        /// The state and alpha Update stops at, set by animateTo.
        /// </summary>
        private float           targetAnimAlpha;
        private WorkbenchScreen screen;
        private bool            pointerOver;
        private bool            pointerDown;
        /// <summary>
        /// Ramps from 0 to 1 while hovered, snaps to 0 on exit, and drives the scale curve in
        /// refreshDisplay.
        /// </summary>
        private float           hoverAlpha;
        /// <summary>
        /// Scratch values reused to avoid allocating a new colour or vector each frame.
        /// </summary>
        private Color           tempColour;
        private Vector3         tempVector3;
        private RectTransform   rectTransform;
        private Image           glowImage;
        private Image           blueprintImage;
        private Image           itemImage;
        private AudioSource     audioSource;

        public Upgrade getBaseUpgrade()
        {
            // Looks up level 1 of the line. With an empty name it stays null. A lookup that
            // returns null is tried again on the next call.
            if (baseUpgrade == null && baseUpgradeName.Length > 0)
            {
                baseUpgrade = Campaign.instance.getPlayer().GetComponent<Upgrades>().findUpgrade(Upgrade.getLevelName(baseUpgradeName, 1));
            }
            return baseUpgrade;
        }

        private void OnEnable()
        {
            // Requires glow and blueprint to be assigned, since their Image components are cached
            // here for refreshDisplay.
            rectTransform   = GetComponent<RectTransform>();
            glowImage       = glow.GetComponent<Image>();
            blueprintImage  = blueprint.GetComponent<Image>();
            audioSource     = GetComponent<AudioSource>(); 
        }

        private void Start()
        {
            // The rotation is randomised once here and again on every pointer exit.
            applyRandomRotation();
        }

        public void init(WorkbenchScreen screen)
        {
            this.screen = screen;
        }

        public void refreshUpgrades()
        {
            if (baseUpgradeName.Length > 0)
            {
                Upgrades playerUpgrades     = Campaign.instance.getPlayer().GetComponent<Upgrades>();

                // The built upgrade is the current level and the next is one above it; for
                // example, level 2 gives built level 2 and next level 3. Level 0 leaves built
                // null.
                currentLevel                = playerUpgrades.getLevel(baseUpgradeName);
                if (currentLevel > 0)
                {
                    m_builtUpgrade              = playerUpgrades.findUpgrade(Upgrade.getLevelName(baseUpgradeName, currentLevel));
                }
                else
                {
                    m_builtUpgrade = null;
                }
                m_nextUpgrade               = playerUpgrades.findUpgrade(Upgrade.getLevelName(baseUpgradeName, currentLevel+1));
            }
            else
            {
                currentLevel                = 0;
                m_builtUpgrade              = null;
                m_nextUpgrade               = null;
            }
        }

        private void Update ()
        {
            var dt          = Time.deltaTime;
            var doRefresh   = false;

            // Hover growth is skipped while UNDISCOVERED. With hoverAnimTime 0.2 at about 60
            // frames per second it reaches 1 in roughly 12 frames.
            if (pointerOver && animState != AnimState.UNDISCOVERED && hoverAlpha < 1)
            {
                hoverAlpha  = Mathf.Min( hoverAlpha + dt / hoverAnimTime, 1 );
                doRefresh   = true;
            }

            if (isAnimating())
            {
                // Delayed
                if (animDelay > 0)
                {
                    // The collecting sound is posted on the frame the delay runs out, but only if
                    // the stage is already COLLECTING.
                    animDelay   = Mathf.Max(animDelay - dt, 0);
                    if (animDelay <= 0 && animState == AnimState.COLLECTING)
                    {
                        AkSoundEngine.PostEvent(collecting, gameObject);
                    }
                }

                // Immediate
                if (animState == AnimState.BUILDABLE && targetAnimState == AnimState.BUILT)
                {
                    AkSoundEngine.PostEvent(build, gameObject);
                    animState = AnimState.BUILDING;                    
                    animAlpha = 0;
                }

                // At most one stage step runs per frame once any delay has ended.
                if (animDelay <= 0)
                {
                    // From UNDISCOVERED, any other target always passes through DISCOVERING and
                    // COLLECTING, even when the target is BUILDABLE or BUILT.
                    if (animState == AnimState.UNDISCOVERED)
                    {
                        // UNDISCOVERED
                        if (targetAnimState == AnimState.UNDISCOVERED)
                        {
                            _isAnimating = false;
                        }
                        else
                        {
                            AkSoundEngine.PostEvent(reveal, gameObject);
                            animState = AnimState.DISCOVERING; 
                            animAlpha = 0;
                        }
                    }
                    else if (animState == AnimState.DISCOVERING)
                    {
                        // DISCOVERING
                        animAlpha = Mathf.Min(animAlpha + dt / discoveryAnimTime, 1);
                        if (animAlpha >= 1)
                        {
                            animState = AnimState.COLLECTING;
                            animAlpha = 0;
                        }
                    }
                    else if (animState == AnimState.COLLECTING)
                    {
                        // COLLECTING
                        animAlpha = Mathf.Min(animAlpha + dt / collectingAnimTime, 1);
                        // The stage stops at the target fraction. For example, a target of 0.4
                        // with collectingAnimTime 1 stops after about 0.4 seconds with alpha
                        // clamped to exactly 0.4. A later target of 0.7 resumes from 0.4. Targets
                        // past COLLECTING run to 1 and then to completion.
                        if (targetAnimState == AnimState.COLLECTING && targetAnimAlpha <= animAlpha)
                        {
                            animAlpha = targetAnimAlpha;
                            _isAnimating = false;
                        }
                        else if (animAlpha >= 1)
                        {
                            AkSoundEngine.PostEvent(readyToBuild, gameObject);
                            animState = AnimState.COLLECTING_COMPLETION;
                            animAlpha = 0;
                        }
                    }
                    else if (animState == AnimState.COLLECTING_COMPLETION)
                    {
                        // COLLECTING COMPLETION
                        animAlpha = Mathf.Min(animAlpha + dt / buildableAnimTime, 1);
                        if (animAlpha >= 1)
                        {
                            // At the end of completion, a BUILDABLE target stops here and a BUILT
                            // target begins building.
                            if (targetAnimState == AnimState.BUILDABLE)
                            {
                                animState = AnimState.BUILDABLE;
                                animAlpha = 0;
                                _isAnimating = false;
                            }
                            else if (targetAnimState == AnimState.BUILT)
                            {
                                AkSoundEngine.PostEvent(build, gameObject);
                                animState = AnimState.BUILDING;
                                animAlpha = 0;
                            }
                        }
                    }
                    else if (animState == AnimState.BUILDING)
                    {
                        // BUILDING
                        animAlpha = Mathf.Min(animAlpha + dt / buildAnimTime, 1);
                        if (animAlpha >= 1)
                        {
                            animState = AnimState.BUILT;
                            animAlpha = 0;
                            _isAnimating = false;
                            // Once building finishes, the levels are re-read. If a further upgrade
                            // exists, the element animates toward its state with no delay, so it
                            // can go from BUILT straight into DISCOVERING again.
                            refreshUpgrades();
                            if (nextUpgrade != null)
                            {
                                animateTo(nextUpgrade.state, 0);
                            }
                        }
                    }
                    else
                    {
                        // BUILT
                        if (targetAnimState == AnimState.UNDISCOVERED)
                        {
                            _isAnimating = false;
                        }
                        else
                        {
                            AkSoundEngine.PostEvent(reveal, gameObject);
                            animState = AnimState.DISCOVERING; 
                            animAlpha = 0;
                        }
                    }

                    // Every stage step redraws, including the one that stops animating.
                    doRefresh = true;
                }
            }

            // BUILDABLE redraws every frame so the glow keeps flickering.
            if (animState == AnimState.BUILDABLE)
            {
                // Constant animation
                doRefresh = true;
            }

            if (doRefresh)
            {
                refreshDisplay();
            }
        }

        /// <summary>
        /// Sorts by anchorMin.y descending, then anchorMin.x ascending, giving top-to-bottom,
        /// left-to-right order. For example, A at (0.2, 0.8) comes before B at (0.1, 0.5) because A
        /// is higher.
        /// </summary>
        public int CompareTo(UpgradeElement other)
        {
            RectTransform   thisRect    = GetComponent<RectTransform>();
            RectTransform   otherRect   = other.GetComponent<RectTransform>();
            int             horiz       = thisRect.anchorMin.x.CompareTo(otherRect.anchorMin.x);
            int             vert        = -thisRect.anchorMin.y.CompareTo(otherRect.anchorMin.y); // I want A before B so A 'is less than' B

            return vert == 0 ? horiz : vert; 
        }

        public void stopAnimating()
        {
            // Leaves the current stage and alpha as they are; only the state machine in Update
            // halts.
            _isAnimating = false;
        }

        public void setDisplay(Upgrade.State state)
        {
            // Snaps the current stage with no animation. It does not change the target or
            // _isAnimating.
            animState           = targetAnimStateFrom(state);
            animAlpha           = targetAnimAlphaFrom(state);
            refreshDisplay();
        }

        public void animateTo(Upgrade.State state, float delay)
        {
            // Only the target changes; Update moves from the current stage toward it.
            animDelay           = delay;
            _isAnimating        = true;
            targetAnimState     = targetAnimStateFrom(state);
            targetAnimAlpha     = targetAnimAlphaFrom(state);
        }

        public bool isAnimating()
        { 
            return _isAnimating; 
        }

        void displayBuiltItem()
        {
            // Every item is hidden first, so at most one item stays active.
            foreach (GameObject i in items)
            {
                i.SetActive(false);
            }
            // When the next upgrade is discovered, the built item shrinks to 0.75, tilts -30
            // degrees and shifts toward the bottom-left so the blueprint shows beside it.
            // Otherwise it is centred at full size. Both branches replace the random rotation on
            // the shown item.
            if (m_builtUpgrade != null && ! m_builtUpgrade.hidden)
            {
                item = items[currentLevel - 1];
                if (m_nextUpgrade != null && m_nextUpgrade.state.phase != Upgrade.State.Phase.UNDISCOVERED)
                {
                    item.transform.localScale       = new Vector3(0.75f, 0.75f);
                    item.transform.localRotation    = Quaternion.Euler(0, 0, -30);
                    RectTransform itemTransform     = item.GetComponent<RectTransform>();
                    itemTransform.anchorMin         = new Vector2(-0.2f, -0.2f);
                    itemTransform.anchorMax         = new Vector2(0.6f, 0.6f);
                }
                else
                {
                    item.transform.localScale       = new Vector3(1, 1);
                    item.transform.localRotation    = Quaternion.Euler(0, 0, 0);
                    RectTransform itemTransform     = item.GetComponent<RectTransform>();
                    itemTransform.anchorMin         = new Vector2(0.1f, 0.1f);
                    itemTransform.anchorMax         = new Vector2(0.9f, 0.9f);
                }
                item.SetActive(true);
                itemImage = item.GetComponent<Image>();
            }
            else
            {
                // With nothing built, or a hidden built upgrade, no item is shown; itemImage is
                // not cleared here.
                item = null;
            }
        }

        /// <summary>
        /// Resets every item to the centred, unrotated layout and shows the item of the level being
        /// built. currentLevel still holds the old level during BUILDING, so level 1 built shows
        /// items[1].
        /// </summary>
        void displayNextItem()
        {
            foreach (GameObject i in items)
            {
                i.transform.localScale      = new Vector3(1, 1);
                i.transform.localRotation   = Quaternion.Euler(0, 0, 0);
                RectTransform itemTransform = i.GetComponent<RectTransform>();
                itemTransform.anchorMin     = new Vector2(0.1f, 0.1f);
                itemTransform.anchorMax     = new Vector2(0.9f, 0.9f);
                i.SetActive(false);
            }
            item                            = items[currentLevel];
            item.SetActive(true);
            itemImage                       = item.GetComponent<Image>();
        }

        void refreshDisplay()
        {
            // af falls from 1 to 0 as the stage progresses, so anything scaled by it fades out.
            var af = 1 - animAlpha;
            switch (animState)
            {
                case AnimState.UNDISCOVERED:
                    glow.SetActive(false);
                    unknown.SetActive(true);
                    blueprint.SetActive(false);
                    displayBuiltItem();
                    break;

                case AnimState.DISCOVERING:
                    glow.SetActive(true);
                    tempColour      = Color.white;
                    // The white glow fades out while the blueprint shifts from green to black.
                    tempColour.a    = af;
                    glowImage.color = tempColour;
                    unknown.SetActive(false);
                    blueprint.SetActive(true);
                    tempColour      = Color.black;
                    tempColour.g    = af;
                    blueprintImage.color = tempColour;
                    displayBuiltItem();
                    break;

                case AnimState.COLLECTING:
                    glow.SetActive(false);
                    unknown.SetActive(false);
                    blueprint.SetActive(true);
                    tempColour      = Color.black;
                    // The red channel tracks collected progress; for example, half collected gives
                    // (0.5, 0, 0). Pressing adds a green tint of 0.25.
                    tempColour.r    = animAlpha;
                    tempColour.g    = pointerDown ? 0.25f : 0;
                    blueprintImage.color = tempColour;
                    displayBuiltItem();
                    break;

                case AnimState.COLLECTING_COMPLETION:
                    glow.SetActive(true);
                    tempColour      = Color.white;
                    glowImage.color = tempColour;
                    unknown.SetActive(false);
                    blueprint.SetActive(true);
                    tempColour      = Color.blue;
                    // The blueprint goes from cyan to blue while the glow stays fully white.
                    tempColour.g    = af;
                    blueprintImage.color = tempColour;
                    displayBuiltItem();
                    break;

                case AnimState.BUILDABLE:
                    glow.SetActive(true);
                    tempColour = Color.white;
                    // The flicker is held while the screen reports it is animating, leaving the
                    // glow steady.
                    if (! screen.getIsAnimating())
                    {
                        tempColour.a    = 1 - Random.value * buildableGlowFlicker;
                    }
                    glowImage.color = tempColour;
                    unknown.SetActive(false);
                    blueprint.SetActive(true);
                    tempColour      = Color.blue;
                    tempColour.g    = pointerDown ? 0.5f : 0;
                    blueprintImage.color = tempColour;
                    displayBuiltItem();
                    break;

                case AnimState.BUILDING:
                    glow.SetActive(true);
                    tempColour      = Color.white;
                    tempColour.a    = af;
                    glowImage.color = tempColour;
                    unknown.SetActive(false);
                    blueprint.SetActive(false);
                    displayNextItem();
                    // This nested lerp runs from white at the start (af = 1) through a tint of
                    // buildAnimItemColour to black at the end (af = 0). At af = 0.5 it gives half
                    // the colour plus a quarter white. Ending on black matches the BUILT display.
                    tempColour      = Color.Lerp(Color.Lerp(Color.black, buildAnimItemColour, af), Color.Lerp(buildAnimItemColour, Color.white, af), af);
                    itemImage.color = tempColour;
                    break;

                default:
                    glow.SetActive(false);
                    unknown.SetActive(false);
                    blueprint.SetActive(false);
                    displayBuiltItem();
                    if (itemImage != null)
                    {
                        itemImage.color = Color.black;
                    }
                    break;
            }



            // Scale is 1 + (1 - cos(1.5πh)·(1-h)²)·(hoverScale - 1). With h = 0 it is 1, and with
            // h = 1 it is hoverScale. At h = 0.5 with hoverScale 1.5 it overshoots to about 1.59
            // before settling.
            tempVector3.x = tempVector3.y = tempVector3.z = 1 + (1 - Mathf.Cos((float)(hoverAlpha * System.Math.PI * 1.5)) * Mathf.Pow(1 - hoverAlpha, 2f)) * (hoverScale - 1);
            rectTransform.localScale = tempVector3;
        }

        void applyRandomRotation()
        {
            tempVector3             = Vector3.zero;
            // Every item shares one random angle; the blueprint gets its own.
            tempVector3.z           = (Random.value - 0.5f) * randomItemRotation;
            foreach (var i in items)
            {
                i.GetComponent<RectTransform>().localEulerAngles = tempVector3;
            }

            tempVector3             = Vector3.zero;
            tempVector3.z           = (Random.value - 0.5f) * randomBlueprintRotation;
            blueprint.GetComponent<RectTransform>().localEulerAngles = tempVector3;
        }

        AnimState targetAnimStateFrom(Upgrade.State upgradeState)
        {
            switch (upgradeState.phase)
            {
                case Upgrade.State.Phase.UNDISCOVERED:      return AnimState.UNDISCOVERED;
                case Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT:
                    // An unbuilt, discovered phase maps to COLLECTING until progress reaches the
                    // total, then to BUILDABLE; for example, 3 of 5 gives COLLECTING with alpha
                    // 0.6. An unrecognised phase logs an error and falls back to UNDISCOVERED with
                    // alpha 0.
                    return upgradeState.phaseProgress < upgradeState.phaseTotal ? AnimState.COLLECTING : AnimState.BUILDABLE;
                case Upgrade.State.Phase.BUILT:             return AnimState.BUILT;
            }

            Debug.LogError("Unrecognised upgrade phase: " + upgradeState.phase);
            return AnimState.UNDISCOVERED;
        }

        float targetAnimAlphaFrom(Upgrade.State upgradeState)
        {
            switch (upgradeState.phase)
            {
                case Upgrade.State.Phase.UNDISCOVERED:      return 0;
                case Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT:       return (float)upgradeState.phaseProgress / upgradeState.phaseTotal;
                case Upgrade.State.Phase.BUILT:             return 0;
            }

            Debug.LogError("Unrecognised upgrade phase: " + upgradeState.phase);
            return 0;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            onClick();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            onClick();
        }

        public void Build()
        {
            PlayerPersistence   player          = Campaign.instance.getPlayer();
            Upgrades            upgrades        = player.GetComponent<Upgrades>();
            // The upgrade is crafted before the save, so the saved campaign includes it; the
            // screen and inventory tab are refreshed afterwards.
            upgrades.craft(m_nextUpgrade, player, Campaign.instance, true);
            Campaign.instance.Save(null);
            screen.animateUpgrades();
            ProfileTabs.instance.RefreshInvTab();
        }

        private void onClick()
        {
            if (m_nextUpgrade != null)
            {
                // Acts only when the next upgrade's progress equals its total. Progress upgrades
                // go through the screen's confirm overlay, which is handed this element; other
                // upgrades build immediately. Any other phase plays the refusal sound, and a
                // missing next upgrade does nothing.
                if (m_nextUpgrade.state.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT && m_nextUpgrade.state.phaseProgress == m_nextUpgrade.state.phaseTotal)
                {
                    if (isProgress)
                    {
                        screen.confirmOverlay.Show(this);
                    }
					else
					{
						Build();
					}
                }
                else
                {
                    AkSoundEngine.PostEvent(cantBuild, gameObject);
                }
            }            
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // The pressed tint shows only in COLLECTING (green 0.25) and BUILDABLE (green 0.5).
            pointerDown = true;
            refreshDisplay();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            pointerDown = false;
            refreshDisplay();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            pointerOver     = true;
            refreshDisplay();

            if (animState == AnimState.COLLECTING)
            {
                AkSoundEngine.PostEvent(hoverBlueprint, gameObject);
            }
            else if (animState == AnimState.BUILDABLE)
            {
                AkSoundEngine.PostEvent(hoverBlueprintReady, gameObject);
            }
            else if (animState == AnimState.BUILT)
            {
                AkSoundEngine.PostEvent(hoverItem, gameObject);
            }

            // The overlay opens only for a discovered next upgrade while the screen is not
            // animating, and other elements' overlays are hidden first.
            if (m_nextUpgrade != null && m_nextUpgrade.state.phase != Upgrade.State.Phase.UNDISCOVERED && ! screen.getIsAnimating())
            {
                screen.hideUpgradeOverlays();
                overlay.show(this);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            pointerOver     = false;
            // Hover scale snaps back at once rather than animating down.
            hoverAlpha      = 0;
            applyRandomRotation();
            refreshDisplay();

            // The overlay is hidden only when it is showing this element, so another element's
            // open overlay is left alone.
            if (overlay.isShowing(this))
            {
                overlay.gameObject.SetActive(false);
            }
        }

        public void playSound(AudioClip clip)
        {
            // Pan is the world x divided by the x scale and by the root canvas width, times 2. For
            // example, with a root width of 1920 and a scale of 1, x = 480 gives 0.5 and x = 960
            // gives 1.
            audioSource.panStereo = rectTransform.position.x / rectTransform.lossyScale.x / rectTransform.root.GetComponent<RectTransform>().rect.width * 2;
            audioSource.PlayOneShot(clip);
        }
    }
}
