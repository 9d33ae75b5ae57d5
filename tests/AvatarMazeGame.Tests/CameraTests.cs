/*
 * Checks that ChaseCamera.Reset puts the camera at its desired offset from the chased point and
 * aims it at the look-at point.
 */
using AMG;
using Microsoft.Xna.Framework;
using Xunit;

namespace AMG.Tests
{
    public class CameraTests
    {
        static ChaseCamera NewCamera()
        {
            ChaseCamera camera = new ChaseCamera();
            camera.Stiffness = 6800;
            camera.Damping = 1600;
            camera.Mass = 50;
            camera.AspectRatio = 16 / 9f;
            camera.NearPlaneDistance = 10;
            camera.FarPlaneDistance = 3000;
            camera.ChasePosition = new Vector3(100, 0, 50);
            camera.ChaseDirection = Vector3.Forward;
            camera.Up = Vector3.Up;
            camera.DesiredPositionOffset = new Vector3(0, 300, 225);
            camera.LookAtOffset = new Vector3(0, 75, 30);
            return camera;
        }

        [Fact]
        public void ResetPlacesTheCameraAtTheOffsetLookingAtTheLookAtPoint()
        {
            ChaseCamera camera = NewCamera();
            camera.Reset();

            // The chase direction Forward is -Z, so the offsets' positive Z parts point the other
            // way: 50 + 225 gives Z 275, and the look-at point below is 50 + 30 = 80; an exact
            // match also means Reset leaves no spring lag.
            Assert.Equal(new Vector3(100, 300, 275), camera.Position);
            // The look-at point lies straight ahead: in view space it is on the -Z axis.
            Vector3 lookAt = Vector3.Transform(new Vector3(100, 75, 80), camera.View);
            Assert.Equal(0, lookAt.X, 3);
            Assert.Equal(0, lookAt.Y, 3);
            Assert.True(lookAt.Z < 0);
        }
    }
}
