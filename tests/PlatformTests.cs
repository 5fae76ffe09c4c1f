using UnityEngine;
using Xunit;

public class PlatformTests
{
    [Fact]
    public void J73_MoverSnapsToAWaypointThenMovesBackAtItsSpeed()
    {
        using (var game = new GameBoot())
        {
            FL_Mover mover = null;
            game.Build(() =>
            {
                var path = new GameObject("Path").transform;
                new GameObject("Closed").transform.SetParent(path);
                var open = new GameObject("Open").transform;
                open.SetParent(path);
                open.position = new Vector3(0f, 3f, 0f);
                open.rotation = Quaternion.Euler(0f, 90f, 0f);
                mover = new GameObject("Door").AddComponent<FL_Mover>();
                mover.PathWaypoints = path;
                mover.MoveSpeed = 1.5f;
            });

            mover.snapTo(1);
            Assert.Equal(new Vector3(0f, 3f, 0f), mover.transform.position);
            Assert.Equal(90f, mover.transform.eulerAngles.y, 3);

            mover.GoTo(0);
            game.Host.Frames(60);
            Assert.Equal(1.5f, mover.transform.position.y, 3);
            game.Host.Frames(120);
            Assert.Equal(Vector3.zero, mover.transform.position);
            Assert.Equal(Quaternion.identity, mover.transform.rotation);
        }
    }
}
