/*
 * Fills and sizes a tooltip-style overlay for an upgrade element: it copies the element's anchors,
 * writes the upgrade's name and description, then lists each required part as available or missing
 * against the player's inventory. Part rows are created as extra children of the parts panel and
 * removed on the next call to show. isShowing lets callers check whether the overlay is currently
 * active for a given element.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeOverlay : MonoBehaviour {
	/// <summary>
	/// Element last passed to show, compared by isShowing.
	/// </summary>
	UpgradeElement element;

	[Header("Description")]
	public RectTransform description;
	public TextMeshProUGUI descriptionTitle;
	public TextMeshProUGUI descriptionBody;

	[Header("Parts")]
	public GameObject partsPanel;
	public GameObject canBuildTitle;
	public GameObject partsNeededTitle;
	public GameObject partAvailablePrefab;
	public GameObject partNeededPrefab;

	[Header("Parts Layout")]
	public float firstPartOffset = 65;
	public float partHeight = 50;
	public float lastPartMargin = 32;

	[Header("Parts Colours")]
	public Color partAvailableColour = Color.white;
	public Color partNeededColour = Color.red;


	// Start is called before the first frame update
	void Start() {

	}

	// Update is called once per frame
	void Update() {

	}

	public void show(UpgradeElement element) {
		this.element = element;

		// Clean up old parts rows
		while (partsPanel != null && partsPanel.transform.childCount > 2) {
			// The first two children are kept; detaching before Destroy lowers childCount at once,
			// since Destroy is deferred and the loop would otherwise never end.
			var oldPart = partsPanel.transform.GetChild(2).gameObject;
			oldPart.transform.SetParent(null);
			Destroy(oldPart);
		}

		var rectTransform = GetComponent<RectTransform>();
		var elementRectTransform = element.GetComponent<RectTransform>();
		// Sharing the element's anchors places the overlay over the same area as the element.
		rectTransform.anchorMin = elementRectTransform.anchorMin;
		rectTransform.anchorMax = elementRectTransform.anchorMax;

		var upgrade = element.nextUpgrade;

		// Set title and descriptions and fit size to text
		if (descriptionTitle != null) {
			descriptionTitle.text = "<b>" + upgrade.name + "</b>";
		}
		if (descriptionBody != null) {
			descriptionBody.text = upgrade.description;
		}
		if (description != null && descriptionTitle != null && descriptionBody != null) {
			// The huge height lets the text's preferred height be measured at its current width
			// without a height limit.
			Vector2 titlePreferredValues = descriptionTitle.GetPreferredValues(descriptionTitle.rectTransform.rect.width, 1e+24f);
			Vector2 bodyPreferredValues = descriptionBody.GetPreferredValues(descriptionBody.rectTransform.rect.width, 1e+24f);
			var offsetMax = descriptionBody.rectTransform.offsetMax;
			offsetMax.y = descriptionTitle.rectTransform.offsetMax.y - titlePreferredValues.y;
			descriptionBody.rectTransform.offsetMax = offsetMax;
			// For example, a 30-high title and a 110-high body give a 200-high description with
			// the fixed 60.
			description.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, titlePreferredValues.y + bodyPreferredValues.y + 60);
		}

		if (!upgrade.crafted) {
			bool hasAllParts = true;
			var player = Campaign.instance.getPlayer();
			var inventory = player.GetComponent<FL_PlayerInventory>();
			var availableParts = inventory.getAllParts();
			float yOffset = firstPartOffset;
			foreach (var part in upgrade.parts) {
				// Removing the matched entry means a part listed twice needs two entries in the
				// list.
				bool hasPart = availableParts.Remove(part);
                hasAllParts = hasAllParts && hasPart;

				if (partsPanel != null && partAvailablePrefab != null && partNeededPrefab != null) {
					// Make part parent
					var partGo = Instantiate(hasPart ? partAvailablePrefab : partNeededPrefab);

					// Set texts, including icons
					string text;
					if (hasPart) {
						text = "<color=#" + UIUtils.ColorToHex(partAvailableColour) + "><b>" + part.singularName + "</b><sprite=\"upgradePartsSpriteSheet\" name=\"part tick\" color=#" + UIUtils.ColorToHex(partAvailableColour) + "></color>";
					} else {
						text = "<color=#" + UIUtils.ColorToHex(partNeededColour) + "><b>" + part.singularName + "</b></color>";
					}
					partGo.GetComponentInChildren<TextMeshProUGUI>().text = text;

					// Move to correct parent and offset
					partGo.transform.SetParent(partsPanel.transform, false);
					Vector2 partPosition = partGo.transform.localPosition;
					partPosition.y -= yOffset;
					partGo.transform.localPosition = partPosition;

					// With the defaults, three parts sit at 65, 115 and 165 down, and the panel
					// height becomes 215 + 32 = 247.
					yOffset += partHeight;
				}
			}
			yOffset += lastPartMargin;

			if (partsPanel != null) {
				partsPanel.SetActive(true);
				var partsPanelRectTransform = partsPanel.GetComponent<RectTransform>();
				var size = partsPanelRectTransform.sizeDelta;
				size.y = yOffset;
				partsPanelRectTransform.sizeDelta = size;
			}
			if (canBuildTitle != null) {
				canBuildTitle.SetActive(hasAllParts);
			}
			if (partsNeededTitle != null) {
				partsNeededTitle.SetActive(!hasAllParts);
			}
		} else if (partsPanel != null) {
			// A crafted upgrade needs no parts, so the panel is hidden.
			partsPanel.SetActive(false);
		}

		gameObject.SetActive(true);
	}

	public bool isShowing(UpgradeElement element) {
		return this.element == element && gameObject.activeInHierarchy;
	}
}
