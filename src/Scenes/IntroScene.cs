/*
 * Shows the intro screen with the background, the logo and a skip hint, and starts the menu music
 * in Load. It moves to the menu after more than five seconds, or while Escape is held.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace FarseerPhysics.HelloWorld.Scenes
{
    public class IntroScene : Scene
    {
        private SpriteBatch spriteBatch;
        private SpriteFont spriteFont;
        private Texture2D background;
        private Texture2D logo;
        /// <summary>
        /// Seconds since Load, reset there so each visit counts from zero.
        /// </summary>
        private double elapsedTime;

        public IntroScene(ContentManager content, GraphicsDeviceManager deviceManager)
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

            // The key is checked as held rather than newly pressed, so the menu event fires on
            // each Update while Escape is down.
            if (elapsedTime > 5 || Keyboard.GetState().IsKeyDown(Keys.Escape))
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
            // Unlike the other screens, the logo is shifted down by half its height as well as
            // right by half its width; a 400x200 logo is drawn from (200, 100).
            logoBounds.Offset(logo.Width/2, logo.Height/2);
            spriteBatch.Draw(logo, logoBounds, Color.White);
            
            // Places the hint 20 pixels above the bottom of the viewport.
            TextHelper.InitialHeight = deviceManager.GraphicsDevice.Viewport.Height - 20;

            DrawText("Skip intro with ESC");

            spriteBatch.End();
        }

        private void DrawText(string text)
        {
            TextHelper.DrawText(spriteBatch, deviceManager.GraphicsDevice, spriteFont, text, 1);
        }
    }
}
