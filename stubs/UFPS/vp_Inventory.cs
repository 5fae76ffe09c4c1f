// Stand-in for the FPS framework's inventory: banks of units (a type and a count) that are given,
// counted and cleared; the banks can be set up beforehand (a container's contents, a loadout).
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class vp_UnitBankInstance
{
    public vp_ItemType Type;
    public vp_UnitType UnitType;
    public int Count;

    public vp_UnitBankInstance() { }
    public vp_UnitBankInstance(vp_UnitType unitType, int count) { Type = UnitType = unitType; Count = count; }
}

public class vp_Inventory : MonoBehaviour
{
    public List<vp_UnitBankInstance> InternalUnitBanks = new List<vp_UnitBankInstance>();

    public vp_UnitBankInstance GetInternalUnitBank(vp_UnitType unitType) =>
        InternalUnitBanks.Find(b => b.UnitType == unitType);

    public int GetUnitCount(vp_UnitType unitType)
    {
        int count = 0;
        foreach (vp_UnitBankInstance bank in InternalUnitBanks) if (bank.UnitType == unitType) count += bank.Count;
        return count;
    }

    public virtual bool TryGiveUnits(vp_UnitType unitType, int amount)
    {
        if (unitType == null || amount < 0) return false;
        vp_UnitBankInstance bank = GetInternalUnitBank(unitType);
        if (bank == null) InternalUnitBanks.Add(new vp_UnitBankInstance(unitType, amount));
        else bank.Count += amount;
        return true;
    }

    /// Items given here are units, so this gives that many units of the item's type.
    public virtual bool TryGiveItem(vp_UnitType itemType, int amount) => TryGiveUnits(itemType, amount);

    public virtual void Clear() => InternalUnitBanks.Clear();
}
