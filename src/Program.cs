namespace JetOut
{
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Disposing the game on exit releases its graphics and audio resources.
            using (MyGame game = new MyGame(args))
            {
                game.Run();
            }
        }
    }
}
