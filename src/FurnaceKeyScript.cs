/*
 * Hides a key item in a randomly chosen closed container at start and shows a HUD objective until
 * the key is in the player's mission inventory. If no container is closed, the chosen one has no
 * inventory, or the item cannot be given, the furnace door is unlocked and the panels lose their
 * key instead. The objective is removed again when this object is destroyed.
 */
using I2.Loc;
using UnityEngine;
using System.Collections.Generic;

public class FurnaceKeyScript : MonoBehaviour {
    public FL_UnitType furnaceKey;
    public Door FurnaceDoor;
    public List<HackPanel> HackPanels;
    public Sprite FurnaceKeySprite;

    private bool showingObjective;
    private FL_FPPlayerEventHandler playerEvent;
    private FL_PlayerInventory playerInventory;
    
    /// <summary>
    /// Fallback when the key cannot be placed: unlocks the door and clears the unitTypeKey of each
    /// panel.
    /// </summary>
    private void OpenFurnaceDoor() 
    {
        FurnaceDoor.setIsLocked(false);
        foreach (HackPanel panel in HackPanels)
        {
            panel.unitTypeKey = null;
        }
    }

    private void Start() 
    {
        if (FurnaceDoor == null && HackPanels.Count != 2) {
            Debug.Log("The furnace door must be configured on the Furnace Key Script.");
        }

        List<Container> closedContainers = new List<Container>();
        foreach(Container container in Container.all) {
            if (container.state == Container.State.CLOSED) {
                closedContainers.Add(container);
            }
        }

        if (closedContainers.Count == 0) {
            Debug.Log("No closed containers to place the key in.");
            OpenFurnaceDoor();
            return;
        }

        // The integer Random.Range excludes its upper bound; for example, 3 containers give an
        // index of 0, 1 or 2.
        Container chosenContainer = closedContainers[Random.Range(0, closedContainers.Count)];

        vp_Inventory inventory = chosenContainer.gameObject.GetComponent<vp_Inventory>();

        if (inventory == null) {
            Debug.Log("Failed to find container inventory.");
            OpenFurnaceDoor();
            return;
        }
        bool given = inventory.TryGiveItem(furnaceKey, 1);

        if (!given) {
            Debug.Log("Trying to give the Furnace Key to the container inventory failed.");
            OpenFurnaceDoor();
            return;
        }

        // Player components are fetched only after the key is placed, so Update and OnDestroy do
        // nothing on the fallback paths.
        playerEvent = PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>();
        playerInventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
        if (playerEvent != null) {
            playerEvent.AddObjective.Send(new FL_NewHUD.ObjectiveInfo(ScriptLocalization.Get("Item/FurnaceKey"), FurnaceKeySprite));
            showingObjective = true;
        }

        Debug.Log("Added Furnace Key to ", chosenContainer.gameObject);
    }

    private void Update() {
        // Checked every frame, and showingObjective makes the removal happen only once.
        if (playerInventory != null && playerEvent != null && showingObjective && playerInventory.missionInventory.Contains(furnaceKey)) {
            playerEvent.RemoveObjective.Send(ScriptLocalization.Get("Item/FurnaceKey"));
            showingObjective = false;
        }
    }

    /// <summary>
    /// Sends the removal even if Update already did, matching the objective by its localized name.
    /// </summary>
    private void OnDestroy() {
        if (playerEvent != null) {
            playerEvent.RemoveObjective.Send(ScriptLocalization.Get("Item/FurnaceKey"));
        }
    }
}
