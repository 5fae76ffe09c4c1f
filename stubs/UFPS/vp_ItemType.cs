// Stand-in for the FPS framework's item types (assets): an item, a unit (ammo, parts, ...) that is
// counted rather than held one by one, and a unit bank (a weapon) that holds units of one type.
public class vp_ItemType : UnityEngine.Object
{
    public string DisplayName;
}

public class vp_UnitType : vp_ItemType { }

public class vp_UnitBankType : vp_ItemType
{
    public vp_UnitType Unit;
}
