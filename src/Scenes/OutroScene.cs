/*
 * Shows the win screen. Load adds the winning bonus to Game.Score, stops the music and plays the
 * win sound, and Draw shows the bonus message. After more than ten seconds, or while Escape is
 * held, Update switches to the highscore screen. It then fires the NewHighscoreEvent that lets the
 * highscore scene record the raised score.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace FarseerPhysics.HelloWorld.Scenes
{
    public class OutroScene : Scene
    {
        private SpriteBatch spriteBatch;
        private SpriteFont spriteFont;
        private Texture2D background, logo;
        /// <summary>
        /// Seconds since Load, reset there.
        /// </summary>
        private double elapsedTime;

        public OutroScene(ContentManager content, GraphicsDeviceManager deviceManager)
            : base(content, deviceManager)
        {
            // Register the OnGameEvent event
            EventManager.OnGameEvent += new GameEventHandler(EventManager_OnGameEvent);
        }

        private void EventManager_OnGameEvent(EventArgs args)
        {
        }

        /// <summary>
        /// Load raises Game.Score by GameConfig.BonusForWinning each time it runs, so the highscore
        /// check fired from Update sees the score with the bonus included.
        /// </summary>
        public override void Load()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(deviceManager.GraphicsDevice);

            spriteFont = content.Load<SpriteFont>("font");

            background = content.Load<Texture2D>(@"Credits");
            logo = content.Load<Texture2D>(@"Title");

            elapsedTime = 0;

            // Increase game score
            Game.Score += GameConfig.BonusForWinning;

            // Stop music
            Models.Media.StopMusic();

            // Play win effect
            Models.Media.PlaySoundEffect(Models.SoundEffectType.GameWin);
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

            // The scene switch fires before NewHighscoreEvent, and the menu music restarts
            // afterwards because Load stopped it.
            if(elapsedTime > 10 || Keyboard.GetState().IsKeyDown(Keys.Escape))
            {
                EventManager.FireEvent(new ShowSceneEvent(SceneType.Highscore));
                EventManager.FireEvent(new NewHighscoreEvent());
                Models.Media.PlayIntroMenuMusic();
            }
        }

        public override void Draw(GameTime gameTime)
        {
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
            // The bonus shown here is the same GameConfig value Load added to the score.
            DrawText("You won the game! You earn " + GameConfig.BonusForWinning + " bonus points!", 2);

            // Resets the shared color to white for the hint and for screens drawn later.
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
