/// <summary>
/// A component of a comic page that the page manager tells when the strip starts moving to its page,
/// when the page has scrolled into view, and when the strip leaves it.
/// </summary>
public interface IPageNavigateListener
{
	void onNavigateTo();

	void onArriveAt();

	void onLeave();
}
