using System;
using System.Collections.Generic;
using FarseerPhysics.HelloWorld.Models;
using FarseerPhysics.HelloWorld.Scenes;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.HelloWorld
{
    /// <summary>
    /// The game: holds the state that every scene shares, creates the scenes and shows the one
    /// that a ShowSceneEvent asks for.
    /// </summary>
    public class Game : Microsoft.Xna.Framework.Game
    {
        public static int Score;
        public static int Health;
        public static int ShotsFired;
        public static bool Paused;
        public static Scene CurrentScene;

        private readonly GraphicsDeviceManager graphics;
        private readonly Dictionary<SceneType, Scene> scenes = new Dictionary<SceneType, Scene>();
        private readonly string levelPath;

        /// <summary>
        /// The scene asked for, shown at the start of the next Update so that nothing is loaded
        /// or unloaded while a scene updates.
        /// </summary>
        private Scene nextScene;

        /// <param name="levelPath">a level file to start in, or null to start with the intro</param>
        public Game(string levelPath = null)
        {
            this.levelPath = levelPath;
            graphics = new GraphicsDeviceManager(this)
            {
                PreferredBackBufferWidth = 1280,
                PreferredBackBufferHeight = 720
            };
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
            Window.Title = GameConfig.GameName;
            EventManager.OnGameEvent += EventManager_OnGameEvent;
        }

        protected override void LoadContent()
        {
            Media.Load(Content.RootDirectory);

            scenes[SceneType.Intro] = new IntroScene(Content, graphics);
            scenes[SceneType.Menu] = new MenuScene(Content, graphics);
            scenes[SceneType.Highscore] = new HighscoreScene(Content, graphics);
            scenes[SceneType.Credits] = new CreditsScene(Content, graphics);
            scenes[SceneType.Outro] = new OutroScene(Content, graphics);
            scenes[SceneType.GameOver] = new GameOverScene(Content, graphics);

            nextScene = levelPath == null ? scenes[SceneType.Intro] : new GameScene(Content, graphics, levelPath);
        }

        private void EventManager_OnGameEvent(EventArgs args)
        {
            if (args is ShowSceneEvent)
            {
                var showScene = args as ShowSceneEvent;
                nextScene = showScene.SceneToShow == SceneType.Game
                    ? new GameScene(Content, graphics, showScene.Param)
                    : scenes[showScene.SceneToShow];
            }
            else if (args is ExitGameEvent)
            {
                Exit();
            }
        }

        protected override void Update(GameTime gameTime)
        {
            if (nextScene != null)
            {
                CurrentScene?.Unload();
                nextScene.Load();
                CurrentScene = nextScene;
                nextScene = null;
            }

            CurrentScene.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            CurrentScene?.Draw(gameTime);
            base.Draw(gameTime);
        }
    }
}
