/// <summary>
/// Junk: a minor part picked up only to be recycled. What it salvages into is its
/// destructComponents (from PartItem); the debrief and pickups treat every junk item as a part.
/// </summary>
public class JunkItem : PartItem
{
}
