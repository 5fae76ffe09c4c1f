using UnityEngine;
using Xunit;
using static ShipTestHelpers;

public class PlatformTests
{
    [Fact]
    public void J73_ADoorsLeafSnapsToItsWaypointThenMovesToTheOtherAtItsSpeedAndBack()
    {
        using (GameBoot game = NewGame())
        {
            // The cold open's cryo door starts closed: its leaf snapped to the first waypoint.
            Door door = Find<Door>("CryoDoor");
            FL_Mover leaf = door.GetComponentInChildren<FL_Mover>();
            Transform closed = leaf.PathWaypoints.GetChild(0), open = leaf.PathWaypoints.GetChild(1);
            At(closed, leaf.transform);

            // Its panel opens it: the leaf slides to the open waypoint at its speed, then its panel
            // closes it again.
            DoorPanel panel = door.GetComponentInChildren<DoorPanel>();
            Use(game, panel);
            float from = leaf.transform.position.y;
            game.Host.Frames(15);
            Assert.Equal(from + leaf.MoveSpeed * 0.25f, leaf.transform.position.y, 3);
            game.Host.Frames(60);
            At(open, leaf.transform);

            Use(game, panel);
            game.Host.Frames(60);
            At(closed, leaf.transform);
        }
    }

    /// The leaf stands at the waypoint, turned as it is.
    static void At(Transform waypoint, Transform leaf)
    {
        Assert.Equal(0f, Vector3.Distance(waypoint.position, leaf.position), 4);
        Assert.Equal(0f, Quaternion.Angle(waypoint.rotation, leaf.rotation), 2);
    }
}
