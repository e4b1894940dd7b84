// Replacement for the runtime of the level editor that the game's levels were made with, written
// from the game's calls. The level files are plain XML of its own:
// <Level>
//   <Layer Name="Physics" ScrollSpeed="1 1">
//     <TextureItem Name="hero" Texture="Hull" Position="300 560" Rotation="0" Scale="1 1">
//       <Property Name="collectable" Value="5" />
//     </TextureItem>
//     <RectangleItem Name="water" Position="0 600" Width="4000" Height="120" />
//     <PathItem Name="mast"><Property Name="join1" Item="hero" /></PathItem>
//   </Layer>
// </Level>
// A TextureItem may also give Origin (default: the texture's centre); a Property gives either a
// string Value or the name of an Item.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GLEED2D
{
    public class Level
    {
        public List<Layer> Layers = new List<Layer>();

        /// <summary>
        /// Reads a level file, a relative path from the game's folder or an absolute one, and
        /// loads the textures of its items through content.
        /// </summary>
        public static Level FromFile(string path, ContentManager content)
        {
            var document = XDocument.Load(Path.Combine(AppContext.BaseDirectory, path));
            var level = new Level();
            var itemProperties = new List<KeyValuePair<CustomProperty, string>>();

            foreach (var layerElement in document.Root.Elements("Layer"))
            {
                var layer = new Layer
                {
                    Name = (string)layerElement.Attribute("Name"),
                    ScrollSpeed = ReadVector(layerElement, "ScrollSpeed", Vector2.One)
                };
                level.Layers.Add(layer);

                foreach (var element in layerElement.Elements())
                {
                    Item item;
                    if (element.Name == "TextureItem")
                    {
                        var texture = content.Load<Texture2D>((string)element.Attribute("Texture"));
                        item = new TextureItem
                        {
                            Texture = texture,
                            Origin = ReadVector(element, "Origin", new Vector2(texture.Width, texture.Height) / 2),
                            Rotation = (float?)element.Attribute("Rotation") ?? 0,
                            Scale = ReadVector(element, "Scale", Vector2.One)
                        };
                    }
                    else if (element.Name == "RectangleItem")
                    {
                        item = new RectangleItem
                        {
                            Width = (float)element.Attribute("Width"),
                            Height = (float)element.Attribute("Height")
                        };
                    }
                    else
                    {
                        item = new PathItem();
                    }

                    item.Name = (string)element.Attribute("Name");
                    item.Position = ReadVector(element, "Position", Vector2.Zero);
                    foreach (var propertyElement in element.Elements("Property"))
                    {
                        var property = new CustomProperty { value = (string)propertyElement.Attribute("Value") };
                        item.CustomProperties[(string)propertyElement.Attribute("Name")] = property;
                        if (propertyElement.Attribute("Item") != null)
                            itemProperties.Add(new KeyValuePair<CustomProperty, string>(property, (string)propertyElement.Attribute("Item")));
                    }
                    layer.Items.Add(item);
                }
            }

            // Properties that name an item hold that item.
            foreach (var itemProperty in itemProperties)
            {
                itemProperty.Key.value = level.getItemByName(itemProperty.Value);
            }
            return level;
        }

        public Layer getLayerByName(string name)
        {
            return Layers.FirstOrDefault(layer => layer.Name == name);
        }

        public Item getItemByName(string name)
        {
            return Layers.SelectMany(layer => layer.Items).FirstOrDefault(item => item.Name == name);
        }

        private static Vector2 ReadVector(XElement element, string name, Vector2 defaultValue)
        {
            var attribute = element.Attribute(name);
            if (attribute == null)
                return defaultValue;

            var values = attribute.Value.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Select(value => float.Parse(value, CultureInfo.InvariantCulture)).ToArray();
            return new Vector2(values[0], values[1]);
        }
    }
}
