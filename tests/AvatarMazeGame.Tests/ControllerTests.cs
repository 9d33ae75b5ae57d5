/*
 * Checks the Controller's per-frame button states. Each step pumps SDL's events through the
 * GameDriver and then updates a Controller the test builds itself, so pad buttons set on the
 * virtual pad and key events queued through SDL both reach it. The first test follows a pad button
 * through Down, Held, Up and released. The second checks that Space and W map onto A and onto a
 * left stick Y of 1.
 */
using EldaZa;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AMG.Tests
{
    public class ControllerTests
    {
        // SDL keycodes
        const int SdlKeySpace = 32;
        const int SdlKeyW = 'w';

        /// <summary>
        /// Pumping first moves the virtual pad's and keyboard's queued changes into MonoGame's
        /// state; otherwise the controller would read the previous frame.
        /// </summary>
        static void Update(GameDriver driver, Controller controller)
        {
            driver.Pump();
            controller.Update(new GameTime());
        }

        [Fact]
        public void APadButtonGoesDownHeldUpAndNotHeld()
        {
            using (GameDriver driver = new GameDriver())
            {
                Controller controller = new Controller();
                // This first update records A as released, so the press on the next frame counts
                // as a change.
                Update(driver, controller);

                driver.Pad.SetButton(Buttons.A, true);
                Update(driver, controller);
                Assert.True(controller.A.IsDown());
                Update(driver, controller);
                Assert.True(controller.A.IsHeld());
                // Down lasts only the frame of the press, while Held stays true as long as the
                // button is pressed.
                Assert.False(controller.A.IsDown());

                driver.Pad.SetButton(Buttons.A, false);
                Update(driver, controller);
                Assert.True(controller.A.IsUp());
                Update(driver, controller);
                // Up also lasts only one frame, so on the second frame after release neither Up
                // nor Held is set.
                Assert.False(controller.A.IsUp() || controller.A.IsHeld());
            }
        }

        [Fact]
        public void KeysMapOntoButtonsAndTheLeftStick()
        {
            using (GameDriver driver = new GameDriver())
            {
                Controller controller = new Controller();
                // No update runs before the keys go down, so the first update already sees A
                // pressed and reports it as Down.
                driver.Key(SdlKeySpace, true);
                driver.Key(SdlKeyW, true);
                Update(driver, controller);
                Assert.True(controller.A.IsDown());
                Assert.Equal(1, controller.LStick.Y);

                // A key still held on the next frame reads Held, not Down again.
                Update(driver, controller);
                Assert.True(controller.A.IsHeld());
                Assert.False(controller.A.IsDown());

                driver.Key(SdlKeySpace, false);
                driver.Key(SdlKeyW, false);
                Update(driver, controller);
                Assert.False(controller.A.IsHeld());
                // With no direction key held, the stick has no value rather than a zero vector.
                Assert.False(controller.LStick.HasValue);
            }
        }
    }
}
