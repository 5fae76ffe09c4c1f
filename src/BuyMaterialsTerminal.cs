/*
 * Sells fixed bundles of crafting materials for merits (nanobots), adding them straight into the
 * player's inventory instead of spawning an object. Each purchase takes one charge from
 * usesRemaining, and the stock lights show how many charges are left. The purchase amount doubles
 * with each campaign depth level, and a trait can reduce the price. Once all charges are used, a
 * successful hack adds hackUsesRemaining to the charges one time.
 */
using UnityEngine;
using I2.Loc;

public class BuyMaterialsTerminal : Terminal
{
    [System.Serializable]
    public class BuySKU
    {
        public ComponentItem material;
        public int amount;
        public int cost;

        /// <summary>
        /// Scales the amount by 2 to the power of the current depth, so amount 5 at depth 2 gives 5
        /// × 4 = 20. Outside a campaign the base amount is returned unchanged.
        /// </summary>
        public int getAmount()
        {
            return Campaign.instance != null
                ? Mathf.RoundToInt(amount * Mathf.Pow(2.0f, Campaign.instance.getCurrentDepth()))
                : amount;
        }

        /// <summary>
        /// With the BARGAIN_HUNTER trait, the discount shared with BuyTerminal is applied and the
        /// result is rounded up. At 0.25, a cost of 10 becomes ceil(7.5) = 8, and a cost of 1 stays
        /// 1.
        /// </summary>
        public int getCost()
        {
            return PlayerPersistence.instance.GetComponent<Character>().hasTrait(CharacterTrait.Tag.BARGAIN_HUNTER)
                ? Mathf.CeilToInt(cost * (1.0f - BuyTerminal.bargainHunterDiscount))
                : cost;
        }
    }

    public BuySKU[] stock;
    public TerminalLight[] stockLights;
    public Transform spawnPoint;
    /// <summary>
    /// Cached from the persistent player in Start; getUseText and use read it.
    /// </summary>
    protected FL_PlayerInventory inventory;

    public float scaleByDepth = 2.0f;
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
        base.Start();
        inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
        refreshStockLights();
    }

    /// <summary>
    /// Light i is lit while more than i charges remain, so 2 charges with 3 lights turns on lights
    /// 0 and 1 and turns off light 2.
    /// </summary>
    void refreshStockLights()
    {
        for (int i = 0; i < stockLights.Length; i++)
        {
            if (usesRemaining > i)
                stockLights[i].Enable();
            else
                stockLights[i].Disable();
        }
    }

    public override bool isCurrentlyUsable(FL_FPPlayerEventHandler player, int buttonID = 0)
    {
        // The isUsable check runs first because it confirms buttonID is inside stock before stock
        // is indexed.
        if (!isUsable(buttonID)) return false;
        return player.Merits.Get() >= stock[buttonID].getCost();
    }

    public override bool isUsable(int buttonID = 0)
    {
        if (usesRemaining <= 0) return false;
        if (buttonID < 0 || buttonID >= stock.Length) return false;
        return base.isUsable(buttonID);
    }

    /// <summary>
    /// Indexes stock without its own bounds check, so buttonID must already have passed isUsable.
    /// Nothing changes unless the merit deduction in Try succeeds.
    /// </summary>
    public override void use(FL_FPPlayerEventHandler player, int buttonID = 0)
    {
        BuySKU product = stock[buttonID];
        FL_FPPlayerEventHandler playerCharacter = player.gameObject.GetComponent<FL_FPPlayerEventHandler>();
        if (playerCharacter.ChangeMerits.Try(-1 * stock[buttonID].getCost()))
        {
            inventory.TryGiveUnits(product.material, product.getAmount());
            // getAmount is evaluated again on each call, so the logged amount matches what was
            // given only while the campaign depth stays the same.
            string levelString = product.getAmount() + " " + product.material.collectiveName;
            // When JKorR is true, the text uses a name-first "x count" layout instead of
            // count-first.
            if (LocTools.JKorR())
                levelString = product.material.collectiveName + " x" + product.getAmount();
            FL_NewHUD.LogInfo log = new FL_NewHUD.LogInfo(ScriptLocalization.Get("Log/Bought"), levelString);
            playerCharacter.LogMessage.Send(log);
            // Spends a charge before the lights are refreshed, so the lights show the new count.
            usesRemaining--;
            refreshStockLights();
            base.use(player, buttonID);

            // The hack panels are reset after every purchase.
            foreach (HackPanel hackPanel in hackPanels)
                hackPanel.reset();
        }
    }

    public override string getUseText(int buttonID = 0)
    {
        if (buttonID >= 0 && buttonID < stock.Length)
        {
            string s = ScriptLocalization.Get("Interact/Buy") + " " + stock[buttonID].getAmount() + " " + stock[buttonID].material.collectiveName + " (" + inventory.getUnitCount(stock[buttonID].material) + " " + ScriptLocalization.Get("Interact/Owned") + ")";
            if (LocTools.JKorR())
                s = ScriptLocalization.Get("Interact/Buy") + ": " + stock[buttonID].material.collectiveName + " x " + stock[buttonID].getAmount() + " (" + ScriptLocalization.Get("Interact/Owned") + ": " + inventory.getUnitCount(stock[buttonID].material) + ")";
            return s;
        }
        else
            return string.Empty;
    }

    public override string getUseFailText(FL_FPPlayerEventHandler player, int buttonID = 0)
    {
        if (buttonID >= 0 && buttonID < stock.Length)
        {
            // Builds the same text as getUseText.
            string s = ScriptLocalization.Get("Interact/Buy") + " " + stock[buttonID].getAmount() + " " + stock[buttonID].material.collectiveName + " (" + inventory.getUnitCount(stock[buttonID].material) + " " + ScriptLocalization.Get("Interact/Owned") + ")";
            if (LocTools.JKorR())
                s = ScriptLocalization.Get("Interact/Buy") + ": " + stock[buttonID].material.collectiveName + " x " + stock[buttonID].getAmount() + " (" + ScriptLocalization.Get("Interact/Owned") + ": " + inventory.getUnitCount(stock[buttonID].material) + ")";
            return s;
        }
        else
            return string.Empty;
    }


    public override string getFollowupText(int buttonID = 0)
    {
        // A buttonID outside stock, or a cost of 0, returns an empty string. The plural nanobot
        // name is used only when cost is greater than 1.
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

    public override int getUseCost(int buttonID)
    {
        return stock[buttonID].getCost();
    }

    public override void onHackSuccess(HackEventData data)
    {
        // The one-time hack bonus is added and then set to zero, so a second successful hack adds
        // nothing. For example, 0 charges plus 3 gives 3, after which the bonus is 0.
        usesRemaining += hackUsesRemaining;
        refreshStockLights();
        hackUsesRemaining = 0;

        base.onHackSuccess(data);
    }

    public override void canHack(HackEventData data)
    {
        // A hack is allowed only after every charge has been spent.
        data.canHack = usesRemaining <= 0;
    }
}
