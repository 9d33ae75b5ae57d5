/*
 * Tests keys, doors and barriers. In Level03 a matching key carried into its door removes both and
 * lets the player through, while a held object of another colour is pushed back. In Level04 a
 * barrier pushes the player back until a shop item is applied, and then it breaks. Each case
 * starts from a fixed spot and walks one second with the stick up, which is -Z.
 */
using Microsoft.Xna.Framework;
using Xunit;

namespace AMG.Tests
{
    public class KeyDoorBarrierTests
    {
        // Level03's blue door stands across the corridor from (0, -280) to (0, -420).
        static readonly Vector3 BeforeTheDoor = new Vector3(0, 0, -280);

        [Fact]
        public void TheMatchingKeyOpensItsDoor()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.LoadLevel("Level03");
                DoorKey key = driver.Find<DoorKey>();
                Door door = driver.Find<Door>();

                driver.Teleport(key.Position);
                // Two frames on the key's spot are enough for the player to pick it up.
                driver.Step(2);
                Assert.Same(key, driver.Game.Player.HeldItem);
                // A carried key is drawn at the avatar's hand.
                Assert.Equal(driver.Game.Player.HandMatrix, key.Matrix);

                driver.Teleport(BeforeTheDoor);
                // A stick Y of 1 for a second walks from Z -280 through the door's span.
                driver.Walk(0, 1, 1);

                Assert.False(door.IsAlive);
                Assert.False(key.IsAlive);
                Assert.Null(driver.Game.Player.HeldItem);
                // The key is used up and the hand empties; a Z below -380 shows the player passed
                // the door.
                Assert.True(driver.Game.Player.Position.Z < -380);
            }
        }

        [Fact]
        public void AWrongKeyBounces()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.LoadLevel("Level03");
                Door door = driver.Find<Door>();

                // The held object's tag is "red", which does not match Level03's blue door.
                driver.Game.Player.HeldItem = new MazeObject(driver.Game, "red", Vector3.Zero, null, null);
                driver.Teleport(BeforeTheDoor);
                driver.Walk(0, 1, 1);
                Assert.True(door.IsAlive);
                // A Z above -330 shows the player was pushed back before the door.
                Assert.True(driver.Game.Player.Position.Z > -330);
            }
        }

        [Fact]
        public void ABarrierBouncesWithoutItsPendantAndBreaksWithIt()
        {
            using (GameDriver driver = new GameDriver())
            {
                // Level04's purple barrier closes the branch to a star, entered from (280, 140)
                // going north; its box reaches Z 69.
                driver.NewGame();
                driver.LoadLevel("Level04");
                Lava barrier = driver.Find<Lava>();
                Vector3 before = new Vector3(280, 0, 140);

                driver.Teleport(before);
                driver.Walk(0, 1, 1);
                Assert.True(barrier.IsAlive);
                Assert.True(driver.Game.Player.Position.Z > 69);

                // Only after this shop item is applied does the same walk break the barrier.
                driver.Game.Player.ApplyItem(driver.Game.ShopItems[11]);
                driver.Teleport(before);
                driver.Walk(0, 1, 1);
                Assert.False(barrier.IsAlive);
                // A Z below 60 is past the barrier's edge at 69.
                Assert.True(driver.Game.Player.Position.Z < 60);
            }
        }
    }
}
