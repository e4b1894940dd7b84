/*
 * Shows the credits screen. Load fetches the font and two textures and starts the menu music.
 * Update returns to the menu on Escape. Draw paints the background, the logo and a column of
 * label/value rows. Rows are placed by moving the shared TextHelper.InitialHeight cursor down, so
 * Draw resets that cursor before the first row and again before the bottom hint.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace FarseerPhysics.HelloWorld.Scenes
{
    public class CreditsScene : Scene
    {
        private SpriteBatch spriteBatch;
        private SpriteFont spriteFont;
        private Texture2D background;
        private Texture2D logo;
        /// <summary>
        /// Seconds since Load; it is reset there and grows in Update.
        /// </summary>
        private double elapsedTime;

        public CreditsScene(ContentManager content, GraphicsDeviceManager deviceManager)
            : base(content, deviceManager)
        {
            // Register the OnGameEvent event
            EventManager.OnGameEvent += new GameEventHandler(EventManager_OnGameEvent);
        }

        /// <summary>
        /// Subscribed in the constructor; it ignores every event.
        /// </summary>
        private void EventManager_OnGameEvent(EventArgs args)
        {
        }

        public override void Load()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(deviceManager.GraphicsDevice);

            spriteFont = content.Load<SpriteFont>("font");

            elapsedTime = 0;

            background = content.Load<Texture2D>(@"Credits");
            logo = content.Load<Texture2D>(@"Title");

            // Play the menu music
            Models.Media.PlayIntroMenuMusic();
        }

        public override void Unload()
        {
            // Unload frees the sprite batch, so Load must run again before the next Draw.
            spriteBatch.Dispose();
            spriteBatch = null;
            spriteFont = null;
        }

        public override void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime.TotalSeconds;

            // This checks whether the key is held, not newly pressed, so the menu event fires on
            // every Update while Escape is down.
            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
            {
                EventManager.FireEvent(new ShowSceneEvent(SceneType.Menu));
            }
        }

        public override void Draw(GameTime gameTime)
        {
            deviceManager.GraphicsDevice.Clear(Color.CornflowerBlue);

            // Draw
            spriteBatch.Begin();

            spriteBatch.Draw(background, background.Bounds, Color.White);
            var logoBounds = logo.Bounds;
            // Shifts the logo right by half its own width, so a 400-pixel-wide logo starts at x =
            // 200.
            logoBounds.Offset(logo.Width/2, 0);
            spriteBatch.Draw(logo, logoBounds, Color.White);

            // Rows begin 360 pixels down, and each DrawText call below moves this shared cursor
            // down by one row.
            TextHelper.InitialHeight = 360;

            // TextHelper.TextColor is not set in this scene, so the labels use whatever color the
            // previous screen left there.
            DrawText("Code:", "Sam Example", 1000);
            DrawText("Graphics:", "Robin Sample", 1000);
            DrawText("Level designers:", "Sam Example, Robin Sample",  1000);
            DrawText("Assistant level designer:", "Kim Placeholder", 1000);
            DrawText("Sound effects:", "Public domain", 1000);
            DrawText("Music:", "Secret of Monkey Island Soundtrack, composed by Michael Land", 1000);

            // Moves the cursor to 20 pixels above the bottom edge for the hint line.
            TextHelper.InitialHeight = deviceManager.GraphicsDevice.Viewport.Height - 20;

            DrawText("Go back to the menu with ESC");

            spriteBatch.End();

            
        }

        /// <summary>
        /// Draws one row at 1.5x scale inside a band desiredWidth wide, centered on the viewport.
        /// The left text sits flush to the band's left edge and the right text flush to its right
        /// edge. Each string is drawn first in black, one pixel down and right, then in the text
        /// color on top as a drop shadow.
        /// </summary>
        private void DrawText(string left, string right, float desiredWidth)
        {
            var scale = 1.5f;

            var dimsLeft = spriteFont.MeasureString(left)*scale;
            var dimsRight = spriteFont.MeasureString(right)*scale;


            Vector2 positionLeft, positionRight;

            {
                var viewPort = deviceManager.GraphicsDevice.Viewport;

                // Viewport.Width/2 is integer division. With a 1280-pixel viewport and
                // desiredWidth 1000, the left text starts at x = 640 - 500 = 140 and the right
                // text ends at x = 1140.
                positionLeft = new Vector2(viewPort.Width/2 - desiredWidth/2,
                                                           TextHelper.InitialHeight);

                positionRight = new Vector2(deviceManager.GraphicsDevice.Viewport.Width/2 + desiredWidth/2 -
                                                            dimsRight.X, TextHelper.InitialHeight);
            }

            // Only the left text's height advances the cursor, so the next row starts below this
            // row's label.
            TextHelper.InitialHeight += dimsLeft.Y;

            spriteBatch.DrawString(spriteFont, left, positionLeft + new Vector2(1, 1),
                                   Color.Black, 0, new Vector2(), scale, SpriteEffects.None, 0);

            spriteBatch.DrawString(spriteFont, left, positionLeft,
                                   TextHelper.TextColor, 0, new Vector2(), scale, SpriteEffects.None, 0);

            spriteBatch.DrawString(spriteFont, right, positionRight + new Vector2(1, 1),
                                           Color.Black, 0, new Vector2(), scale, SpriteEffects.None, 0);

            spriteBatch.DrawString(spriteFont, right, positionRight,
                                           TextHelper.TextColor,  0, new Vector2(), scale, SpriteEffects.None, 0);
        }

        private void DrawText(string text)
        {
            TextHelper.DrawText(spriteBatch, deviceManager.GraphicsDevice, spriteFont, text, 1);

        }
    }
}
