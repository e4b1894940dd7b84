using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FarseerPhysics.HelloWorld
{
    /// <summary>
    /// Draws lines of text centred across the screen, one below the other.
    /// </summary>
    public static class TextHelper
    {
        /// <summary>
        /// The top of the next line; each DrawText advances it by the height of its text.
        /// </summary>
        public static float InitialHeight;

        public static Color TextColor = Color.White;

        /// <summary>
        /// Draws the text centred across the viewport with its top at InitialHeight, a black
        /// shadow one pixel down and right under TextColor, then moves InitialHeight below it.
        /// </summary>
        public static void DrawText(SpriteBatch spriteBatch, GraphicsDevice graphicsDevice, SpriteFont spriteFont, string text, float scale)
        {
            var dims = spriteFont.MeasureString(text) * scale;
            var position = new Vector2(graphicsDevice.Viewport.Width / 2 - dims.X / 2, InitialHeight);

            spriteBatch.DrawString(spriteFont, text, position + new Vector2(1, 1),
                                   Color.Black, 0, new Vector2(), scale, SpriteEffects.None, 0);

            spriteBatch.DrawString(spriteFont, text, position,
                                   TextColor, 0, new Vector2(), scale, SpriteEffects.None, 0);

            InitialHeight += dims.Y;
        }
    }
}
