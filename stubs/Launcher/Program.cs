// Stands in for a gamepad on a machine without one: starts the game as src/Program.cs does,
// with an SDL virtual gamepad plugged in whose Start button follows the keyboard's Q key (the
// key EldaZa/Controller.cs already maps to Start), so the title's Start check, which reads the
// gamepad alone, can be answered from the keyboard.
using AMG.Stubs;

namespace AMG.Launcher
{
    static class Program
    {
        static void Main()
        {
            using (AvatarMazeGame game = new AvatarMazeGame())
            {
                // MonoGame starts SDL in the Game's constructor, so the pad can only be plugged
                // in now.
                VirtualGamePad pad = VirtualGamePad.Attach();
                game.Components.Add(new StartFollowsKeyQ(game, pad));
                game.Run();
            }
        }
    }
}
