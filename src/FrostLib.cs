// The studio's utility namespace. Six star-map entity files import it; none of the names they use
// lives in it (all are global), so it only has to exist for their using directive.
namespace FrostLib
{
}
