/*
 * Confirmation dialog whose open state is its own active flag: Show remembers the element and
 * opens it, and confirming builds that element before closing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmProgress : MonoBehaviour {

    private UpgradeElement upgradeElement;

	// Confirmation dialog
	public void OnCancel() {
        gameObject.SetActive(false);
	}

	public void OnConfirm() {
        // Confirming without a prior Show just closes the dialog.
        if (upgradeElement != null)
            upgradeElement.Build();
        gameObject.SetActive(false);
	}

    public void Show(UpgradeElement upgradeElement) {
        this.upgradeElement = upgradeElement;
        gameObject.SetActive(true);
    }
}
