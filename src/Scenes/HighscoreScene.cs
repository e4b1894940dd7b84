/*
 * Shows the highscore table and records new entries. When a NewHighscoreEvent arrives, the handler
 * checks whether Game.Score qualifies, pauses the game while a modal form asks for a name, then
 * adds the entry. Update does nothing while paused and returns to the menu on a fresh Escape
 * press. Draw lists at most GameConfig.HighscoreEntries rows, with names on the left and scores on
 * the right.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.HelloWorld.Models;

namespace FarseerPhysics.HelloWorld.Scenes
{
    public class HighscoreScene : Scene
    {
        private SpriteBatch spriteBatch;
        private SpriteFont spriteFont;
        private Texture2D background, logo;
        /// <summary>
        /// Keyboard state saved at the end of the previous unpaused Update, used to find the frame
        /// a key goes down; it keeps its value across visits to this scene.
        /// </summary>
        private KeyboardState oldKeyState;

        private Highscore highscore = new Highscore();

        public HighscoreScene(ContentManager content, GraphicsDeviceManager deviceManager)
            : base(content, deviceManager)
        {
            // Register the OnGameEvent event
            EventManager.OnGameEvent += new GameEventHandler(EventManager_OnGameEvent);
        }

        private void EventManager_OnGameEvent(EventArgs args)
        {
            if(args is NewHighscoreEvent)
            {
                // A score qualifies when the table is empty, when it strictly beats the lowest
                // stored score, or when the table has fewer than GameConfig.HighscoreEntries
                // entries. For example, with a full table whose lowest score is 500, a score of
                // 600 qualifies and 500 does not.
                if(highscore.GetHighscore().Count() == 0 || highscore.GetHighscore().Min(x => x.Score) < Game.Score ||
                    highscore.GetHighscore().Count() < GameConfig.HighscoreEntries)
                {
                    // Paused stays true while the modal form blocks, so Update skips its input
                    // handling; it is cleared right after the form returns.
                    Game.Paused = true;

                    var inputValueForm = new InputValueForm();

                    string name = inputValueForm.ShowModal(GameConfig.GameName, "You reached a new highscore! Please enter your name:", "player");

                    Game.Paused = false;

                    // A null or empty name adds nothing to the table.
                    if(string.IsNullOrEmpty(name))
                        return;

                    // Ok
                    highscore.Add(name, Game.Score);
                }
            }
        }

        public override void Load()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(deviceManager.GraphicsDevice);

            spriteFont = content.Load<SpriteFont>("font");

            background = content.Load<Texture2D>(@"Credits");
            logo = content.Load<Texture2D>(@"Title");

            // Play the menu music
            Models.Media.PlayIntroMenuMusic();
        }

        public override void Unload()
        {
            spriteBatch.Dispose();
            spriteBatch = null;
            spriteFont = null;
        }

        public override void Update(GameTime gameTime)
        {
            // While Paused is set nothing here runs, and oldKeyState is not updated either.
            if (Game.Paused)
                return;

            // Get keyboard state
            KeyboardState keyState = Keyboard.GetState();

            // Fires only on the frame Escape changes from up to down, so holding the key does not
            // fire it again each frame.
            if (keyState.IsKeyDown(Keys.Escape) && oldKeyState.IsKeyUp(Keys.Escape))
            {
                EventManager.FireEvent(new ShowSceneEvent(SceneType.Menu));
            }

            // Update 
            oldKeyState = keyState;
        }

        public override void Draw(GameTime gameTime)
        {
            deviceManager.GraphicsDevice.Clear(Color.CornflowerBlue);

            // Draw
            spriteBatch.Begin();

            spriteBatch.Draw(background, background.Bounds, Color.White);
            var logoBounds = logo.Bounds;
            logoBounds.Offset(logo.Width / 2, 0);
            spriteBatch.Draw(logo, logoBounds, Color.White);

            TextHelper.InitialHeight = 360;
            TextHelper.TextColor = Color.Red;
            // Title row in red at double scale; the rows below switch the color back to white.
            DrawText("Highscore\n", 2);

            // Take caps the rows at the configured count even if the table holds more.
            foreach (var item in highscore.GetHighscore().Take(GameConfig.HighscoreEntries))
            {
                TextHelper.TextColor = Color.White;
                DrawText(item.Player, item.Score.ToString(), 250);
            }

            TextHelper.InitialHeight = deviceManager.GraphicsDevice.Viewport.Height - 20;

            DrawText("Return to menu with ESC", 1);

            spriteBatch.End();

        }

        private void DrawText(string text, float scale)
        {
            TextHelper.DrawText(spriteBatch, deviceManager.GraphicsDevice, spriteFont, text, scale);
        }

        /// <summary>
        /// Draws one row at the font's natural scale inside a band desiredWidth wide, centered on
        /// the viewport. The name starts at the band's left edge and the score ends at its right
        /// edge. With an 800-pixel viewport and width 250, names start at x = 275 and scores end at
        /// x = 525.
        /// </summary>
        private void DrawText(string player, string score, float desiredWidth)
        {
            var dimsPlayer = spriteFont.MeasureString(player);
            var dimsScore = spriteFont.MeasureString(score);


            Vector2 positionPlayer, positionScore;

            {
                var viewPort = deviceManager.GraphicsDevice.Viewport;

                positionPlayer = new Vector2(viewPort.Width / 2 - desiredWidth / 2,
                                                           TextHelper.InitialHeight);

                positionScore = new Vector2(deviceManager.GraphicsDevice.Viewport.Width / 2 + desiredWidth / 2 -
                                                            dimsScore.X, TextHelper.InitialHeight);
            }

            TextHelper.InitialHeight += dimsPlayer.Y;

            // Each string is drawn in black one pixel down and right first, then in the text color
            // over it, as a drop shadow.
            spriteBatch.DrawString(spriteFont, player, positionPlayer + new Vector2(1, 1),
                                   Color.Black);

            spriteBatch.DrawString(spriteFont, player, positionPlayer,
                                    TextHelper.TextColor);

            spriteBatch.DrawString(spriteFont, score, positionScore + new Vector2(1, 1),
                                           Color.Black);

            spriteBatch.DrawString(spriteFont, score, positionScore,
                                           TextHelper.TextColor);
        }
    }
}
