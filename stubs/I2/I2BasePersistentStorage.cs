// Stand-in for I2 Localization's persistent-storage base: the game derives an empty one from it and
// calls nothing on it.
namespace I2.Loc
{
    public class I2BasePersistentStorage
    {
    }
}
