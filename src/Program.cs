namespace AMG
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // Disposing the game after Run returns releases its graphics device and loaded
            // content.
            using (AvatarMazeGame game = new AvatarMazeGame())
            {
                game.Run();
            }
        }
    }
}
