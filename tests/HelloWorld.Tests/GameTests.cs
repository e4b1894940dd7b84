/*
 * Plays levels through GameDriver on the game's thread. Each test shows a game scene, holds keys
 * or drives the mouse, and steps frames. It then reads the scene's private fields by reflection to
 * check positions, bodies, score and health. Items are found by name in the scene's Level and
 * mapped to their physics bodies, so a collected or destroyed item shows as a null body. All tests
 * share the one game and its static Score, Health and ShotsFired, so each test sets the values it
 * checks before acting. The game's messages and its name prompt go through the console that
 * GameDriver captures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FarseerPhysics.Dynamics;
using FarseerPhysics.HelloWorld.Models;
using FarseerPhysics.HelloWorld.Scenes;
using GLEED2D;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FarseerPhysics.HelloWorld.Tests
{
    /// <summary>
    /// Levels played as a player plays them: keys, mouse and the game's own frames.
    /// </summary>
    public class GameTests
    {
        private static TestGame Game => GameDriver.Game;

        /// <summary>
        /// The cast throws while any other scene is current, so every helper below works only while
        /// a level is playing.
        /// </summary>
        private static GameScene Scene => (GameScene)HelloWorld.Game.CurrentScene;

        private static TextureItem Item(string name)
        {
            // The name is looked up across all layers, and the first match wins. An unknown name
            // gives null, and the cast fails if the item is not a TextureItem.
            return (TextureItem)GameDriver.Field<Level>(Scene, "level").getItemByName(name);
        }

        /// <summary>
        /// The item's body, or null once it is collected or destroyed.
        /// </summary>
        private static Body Body(string name)
        {
            Body body = null;
            var item = Item(name);
            // An unknown name and an item with no entry in itemBodyMap both leave body null.
            if (item != null)
                GameDriver.Field<Dictionary<Item, Body>>(Scene, "itemBodyMap").TryGetValue(item, out body);
            return body;
        }

        /// <summary>
        /// Sails right until the ship is past x, then brakes until it stops.
        /// </summary>
        private static void SailTo(float x)
        {
            GameDriver.Hold(Keys.D);
            // The position is checked only every five frames, so the ship usually ends some way
            // past x.
            while (Item("hero").Position.X < x)
                Game.Frames(5);
            GameDriver.Hold(Keys.A);
            // A brakes until the horizontal velocity is no longer positive. If hero has no body,
            // Body returns null and this line throws.
            while (Body("hero").LinearVelocity.X > 0)
                Game.Frames(1);
            // Releases every key so that later frames do not keep steering.
            GameDriver.Hold();
        }

        /// <summary>
        /// Points the mouse from the cannon's place on the screen along the angle, and clicks.
        /// </summary>
        private static void Aim(double angle, bool fire = false)
        {
            // Adds cameraPosition to turn the item's level X into a window X. For example, a
            // cannon at X 900 with cameraPosition −500 is at window X 400.
            var canon = Item("heroCanon").Position + new Microsoft.Xna.Framework.Vector2(GameDriver.Field<float>(Scene, "cameraPosition"), 0);
            // Picks a point 200 pixels out along the angle. Window y grows downward, so −π/4 gives
            // roughly (X+141, Y−141), which is up and to the right.
            int x = (int)(canon.X + 200 * Math.Cos(angle)), y = (int)(canon.Y + 200 * Math.Sin(angle));
            GameDriver.Mouse(x, y, fire ? "mousedown" : null);
            Game.Frames(1);
            // Button down and button up each get their own frame, so the game sees the click held
            // for one update. With fire false, only the pointer moves.
            GameDriver.Mouse(x, y, fire ? "mouseup" : null);
            Game.Frames(1);
        }

        /// <summary>
        /// Counts what the hero's shooter returns from GetAmmo; the tests wait for this to reach 0
        /// before judging a shot.
        /// </summary>
        private static int BallsInFlight => GameDriver.Field<Shooter>(Scene, "heroShooter").GetAmmo().Count();

        [Fact]
        public void ANewGameFromTheMenuPlaysLevelZeroWithTheCameraOnTheShip()
        {
            GameDriver.Run(() =>
            {
                GameDriver.ShowMenuOnFirstEntry();
                // Score is set to 99 first, so the assert below proves that a new game resets it
                // to 0.
                HelloWorld.Game.Score = 99;
                GameDriver.Press(Keys.Enter);

                Assert.Equal("level0.xml", GameDriver.Field<string>(Scene, "levelPath"));
                Assert.Equal(new[] { 10, 0, 0 }, new[] { HelloWorld.Game.Health, HelloWorld.Game.ShotsFired, HelloWorld.Game.Score });

                float start = Item("hero").Position.X;
                GameDriver.Hold(Keys.D);
                // 1.5 s is 90 frames with D held.
                Game.Seconds(1.5);
                float sailed = Item("hero").Position.X;
                Assert.True(sailed > start + 150, "D sails right");
                // The camera keeps the ship 200 pixels from the left edge, to within 10. For
                // example, the ship at X 700 gives cameraPosition −500.
                Assert.Equal(200 - sailed, GameDriver.Field<float>(Scene, "cameraPosition"), 10f);

                GameDriver.Hold(Keys.A);
                Game.Seconds(2);
                GameDriver.Hold();
                Assert.True(Item("hero").Position.X < sailed - 50, "A sails left");
            });
        }

        [Fact]
        public void ALevelFromAPathPlacesAScaledCircleBodyAtItsItem()
        {
            GameDriver.Run(() =>
            {
                // The scene that Program's level argument starts, shown as the game shows its next scene.
                var graphics = (Microsoft.Xna.Framework.GraphicsDeviceManager)Game.Services.GetService(typeof(Microsoft.Xna.Framework.IGraphicsDeviceManager));
                // Sets the private nextScene directly, so the next frame switches to a GameScene
                // loaded from the absolute path without going through the menu.
                typeof(HelloWorld.Game).GetField("nextScene", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .SetValue(Game, new GameScene(Game.Content, graphics, Path.Combine(AppContext.BaseDirectory, "tower-hits-chest.xml")));
                Game.Frames(1);

                // Vector2 equality is exact, so the body's position scaled by 64 must give exactly
                // (1300, 300).
                Assert.Equal(new Microsoft.Xna.Framework.Vector2(1300, 300), Body("buoy").Position * 64);
            });
        }

        [Fact]
        public void TheCannonFollowsTheMouseUpToHorizontalAndFiresAtMostThreeBalls()
        {
            GameDriver.Run(() =>
            {
                GameDriver.Show(SceneType.Game, 0);
                Game.Seconds(0.5);

                // Reset so that the count covers only this test's clicks.
                HelloWorld.Game.ShotsFired = 0;
                Aim(-Math.PI / 4);
                Assert.Equal(-Math.PI / 4, Item("heroCanon").Rotation, 0.05);
                Aim(Math.PI / 4);
                // Aiming below horizontal leaves the rotation at 0; the cannon does not turn past
                // horizontal.
                Assert.Equal(0, Item("heroCanon").Rotation, 0.001);

                // Four firing clicks, two frames apart. Only three count as shots and three balls
                // fly, so the fourth click is refused while three are out.
                for (int shot = 0; shot < 4; shot++)
                    Aim(-1.2, true);
                Assert.Equal(3, HelloWorld.Game.ShotsFired);
                Assert.Equal(3, BallsInFlight);
            });
        }

        [Fact]
        public void ACoinAddsItsValueAndBallsThatHitAnEnemyOftenEnoughDestroyItWithItsFlag()
        {
            GameDriver.Run(() =>
            {
                GameDriver.Show(SceneType.Game, 0);
                // The other enemy's balls would reach the ship and the coins here; they are another test's subject.
                GameDriver.Field<List<Shooter>>(Scene, "shooters").ForEach(shooter => shooter.Unload());
                HelloWorld.Game.Score = 0;
                // Sailing to 650 passes coin1: its body disappears and its value of 5 is added to
                // the score.
                SailTo(650);
                Assert.Null(Body("coin1"));
                Assert.Equal(5, HelloWorld.Game.Score);

                // The masses are read now, because Body returns null once the enemy is destroyed.
                var masses = new[] { Body("enemy1").Mass, Body("enemy1Flag").Mass };
                // This is the scene's own dictionary, so the reads in the loop see each new hit.
                var hits = GameDriver.Field<Dictionary<Item, float>>(Scene, "itemHits");
                double angle = -0.8;
                int hitCount = 0;
                // A hit keeps the angle; a miss steepens it by 0.05. The loop ends once enemy1's
                // body is gone or the angle passes −1.3, after about ten misses.
                while (Body("enemy1") != null && angle > -1.3)
                {
                    float before = hits.GetValueOrDefault(Item("enemy1"));
                    Aim(angle, true);
                    // Waits until every ball is gone, checking every 10 frames, so each shot's
                    // effect has settled before it is compared.
                    while (BallsInFlight > 0)
                        Game.Frames(10);
                    if (hits.GetValueOrDefault(Item("enemy1")) > before)
                        hitCount++;
                    else
                        angle -= 0.05;
                }

                Assert.Null(Body("enemy1"));
                Assert.Null(Body("enemy1Flag"));
                Assert.True(hitCount > 1, "one ball is not enough");
                // The score is 5 from the coin plus each mass times 5, rounded. For example,
                // masses 2.42 and 0.32 give 12 + 2, for a score of 19.
                Assert.Equal(5 + masses.Sum(mass => (int)Math.Round(mass * 5)), HelloWorld.Game.Score);
            });
        }

        [Fact]
        public void EnemyBallsBreakThePartsOfTheShipAndCostHealthUntilTheGameIsOver()
        {
            GameDriver.Run(() =>
            {
                GameDriver.Show(SceneType.Game, 0);
                // After sailing to 1100, the ship waits 3 s there.
                SailTo(1100);
                Game.Seconds(3);
                Assert.InRange(HelloWorld.Game.Health, 1, 9);
                // At least one of these parts must have lost its body.
                Assert.Contains(new[] { "schiffMast", "schiffTuch", "schiffAussichtsturm", "schiffFlagge", "schiffQuerbalken" }, part => Body(part) == null);

                // The ship stays where the enemy's balls land until its last point of health is gone.
                HelloWorld.Game.Health = 1;
                // This answers the name prompt that follows game over.
                Console.SetIn(new StringReader("Sunk\n"));
                // Up to 120 quarter-second steps (30 s). The ship is steered back toward X 1000
                // each step, and the loop stops as soon as the scene changes.
                for (int step = 0; step < 120 && HelloWorld.Game.CurrentScene is GameScene; step++)
                {
                    GameDriver.Hold(Item("hero").Position.X < 1000 ? Keys.D : Keys.A);
                    Game.Seconds(0.25);
                }
                GameDriver.Hold();
                Assert.Equal(0, HelloWorld.Game.Health);
                Assert.IsType<GameOverScene>(HelloWorld.Game.CurrentScene);
                // Game over moves on to the highscore screen after 2.1 s of frames.
                Game.Seconds(2.1);
                Assert.IsType<HighscoreScene>(HelloWorld.Game.CurrentScene);
                // highscore.xml is read from the temporary working directory that GameDriver set.
                Assert.Contains("<Player>Sunk</Player>", File.ReadAllText("highscore.xml"));
            });
        }

        [Fact]
        public void FiveHitsOnTheCannonEndTheGameWithItsMessage()
        {
            GameDriver.Run(() =>
            {
                GameDriver.Show(SceneType.Game, 0);
                Game.Frames(1);
                // Only output written after this point is searched.
                string before = GameDriver.Output.ToString();
                for (int hit = 1; hit <= 5; hit++)
                {
                    // Checked before every hit, so the game must not end before the fifth.
                    Assert.IsType<GameScene>(HelloWorld.Game.CurrentScene);
                    // What the enemy's shooter reports when its ball hits the cannon's base.
                    EventManager.FireEvent(new AmmoCollissionEvent(Body("enemy2"), Body("heroCanonBase")));
                    Game.Frames(1);
                }

                Assert.Contains("The ship canon was destroyed!", GameDriver.Output.ToString().Substring(before.Length));
                Assert.IsType<GameOverScene>(HelloWorld.Game.CurrentScene);
            });
        }

        [Fact]
        public void TheChestCompletesTheLevelWithItsBonusAndAfterTheLastLevelComesTheOutro()
        {
            GameDriver.Run(() =>
            {
                GameDriver.Show(SceneType.Game, 0);
                var level0 = Scene;
                HelloWorld.Game.Score = 0;
                string before = GameDriver.Output.ToString();
                GameDriver.Hold(Keys.D);
                // D is held for at most 1200 frames (20 s), checked every 5. The loop stops once
                // the current scene is no longer the level-0 scene object.
                for (int frame = 0; frame < 1200 && HelloWorld.Game.CurrentScene == level0; frame += 5)
                    Game.Frames(5);
                GameDriver.Hold();

                string message = GameDriver.Output.ToString().Substring(before.Length);
                // Captures the health and two point figures; the shot penalty must be 0, since
                // nothing was fired.
                var figures = Regex.Match(message, @"Level complete!\s+Remaining ship health: (\d+) x 10 = (\d+) points\s+" +
                                                   @"Penalty for fired shots: 0 points\s+Total bonus score: (\d+)");
                Assert.True(figures.Success, message);
                int health = int.Parse(figures.Groups[1].Value);
                // Both the health points and the total bonus equal health times 10.
                Assert.Equal(new[] { health * 10, health * 10 }, new[] { int.Parse(figures.Groups[2].Value), int.Parse(figures.Groups[3].Value) });
                // For example, health 8 gives 15 + 10 + 80 = 105.
                Assert.Equal(5 * 3 + 10 + health * 10, HelloWorld.Game.Score);
                Assert.Equal("level1.xml", GameDriver.Field<string>(Scene, "levelPath"));

                GameDriver.Show(SceneType.Game, 4);
                int score = HelloWorld.Game.Score;
                // What the player's shooter reports when its ball hits the chest.
                EventManager.FireEvent(new AmmoCollissionEvent(Body("heroCanon"), Body("chest")));
                Game.Frames(1);
                Assert.IsType<OutroScene>(HelloWorld.Game.CurrentScene);
                // The chest adds 10 + 100 + 500 on top of the score the level started with.
                Assert.Equal(score + 10 + 100 + 500, HelloWorld.Game.Score);

                Console.SetIn(new StringReader("Captain\n"));
                // Escape on the outro leads to the highscore screen, which takes the name
                // "Captain" from the console.
                GameDriver.Press(Keys.Escape);
                Assert.IsType<HighscoreScene>(HelloWorld.Game.CurrentScene);
                Assert.Contains("<Player>Captain</Player>", File.ReadAllText("highscore.xml"));
            });
        }
    }
}
