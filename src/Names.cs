/// <summary>
/// Names shared by several screens.
/// </summary>
public class Names
{
	/// <summary>
	/// The unit type names of the crafting materials, in the order the profile lists them.
	/// </summary>
	public static readonly string[] ALL_COMPONENTS = { "Duranium", "CPU", "Plastic", "BioMass", "EnergyCell" };
}
