using AMG;
using Microsoft.Xna.Framework;
using Xunit;

namespace AMG.Tests
{
    public class TerrainTests
    {
        // A 17x17 grid, 10 units apart, centred on the origin (X and Z from -80 to 80), with a
        // wall column at grid x = 12, which is world X = 40.
        static HeightMapInfo WallAtX40()
        {
            float[,] heights = new float[17, 17];
            for (int y = 0; y < 17; y++)
                heights[12, y] = 60;
            return new HeightMapInfo(heights, 10);
        }

        [Fact]
        public void GetHeightIsZeroOnTheFloorAndNonzeroOnAWallOrOffTheMap()
        {
            HeightMapInfo map = WallAtX40();

            Assert.Equal(0, map.GetHeight(Vector3.Zero));
            Assert.Equal(0, map.GetHeight(new Vector3(-80, 0, 80)));
            Assert.Equal(60, map.GetHeight(new Vector3(40, 0, 0)));
            // Between a floor point and a wall point the height is interpolated.
            Assert.Equal(30, map.GetHeight(new Vector3(35, 0, 5)), 3);
            Assert.NotEqual(0, map.GetHeight(new Vector3(-81, 0, 0)));
            Assert.NotEqual(0, map.GetHeight(new Vector3(0, 0, 85)));
        }

        [Fact]
        public void MoveStopsAtAWallAndSlidesAlongIt()
        {
            HeightMapInfo map = WallAtX40();
            PlayerBall player = new PlayerBall(null);

            // Walk toward the wall: the avatar stops short of it.
            for (int i = 0; i < 30; i++)
            {
                player.Move(map, new Vector3(1, 0, 0), true);
                player.ApplyMovement();
            }
            Assert.InRange(player.Position.X, 10, 30 - player.Radius);
            float stoppedX = player.Position.X;

            // Pushing diagonally into the wall keeps X and moves along Z.
            for (int i = 0; i < 5; i++)
            {
                player.Move(map, Vector3.Normalize(new Vector3(1, 0, 1)), true);
                player.ApplyMovement();
            }
            Assert.Equal(stoppedX, player.Position.X);
            Assert.True(player.Position.Z > 5);
        }
    }
}
