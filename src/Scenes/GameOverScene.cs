/*
 * Shows the game-over screen for about two seconds. Load plays the game-over sound and stops the
 * music, and Draw shows a red message and a bottom hint. Update then hands off to the highscore
 * screen, firing the scene switch before the NewHighscoreEvent. The highscore scene answers that
 * event by asking for a name when the score qualifies.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace FarseerPhysics.HelloWorld.Scenes
{
    public class GameOverScene : Scene
    {
        private SpriteBatch spriteBatch;
        private SpriteFont spriteFont;
        private Texture2D background, logo;
        /// <summary>
        /// Seconds since Load, reset there so each visit waits its own two seconds.
        /// </summary>
        private double elapsedTime;

        public GameOverScene(ContentManager content, GraphicsDeviceManager deviceManager)
            : base(content, deviceManager)
        {
            // Register the OnGameEvent event
            EventManager.OnGameEvent += new GameEventHandler(EventManager_OnGameEvent);
        }

        private void EventManager_OnGameEvent(EventArgs args)
        {
        }

        public override void Load()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(deviceManager.GraphicsDevice);

            spriteFont = content.Load<SpriteFont>("font");

            background = content.Load<Texture2D>(@"Credits");
            logo = content.Load<Texture2D>(@"Title");

            elapsedTime = 0;

            // Play game over effect
            Models.Media.PlaySoundEffect(Models.SoundEffectType.GameOver);

            // Stop music
            Models.Media.StopMusic();
        }

        public override void Unload()
        {
            spriteBatch.Dispose();
            spriteBatch = null;
            spriteFont = null;
        }

        public override void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime.TotalSeconds;

            // Leaves after more than 2 seconds, or on any Update while Escape is held.
            if (elapsedTime > 2 || Keyboard.GetState().IsKeyDown(Keys.Escape))
            {
                EventManager.FireEvent(new ShowSceneEvent(SceneType.Highscore));
                EventManager.FireEvent(new NewHighscoreEvent());
                // Restarts the menu music that Load stopped.
                Models.Media.PlayIntroMenuMusic();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Skips drawing while the sprite batch is missing, that is, before Load or after
            // Unload.
            if (spriteBatch == null)
                return;

            deviceManager.GraphicsDevice.Clear(Color.CornflowerBlue);

            var viewPort = deviceManager.GraphicsDevice.Viewport;

            // Integer division: a 720-pixel viewport puts the message at y = 360.
            TextHelper.InitialHeight = viewPort.Height / 2;

            spriteBatch.Begin();
            spriteBatch.Draw(background, background.Bounds, Color.White);
            var logoBounds = logo.Bounds;
            logoBounds.Offset(logo.Width / 2, 0);
            spriteBatch.Draw(logo, logoBounds, Color.White);

            // Draw text
            TextHelper.TextColor = Color.Red;
            DrawText("Game over!", 2);

            // Resets the shared color to white so the hint, and text drawn later, is not left red.
            TextHelper.TextColor = Color.White;
            TextHelper.InitialHeight = deviceManager.GraphicsDevice.Viewport.Height - 20;
            DrawText("Proceed to highscore screen with ESC", 1);



            spriteBatch.End();
        }

        private void DrawText(string text, float scale)
        {
            TextHelper.DrawText(spriteBatch, deviceManager.GraphicsDevice, spriteFont, text, scale);
        }
    }
}
