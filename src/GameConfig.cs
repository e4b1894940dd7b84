/*
 * Compile-time constants for scoring, health, shot limits and level count. Because they are const,
 * their values are copied into any code that reads them at compile time. Changing one therefore
 * only takes effect once that code is rebuilt.
 */
namespace FarseerPhysics.HelloWorld
{
    /// <summary>
    /// The static configuration of the game.
    /// </summary>
    public static class GameConfig
    {
        public const string GameName = "Angry Pirates";
        public const string GameAuthor = "Alex Sample & Jordan Example";
        public const int HighscoreEntries = 10;
        public const int SimultaneousPlayerShots = 3;
        public const int ScorePerMass = 5;
        public const int PlayerHealth = 10;
        public const int PlayerCanonHealth = 5;
        public const int ScorePerHealth = 10;
        public const int HealthLossPerShot = 1;
        public const int TotalLevelCount = 5;
        public const int BonusForWinning = 500;
        public const int ChestScore = 10;
        public const float HitsPerShot = 1f;
    }
}
