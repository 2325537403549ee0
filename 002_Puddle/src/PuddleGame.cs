#region Using Statements
using Microsoft.Xna.Framework;
using Puddle.SceneSystem;
using Puddle.Screens;
using Puddle.ScreenSystem;
using Puddle.SoundSystem;
#endregion

namespace Puddle
{
    /// <summary>
    /// Puddle: tilt the world to lead the fluid into its goal
    /// </summary>
    public class PuddleGame : Game
    {
        #region Fields

        private GraphicsDeviceManager graphics;

        #endregion

        #region Properties

        /// <summary>
        /// Name of the level to play next; empty starts from Settings.FirstLevel
        /// </summary>
        public string LevelName { get; set; }

        /// <summary>
        /// Number of levels finished since the game started from the menu
        /// </summary>
        public int LevelNumber { get; set; }

        /// <summary>
        /// Settings read from Content/Settings.xml
        /// </summary>
        public Settings Settings { get; private set; }

        #endregion

        public PuddleGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = LetterBoxComponent.VirtualWidth;
            graphics.PreferredBackBufferHeight = LetterBoxComponent.VirtualHeight;
            Content.RootDirectory = "Content";
            Window.Title = "Puddle";

            Settings = Helper.LoadXml<Settings>("Content/Settings.xml", null);

            Services.AddService(typeof(ObjectManager), ObjectManager.LoadFromFile("Content/Objects.xml"));
            Services.AddService(typeof(SpriteManager), new SpriteManager(this));

            ScreenManager screenManager = new ScreenManager(this);
            Components.Add(new LetterBoxComponent(this));
            Components.Add(screenManager);
            Components.Add(new SoundManager(this));

            screenManager.AddScreen(new PressStartScreen(), null);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.AntiqueWhite);
            base.Draw(gameTime);
        }
    }
}
