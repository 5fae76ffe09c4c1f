/*
 * The interactable button for a HackPanel. Interaction info, interaction attempts and interaction
 * end are all forwarded to the panel. Each frame refreshMaterial picks a state by priority:
 * hacking, then unhackable, then selected (if a selected material exists), then default. A
 * renderer or light material is reassigned only when that state changes. Every state except
 * unhackable also copies its material onto the panel's lights.
 */
using UnityEngine;
using I2.Loc;

public class HackPanelButton : FL_Interactable {
    
    protected enum ButtonMaterial { UNSPECIFIED=-1, DEFAULT=0, UNHACKABLE=1, HACKING=2, SELECTED=3, COUNT=4}
    
    public Material defaultMaterial;
    public Material unhackableMaterial;
    public Material hackingMaterial;
    public Material selectedMaterial;

    bool hasSelectedMaterial;

    MeshRenderer meshRenderer;
    bool hasMeshRenderer;
    ButtonMaterial currentMaterial;

    public HackPanel hackPanel;

    public override InteractInfo getInteractInfo(FL_FPPlayerEventHandler player) {
        return hackPanel.interactInfo;
    }

    protected void Awake() {
        hasSelectedMaterial = selectedMaterial != null;
        meshRenderer = GetComponent<MeshRenderer>();
        hasMeshRenderer = meshRenderer != null;
        // UNSPECIFIED matches no computed state, so the first refresh always assigns a material.
        currentMaterial = ButtonMaterial.UNSPECIFIED;
    }

    public override void Update() {
        refreshMaterial();
        base.Update();
    }

    public void refreshMaterial() {
        if (hasMeshRenderer) {
            ButtonMaterial newMaterial = ButtonMaterial.DEFAULT;
            // canHack() is evaluated every frame unless hacking, so the target's canHack callback
            // runs each frame.
            if (hackPanel.isHacking) {
                newMaterial = ButtonMaterial.HACKING;
            }
            else if (!hackPanel.canHack()) {
                newMaterial = ButtonMaterial.UNHACKABLE;
            }
            else if (selected && hasSelectedMaterial) {
                newMaterial = ButtonMaterial.SELECTED;
            }  
            if (currentMaterial != newMaterial) {
                currentMaterial = newMaterial;
                switch(currentMaterial) {
                    case ButtonMaterial.DEFAULT:
                        meshRenderer.sharedMaterial = defaultMaterial;
                        hackPanel.setLightMaterial(defaultMaterial);
                        break;
                    case ButtonMaterial.HACKING:
                        meshRenderer.sharedMaterial = hackingMaterial;
                        hackPanel.setLightMaterial(hackingMaterial);
                        break;
                    // The lights keep their previous material in this state.
                    case ButtonMaterial.UNHACKABLE:
                        meshRenderer.sharedMaterial = unhackableMaterial;
                        break;
                    case ButtonMaterial.SELECTED:
                        meshRenderer.sharedMaterial = selectedMaterial;
                        hackPanel.setLightMaterial(selectedMaterial);
                        break;
                }
            }
        }
    }
    public override bool TryInteract(vp_PlayerEventHandler player) {
        return hackPanel.tryHack((FL_FPPlayerEventHandler)player);
    }
    public override bool canInteract() {
        // Blocks interaction whenever the panel itself cannot be hacked, before the base checks
        // run.
        if (!hackPanel.canHack()) {
            return false;
        }
        return base.canInteract();
    }

    public override void FinishInteraction() {
        base.FinishInteraction();
        // Ending the interaction stops the hack run.
        hackPanel.finishHack();
    }
}
