/*
 * Checks the screens around play: intro, menu, credits, highscore, game over and music. Each test
 * shows a scene through GameDriver, presses keys for whole frames, and reads the current scene or
 * private fields. The name prompt reads from Console.In, so each game over is given a StringReader
 * first. Table reads the list from the single HighscoreScene the game holds. Tests share the game
 * and its highscore.xml, so the table test measures the entries it finds rather than assuming a
 * count.
 */
using System;
using System.IO;
using System.Linq;
using FarseerPhysics.HelloWorld.Models;
using FarseerPhysics.HelloWorld.Scenes;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FarseerPhysics.HelloWorld.Tests
{
    public class ScreenTests
    {
        private static TestGame Game => GameDriver.Game;

        [Fact]
        public void TheGameOpensOnTheIntroWhichGoesToTheMenuAfterFiveSecondsOrOnEscape()
        {
            GameDriver.Run(() =>
            {
                // FirstScene was recorded after the game's first frame in GameDriver's start.
                Assert.IsType<IntroScene>(GameDriver.FirstScene);

                GameDriver.Show(SceneType.Intro);
                // 4.9 s is 294 frames and the intro is still showing; 12 more frames go past the
                // five seconds.
                Game.Seconds(4.9);
                Assert.IsType<IntroScene>(HelloWorld.Game.CurrentScene);
                Game.Seconds(0.2);
                Assert.IsType<MenuScene>(HelloWorld.Game.CurrentScene);

                GameDriver.Show(SceneType.Intro);
                GameDriver.Press(Keys.Escape);
                Assert.IsType<MenuScene>(HelloWorld.Game.CurrentScene);
            });
        }

        [Fact]
        public void TheMenuSelectionWrapsAndEnterOrSpacePicksTheEntry()
        {
            GameDriver.Run(() =>
            {
                GameDriver.ShowMenuOnFirstEntry();

                // Up from entry 0 wraps round to entry 3.
                GameDriver.Press(Keys.Up);
                Assert.Equal(3, GameDriver.MenuEntry);
                GameDriver.Press(Keys.Down);
                Assert.Equal(0, GameDriver.MenuEntry);

                GameDriver.Press(Keys.Down);
                GameDriver.Press(Keys.Down);
                // Entry 2 opens the credits with Space as well as Enter.
                GameDriver.Press(Keys.Space);
                Assert.IsType<CreditsScene>(HelloWorld.Game.CurrentScene);

                GameDriver.Show(SceneType.Menu);
                // The menu kept entry 2 from before the credits, so Down moves the selection to 3.
                GameDriver.Press(Keys.Down);
                Assert.Equal(3, GameDriver.MenuEntry);
                Game.ExitRequested = false;
                GameDriver.Press(Keys.Enter);
                // Entry 3 asks the game to exit. OnExiting records this and cancels, so the shared
                // game keeps running; one more frame is run before the check.
                Game.RunOneFrame();
                Assert.True(Game.ExitRequested);
            });
        }

        [Fact]
        public void CreditsAndHighscoreGoBackToTheMenuOnEscape()
        {
            GameDriver.Run(() =>
            {
                foreach (var scene in new[] { SceneType.Credits, SceneType.Highscore })
                {
                    GameDriver.Show(scene);
                    Game.Frames(2);
                    GameDriver.Press(Keys.Escape);
                    Assert.IsType<MenuScene>(HelloWorld.Game.CurrentScene);
                }
            });
        }

        [Fact]
        public void TheGameOverScreenAsksForANameThatGoesIntoTheTableOfTheTenBest()
        {
            GameDriver.Run(() =>
            {
                // The table starts empty, and the file exists even though GameDriver deleted it
                // before starting.
                Assert.Equal(new PlayerScorePair[0], GameDriver.HighscoreAtStart.GetHighscore());
                Assert.True(File.Exists("highscore.xml"));

                AskAfterGameOver(120, "Anna\n");
                Assert.IsType<HighscoreScene>(HelloWorld.Game.CurrentScene);
                // An empty line puts the name "player" into the table.
                AskAfterGameOver(80, "\n");
                Assert.Contains("Anna:120", Table());
                Assert.Contains("player:80", Table());
                int entries = Table().Length;
                // Input with no line at all adds nothing, even for a score of 500.
                AskAfterGameOver(500, "");
                Assert.Equal(entries, Table().Length);

                // Fills the table to ten entries with the lowest score used.
                while (Table().Length < 10)
                    AskAfterGameOver(10, "Crew\n");
                string before = GameDriver.Output.ToString();
                AskAfterGameOver(10, "Late\n");
                // An eleventh score of 10 does not get in, so no "new highscore" message is
                // printed.
                Assert.DoesNotContain("new highscore", GameDriver.Output.ToString().Substring(before.Length));

                // One more than the current best must take the first row.
                int best = int.Parse(Table()[0].Split(':')[1]) + 1;
                AskAfterGameOver(best, "Bert\n");
                Assert.Equal("Bert:" + best, Table()[0]);
                Assert.Contains("<Player>Bert</Player>", File.ReadAllText("highscore.xml"));
            });
        }

        [Fact]
        public void TheMenuMusicKeepsPlayingTheGameHasItsOwnAndGameOverStopsIt()
        {
            GameDriver.Run(() =>
            {
                GameDriver.Show(SceneType.Menu);
                Assert.Equal("IntroMenuMusic", Microsoft.Xna.Framework.Media.MediaPlayer.Queue.ActiveSong.Name);
                GameDriver.Show(SceneType.Game, 0);
                Assert.Equal("GameMusic", Microsoft.Xna.Framework.Media.MediaPlayer.Queue.ActiveSong.Name);
                Assert.Equal(Microsoft.Xna.Framework.Media.MediaState.Playing, Microsoft.Xna.Framework.Media.MediaPlayer.State);
                // Game over reads a name, and empty input answers it.
                Console.SetIn(new StringReader(""));
                GameDriver.Show(SceneType.GameOver);
                Assert.Equal(Microsoft.Xna.Framework.Media.MediaState.Stopped, Microsoft.Xna.Framework.Media.MediaPlayer.State);
            });
        }

        /// <summary>
        /// Shows the game-over screen with the score and lets it go on to the highscore screen,
        /// answering the name prompt with the input given.
        /// </summary>
        private static void AskAfterGameOver(int score, string input)
        {
            HelloWorld.Game.Score = score;
            Console.SetIn(new StringReader(input));
            GameDriver.Show(SceneType.GameOver);
            // 2.1 s lets game over move on to the highscore screen.
            Game.Seconds(2.1);
        }

        private static string[] Table()
        {
            var highscore = GameDriver.Field<Highscore>(GameDriver.Scene<HighscoreScene>(), "highscore");
            return highscore.GetHighscore().Select(entry => entry.Player + ":" + entry.Score).ToArray();
        }
    }
}
