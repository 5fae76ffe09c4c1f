/// <summary>A crafting component: parts are built from and recycled into these.</summary>
public class ComponentItem : FL_UnitType
{
	protected override string locCategory
	{
		get { return "Component"; }
	}

	/// <summary>The name for an unspecified amount (the term "Component/name_COLLECTIVE"), else the plural.</summary>
	public string collectiveName
	{
		get { return term("_COLLECTIVE") ?? pluralName; }
	}
}
