namespace FarseerPhysics.HelloWorld
{
    public static class Program
    {
        /// <summary>
        /// Runs the game. An optional argument, the path of a level file, starts the game in that
        /// level.
        /// </summary>
        public static void Main(string[] args)
        {
            using (var game = new Game(args.Length > 0 ? args[0] : null))
            {
                game.Run();
            }
        }
    }
}
