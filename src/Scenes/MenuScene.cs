/*
 * Runs the main menu. The constructor builds a list of label/action pairs once. Update moves a
 * highlighted index with the arrow keys and runs the chosen action when Enter or Space is newly
 * pressed. Draw lists the labels, with the highlighted one red and pulsing in size. Each action
 * leaves the menu by firing an event through EventManager, and key presses are found by comparing
 * the current keyboard state with the one saved at the end of the previous Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace FarseerPhysics.HelloWorld.Scenes
{
    public class MenuScene : Scene
    {
        /// <summary>
        /// Index into menuEntries of the highlighted entry, kept between 0 and Count - 1 by
        /// wrapping.
        /// </summary>
        private int activeMenuEntry;
        /// <summary>
        /// Label and action pairs in display order; the index above refers to this order.
        /// </summary>
        private List<KeyValuePair<string, Action>> menuEntries = new List<KeyValuePair<string, Action>>();
        private SpriteBatch spriteBatch;
        private SpriteFont spriteFont;
        private Texture2D background, logo;
        private double elapsedTime;
        private KeyboardState oldKeyState = new KeyboardState();

        public MenuScene(ContentManager content, GraphicsDeviceManager deviceManager)
            : base(content, deviceManager)
        {
            // Register the OnGameEvent event
            EventManager.OnGameEvent += new GameEventHandler(EventManager_OnGameEvent);

            // Add menu entries

            // Start game
            menuEntries.Add(new KeyValuePair<string, Action>("Start new game", () =>
            {
                // Resets the score before switching to the game scene, so a new run starts from
                // zero.
                Game.Score = 0;
                EventManager.FireEvent(new ShowSceneEvent(SceneType.Game)); 
            }));

            // Show highscore
            menuEntries.Add(new KeyValuePair<string, Action>("Show highscore", () => EventManager.FireEvent(new ShowSceneEvent(SceneType.Highscore))));
            
            // Show credits
            menuEntries.Add(new KeyValuePair<string, Action>("Credits", () => EventManager.FireEvent(new ShowSceneEvent(SceneType.Credits)))); 

            // Exit game
            menuEntries.Add(new KeyValuePair<string, Action>("Exit", () => EventManager.FireEvent(new ExitGameEvent())));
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
            // Total game time rather than time since Load; it only drives the pulse of the
            // highlighted entry in Draw.
            elapsedTime = gameTime.TotalGameTime.TotalSeconds;
            
            // Get keyboard state
            KeyboardState keyState = Keyboard.GetState();

            // Navigation commands

            // Down key
            if (keyState.IsKeyDown(Keys.Down) && oldKeyState.IsKeyUp(Keys.Down))
            {
                activeMenuEntry++;
                // With four entries, pressing Down on index 3 gives 4, which wraps to 0.
                if (activeMenuEntry >= menuEntries.Count())
                {
                    activeMenuEntry = 0;
                }
            }
            
            // Up key
            if (keyState.IsKeyDown(Keys.Up) && oldKeyState.IsKeyUp(Keys.Up))
            {
                activeMenuEntry--;
                // Pressing Up on index 0 gives -1, which wraps to the last index, 3 with four
                // entries.
                if (activeMenuEntry < 0)
                {
                    activeMenuEntry = menuEntries.Count() - 1;
                }
            }

            // Choose command
            if (keyState.IsKeyDown(Keys.Enter) && oldKeyState.IsKeyUp(Keys.Enter) || keyState.IsKeyDown(Keys.Space) && oldKeyState.IsKeyUp(Keys.Space))
                menuEntries[activeMenuEntry].Value();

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


            // Entries start 400 pixels down, and each DrawText call moves the shared TextHelper
            // cursor below it.
            TextHelper.InitialHeight = 400;

            // Draw menu entries
            int i = 0;
            foreach (KeyValuePair<string, Action> menuEntry in menuEntries)
            {
                // Color the active menu entry
                if(i == activeMenuEntry)
                {
                    TextHelper.TextColor = Color.Red;
                    // The scale swings between 2.4 and 2.6, one full cycle about every 0.63
                    // seconds (2π / 10). The trailing newlines go to TextHelper along with the
                    // label.
                    DrawText(menuEntry.Key + "\n\n", 2.5f + 0.1f * (float)Math.Sin(elapsedTime * 10));
                }
                else
                {
                    TextHelper.TextColor = Color.White;
                    DrawText(menuEntry.Key + "\n\n", 2f);
                }

                i++;
            }

            // Resets the shared color so the hint, and screens drawn later, are not left red when
            // the last entry is highlighted.
            TextHelper.TextColor = Color.White;
            TextHelper.InitialHeight = deviceManager.GraphicsDevice.Viewport.Height - 20;
            DrawText("Navigate with the up/down arrows - Confirm with space/enter");

            spriteBatch.End();
        }

        /// <summary>
        /// Scale defaults to 1, the size used for the bottom hint.
        /// </summary>
        private void DrawText(string text, float scale = 1f)
        {
            TextHelper.DrawText(spriteBatch, deviceManager.GraphicsDevice, spriteFont, text, scale);
        }
    }
}
