/*
 * Fills in and sizes a hover panel for one part element. show copies the element's anchors so the
 * panel covers the same anchored area, writes the part's name and description, lists any upgrades
 * the part can build, and lists the part's components. The components are the build cost, or what
 * recycling returns when the element's screen is in recycling mode. Each section measures its text
 * with TextMeshPro's preferred-size query and resizes its own RectTransform to fit. The panel is
 * activated only after all layout is set, and isShowing reports whether it currently displays a
 * given element.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PartOverlay : MonoBehaviour {

    /// <summary>
    /// The element most recently passed to show; isShowing compares against it.
    /// </summary>
    private PartElement element;

    [Header("Description")]
    public RectTransform        description;
    public TextMeshProUGUI      descriptionTitle;
    public TextMeshProUGUI      descriptionBody;

    [Header("Can Build")]
    public RectTransform        canBuild;
    public Image                canBuildBackgroundImage;
    public TextMeshProUGUI      canBuildText;

    [Header("Components")]
    public RectTransform        components;
    public TextMeshProUGUI      componentsText;
    /// <summary>
    /// These colours go into the component lines as hex rich-text colour tags: have for build
    /// components the inventory covers, haven't for ones it lacks, recycle for every line in
    /// recycling mode.
    /// </summary>
    public Color                haveColour      = Color.green;
    public Color                haventColour    = Color.grey;
    public Color                recycleColour   = Color.white;

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Each section runs only when all of its serialized references are set, so a prefab without a
    /// section skips it. The player's Upgrades and FL_PlayerInventory components are fetched once
    /// here for the can-build and component sections.
    /// </summary>
    public void show(PartElement element)
    {
        var player               = Campaign.instance.getPlayer().gameObject;
        var upgrades             = player.GetComponent<Upgrades>();
        var inventory            = player.GetComponent<FL_PlayerInventory>();

        this.element        = element;
        var rectTransform   = GetComponent<RectTransform>();
        var elementTransform= element.GetComponent<RectTransform>();
        // Copying anchors rather than position makes the overlay span the same fraction of the
        // parent as the element.
        rectTransform.anchorMin = elementTransform.anchorMin;
        rectTransform.anchorMax = elementTransform.anchorMax;

        var part            = element.part;

        // Title & Body
        if (descriptionTitle != null)
        {
            // The plural name is used only when the element reports more than one in inventory; a
            // count of 0 or 1 gives the singular name.
            descriptionTitle.text = "<b>" + ((element.getInventoryCount() > 1) ? part.pluralName : part.singularName) + "</b>";
        }
        if (descriptionBody != null)
        {
            descriptionBody.text  = part.localisedDescription;
        }

        // We have to calculate the height of the title and body so we can resize/reposition them after resizing the rectTransform 
        // Assumes: anchor is top-top, pivot is top
        if (description != null && descriptionTitle != null && descriptionBody != null)
        {
            // Passing the current width and a huge height asks for the height the wrapped text
            // needs with no vertical limit.
            var titleSize               = descriptionTitle.GetPreferredValues(descriptionTitle.rectTransform.rect.width, 1e24f);
            var bodySize                = descriptionBody.GetPreferredValues(descriptionBody.rectTransform.rect.width, 1e24f);

            //    Title                         Padding
            //    Padding                       Padding
            //    Body                          Padding
            var bodyOffset              = descriptionBody.rectTransform.offsetMax;
            // The body's top edge moves down from the title's top edge by the title's measured
            // height. For example, a title top offset of -10 and a title height of 24 give a body
            // top of -34. The whole description is then sized to title plus body plus 60 units of
            // padding.
            bodyOffset.y                = descriptionTitle.rectTransform.offsetMax.y - titleSize.y;
            descriptionBody.rectTransform.offsetMax = bodyOffset;

            // We need to just set the height to inset the whole thing
            description.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Vertical, titleSize.y + bodySize.y + 60);
        }

        // Can Build (Upgrade Only)
        if (canBuild != null && canBuildText != null && canBuildBackgroundImage != null)
        {
            // An empty list from Upgrades collapses this section.
            var upgradeList         = upgrades.getBuildableUpgrades(part, 0, true);
            if (upgradeList.Count > 0)
            {
                // 'Can Build'
                var canBuildString      = "<i>" + ScriptLocalization.Get("Workbench/CanBuildListTitle") + "</i>\n";
                // Height is summed from the header line plus each upgrade line measured on its
                // own, and 32 units of padding are added when the section is sized.
                var canBuildHeight      = canBuildText.GetPreferredValues(canBuildString, canBuildText.rectTransform.rect.width, 1e24f).y;

                // Upgrades
                foreach (var upgrade in upgradeList)
                {
                    var upgradeEntry        = "<i><b>" + upgrade.name + "</b></i>\n";
                    canBuildString         += upgradeEntry;
                    canBuildHeight         += canBuildText.GetPreferredValues(upgradeEntry, canBuildText.rectTransform.rect.width, 1e24f).y;
                }

                canBuildText.text           = canBuildString;
                canBuildBackgroundImage.enabled = true;
                canBuild.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, canBuildHeight + 32);
            }
            else
            {
                // With nothing buildable, the text is cleared, the background hidden and the
                // height set to zero, so the section takes no space.
                canBuildText.text           = string.Empty;
                canBuildBackgroundImage.enabled = false;
                canBuild.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
            }
        }

        // Components
        if (components != null && componentsText != null)
        {
            // In build mode the list always shows. In recycling mode it shows only when the player
            // holds at least one of this part; otherwise the section is deactivated.
            if (! element.getScreen().getPartsRecycling() || element.getInventoryCount() > 0)
            {
                // Build list of components
                var componentsListString    = string.Empty;
                // Recycling mode lists destructComponents and build mode lists
                // constructComponents.
                var componentArray          = element.getScreen().getPartsRecycling() ? part.destructComponents : part.constructComponents;
                var componentsListHeight    = 0f;
                foreach (var pc in componentArray)
                {
                    string componentLine;
                    // In build mode a line uses haveColour when the inventory count meets the
                    // need, e.g. needing 3 and holding 3 qualifies, and haventColour otherwise. In
                    // recycling mode every line uses recycleColour, puts a plus sign before the
                    // count and starts the count column at 70% instead of 80%.
                    if (! element.getScreen().getPartsRecycling() && inventory.getUnitCount(pc.componentItem) >= pc.count)
                    {
                        componentLine           = "<color=#" + UIUtils.ColorToHex(haveColour) + ">" + pc.componentItem.collectiveName + "<pos=80%>" + pc.count + "</color>";
                    }
                    else
                    {
                        componentLine           = (element.getScreen().getPartsRecycling()
                            ? "<color=#" + UIUtils.ColorToHex(recycleColour) + ">" + pc.componentItem.collectiveName + "<pos=70%>+" + pc.count + "</color>"
                            : "<color=#" + UIUtils.ColorToHex(haventColour) + ">" + pc.componentItem.collectiveName + "<pos=80%>" + pc.count + "</color>");
                    }
                    // Every line, including the last, ends with a newline.
                    componentsListString        = componentsListString + componentLine + "\n";

                    // Note this isnt the same as the rendered component size
                    componentsListHeight    += componentsText.GetPreferredValues(componentLine, componentsText.rectTransform.rect.width, 1e24f).y;
                }

                // Set it!
                componentsText.text         = componentsListString;
                // The section height is the sum of the per-line heights plus 32 units of padding.
                components.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, componentsListHeight + 32);
                components.gameObject.SetActive(true);
            }
            else
            {
                // Disappear the component list (we dont have enough to remove)
                components.gameObject.SetActive(false);
            }
        }

        // Always show this thing at the end - the anchors are all dicked if we do it first
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns true only when this overlay last showed that element and is active in the hierarchy,
    /// so a hidden overlay never reports showing.
    /// </summary>
    public bool isShowing(PartElement element)
    {
        return this.element == element && gameObject.activeInHierarchy;
    }
}
