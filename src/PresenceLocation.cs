/// <summary>
/// A rich-presence location, named as the platform knows it (the string form of
/// Platform.SetPresence takes the same names).
/// </summary>
public class PresenceLocation
{
	public readonly string name;

	public PresenceLocation(string name)
	{
		this.name = name;
	}
}
