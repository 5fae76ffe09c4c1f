/*
 * Sells stock entries by spawning a pickup prefab at spawnPoint, which the player then collects,
 * and charges merits for it. The amount is not scaled by depth. Charges, stock lights and the
 * one-time hack refill work the same as in the materials terminal: each purchase uses a charge and
 * resets the hack panels, and hacking is only possible once no charges remain. The shared bargain
 * hunter discount is defined here as a static value.
 */
using UnityEngine;
using I2.Loc;

public class BuyTerminal : Terminal
{
    /// <summary>
    /// A fraction taken off the price; BuyMaterialsTerminal reads it too. Because it is a static
    /// field, a change affects every terminal.
    /// </summary>
    public static float bargainHunterDiscount = 0.25f;

    [System.Serializable]
    public class BuySKU
    {
        /// <summary>
        /// The prefab must have an InteractivePickup in its children whose ItemTypeObject is an
        /// FL_UnitType, because the text methods cast it and call it without a null check.
        /// </summary>
        public GameObject pickup;
        public int amount;
        public int cost;

        /// <summary>
        /// Rounds the discounted price up, so a base cost of 3 becomes ceil(2.25) = 3.
        /// </summary>
        public int getCost()
        {
            return PlayerPersistence.instance.GetComponent<Character>().hasTrait(CharacterTrait.Tag.BARGAIN_HUNTER)
                ? Mathf.CeilToInt(cost * (1.0f - bargainHunterDiscount))
                : cost;
        }
    }

    public BuySKU[] stock;
    public TerminalLight[] stockLights;
    public Transform spawnPoint;

    public int m_usesRemaining = 3;
    public int m_hackUsesRemaining = 3;

    public int usesRemaining
    {
        get { return m_usesRemaining; }
        set { m_usesRemaining = value; }
    }

    public int hackUsesRemaining
    {
        get { return m_hackUsesRemaining; }
        set { m_hackUsesRemaining = value; }
    }

    public override void Start()
    {
        // The started guard means a repeated Start call does not rebuild the base state or the
        // lights.
        if (started) return;
        base.Start();
        refreshStockLights();
    }

    void refreshStockLights()
    {
        for (int i = 0; i < stockLights.Length; i++)
        {
            // The number of lit lights equals the remaining charges, up to the number of lights.
            if (usesRemaining > i)
                stockLights[i].Enable();
            else
                stockLights[i].Disable();
        }
    }

    public override bool isCurrentlyUsable(FL_FPPlayerEventHandler player, int buttonID = 0)
    {
        if (!isUsable(buttonID)) return false;
        return player.Merits.Get() >= stock[buttonID].getCost();
    }

    public override bool isUsable(int buttonID = 0)
    {
        if (usesRemaining <= 0) return false;
        if (buttonID < 0 || buttonID >= stock.Length) return false;
        return base.isUsable(buttonID);
    }

    public override void use(FL_FPPlayerEventHandler player, int buttonID = 0)
    {
        FL_FPPlayerEventHandler playerCharacter = player.gameObject.GetComponent<FL_FPPlayerEventHandler>();
        // Only when the merits are successfully taken is the pickup spawned and a charge used.
        if (playerCharacter.ChangeMerits.Try(-1 * stock[buttonID].getCost()))
        {
            // The spawned pickup's Amount is set after it is created, which replaces whatever
            // amount the prefab held.
            GameObject pickupObject = vp_Utility.Instantiate(stock[buttonID].pickup, spawnPoint.position, spawnPoint.rotation) as GameObject;
            InteractivePickup interactivePickup = pickupObject.GetComponentInChildren<InteractivePickup>();
            interactivePickup.Amount = stock[buttonID].amount;
            usesRemaining--;
            refreshStockLights();
            base.use(player, buttonID);

            // Each purchase resets the hack panels.
            foreach (HackPanel hackPanel in hackPanels)
                hackPanel.reset();
        }
    }

    public override string getUseText(int buttonID = 0)
    {
        if (buttonID >= 0 && buttonID < stock.Length)
        {
            // Passes the amount to getNameForCount so that the item name can change with the
            // count.
            string s = ScriptLocalization.Get("Interact/Buy") + " " + stock[buttonID].amount + " " +
                       (stock[buttonID].pickup.GetComponentInChildren<InteractivePickup>().ItemTypeObject as FL_UnitType)
                       .getNameForCount(stock[buttonID].amount);
            if (LocTools.JKorR())
                s = ScriptLocalization.Get("Interact/Buy") + ": " + (stock[buttonID].pickup.GetComponentInChildren<InteractivePickup>().ItemTypeObject as FL_UnitType)
                    .getNameForCount(stock[buttonID].amount) + " x " + stock[buttonID].amount;
            // Only ammo types can add the warning, shown when ammo.isUsable() returns false; the
            // fail text omits it.
            AmmoItem ammo = stock[buttonID].pickup.GetComponentInChildren<InteractivePickup>().ItemTypeObject as AmmoItem;
            if (ammo != null && !ammo.isUsable())
                s += " (" + ScriptLocalization.Get("Interact/UnusableWarning") + ")";
            return s;
        }
        else
            return string.Empty;
    }

    public override string getUseFailText(FL_FPPlayerEventHandler player, int buttonID = 0)
    {
        if (buttonID >= 0 && buttonID < stock.Length)
        {
            string s = ScriptLocalization.Get("Interact/Buy") + " " + stock[buttonID].amount + " " +
                       (stock[buttonID].pickup.GetComponentInChildren<InteractivePickup>().ItemTypeObject as FL_UnitType)
                       .getNameForCount(stock[buttonID].amount);
            if (LocTools.JKorR())
                s = ScriptLocalization.Get("Interact/Buy") + ": " + (stock[buttonID].pickup.GetComponentInChildren<InteractivePickup>().ItemTypeObject as FL_UnitType)
                    .getNameForCount(stock[buttonID].amount) + " x " + stock[buttonID].amount;
            return s;
        }
        else
            return string.Empty;
    }

    public override string getFollowupText(int buttonID = 0)
    {
        // Returns empty for an out-of-range button or a price of 0. Any cost greater than 1 uses
        // the plural nanobot name.
        int cost = buttonID >= 0 && buttonID < stock.Length ? stock[buttonID].getCost() : 0;
        if (buttonID >= 0 && buttonID < stock.Length && cost > 0)
        {
            string nanobots = ScriptLocalization.Get("Item/Nanobot");
            if (cost > 1)
                nanobots = ScriptLocalization.Get("Item/Nanobot_PLURAL");
            string s = ScriptLocalization.Get("Interact/Cost") + " " + cost + " " + nanobots;
            if (LocTools.JKorR())
                s = ScriptLocalization.Get("Interact/Cost") + ": " + nanobots + " x " + cost;
            return s;
        }
        else
            return string.Empty;
    }

    /// <summary>
    /// Indexes stock directly, so buttonID must be in range.
    /// </summary>
    public override int getUseCost(int buttonID)
    {
        return stock[buttonID].getCost();
    }

    public override void onHackSuccess(HackEventData data)
    {
        // Adds the stored bonus charges, then sets them to zero, so the refill is granted once.
        usesRemaining += hackUsesRemaining;
        refreshStockLights();
        hackUsesRemaining = 0;

        base.onHackSuccess(data);
    }

    public override void canHack(HackEventData data)
    {
        // A hack is allowed only after every charge has been used.
        data.canHack = usesRemaining <= 0;
    }
}
