using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace FarseerPhysics.HelloWorld.Scenes
{
    /// <summary>
    /// Abstract base class for different scenes in the game.
    /// </summary>
    public abstract class Scene
    {
        /// <summary>
        /// Our content manager.
        /// </summary>
        protected ContentManager content;

        /// <summary>
        /// Our graphics device manager.
        /// </summary>
        protected GraphicsDeviceManager deviceManager;

        /// <summary>
        /// Loads the scene resources.
        /// </summary>
        public abstract void Load();

        /// <summary>
        /// Unloads all scene resources.
        /// </summary>
        public abstract void Unload();
        
        /// <summary>
        /// Updates the scene.
        /// </summary>
        /// <param name="gameTime">Our <see cref="GameTime"/> instance.</param>
        public abstract void Update(GameTime gameTime);

        /// <summary>
        /// Draws the scene.
        /// </summary>
        /// <param name="gameTime">Our <see cref="GameTime"/></param>
        public abstract void Draw(GameTime gameTime);

        /// <summary>
        /// Every scene shares the content manager and device manager it is given; the scene does
        /// not own or dispose them.
        /// </summary>
        public Scene(ContentManager content, GraphicsDeviceManager deviceManager)
        {
            this.content = content;
            this.deviceManager = deviceManager;
        }
    }
}
