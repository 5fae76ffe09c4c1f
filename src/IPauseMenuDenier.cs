/// <summary>
/// A component of a page that can keep the pause menu from opening while it shows.
/// </summary>
public interface IPauseMenuDenier
{
	bool deniesPauseMenu();
}
