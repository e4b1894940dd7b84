// Replacement for the runtime of the level editor that the game's levels were made with, written
// from the game's calls: the layers of a level and their items.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GLEED2D
{
    public class Layer
    {
        public string Name;
        public List<Item> Items = new List<Item>();
        public Vector2 ScrollSpeed = Vector2.One;

        public void draw(SpriteBatch spriteBatch)
        {
            foreach (var item in Items)
            {
                item.draw(spriteBatch);
            }
        }
    }

    /// <summary>
    /// A custom property's value: a string, or the Item that it names.
    /// </summary>
    public class CustomProperty
    {
        public object value;
    }

    public class Item
    {
        public string Name;
        public Vector2 Position;
        public Dictionary<string, CustomProperty> CustomProperties = new Dictionary<string, CustomProperty>();

        public virtual void draw(SpriteBatch spriteBatch)
        {
        }
    }

    public class TextureItem : Item
    {
        public Texture2D Texture;
        public Vector2 Origin;
        public float Rotation;
        public Vector2 Scale = Vector2.One;
        public Color TintColor = Color.White;
        public bool Visible = true;

        public Vector2 Size
        {
            get { return new Vector2(Texture.Width, Texture.Height); }
        }

        public override void draw(SpriteBatch spriteBatch)
        {
            if (Visible)
                spriteBatch.Draw(Texture, Position, null, TintColor, Rotation, Origin, Scale, SpriteEffects.None, 0);
        }
    }

    public class RectangleItem : Item
    {
        public float Width;
        public float Height;
    }

    public class PathItem : Item
    {
    }
}
