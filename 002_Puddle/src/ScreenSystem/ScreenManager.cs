/*
 * Runs a stack of GameScreen layers as one game component, with the last screen in the list on
 * top. Each Update reads the input once, then walks the screens from the top down. The first
 * screen that is on or transitioning on gets HandleInput, and every screen under a non-popup one
 * of these is told it is covered, so it transitions off. Draw then paints every screen that is not
 * hidden from the bottom up, so upper screens land over lower ones. Content is loaded and unloaded
 * per screen by AddScreen and RemoveScreen once initialized, and before that by LoadContent.
 */
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Puddle.ScreenSystem
{
    /// <summary>
    /// Holds the stack of screens: updates them all, gives the input to the top active one and draws
    /// those not hidden, bottom first
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        private List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// A copy of the list is taken each Update, so screens can add or remove screens while
        /// being updated without breaking the walk.
        /// </summary>
        private List<GameScreen> screensToUpdate = new List<GameScreen>();
        private InputState input = new InputState();
        private Texture2D blankTexture;
        /// <summary>
        /// Set after base.Initialize, which runs LoadContent. Until then, AddScreen and
        /// RemoveScreen leave content to LoadContent and UnloadContent.
        /// </summary>
        private bool isInitialized;

        #endregion

        #region Properties

        /// <summary>
        /// Shared by all the screens
        /// </summary>
        public SpriteBatch SpriteBatch { get; private set; }

        public SpriteFont Font { get; private set; }
        public SpriteFont FontLittle { get; private set; }
        public SpriteFont FontBold { get; private set; }

        #endregion

        public ScreenManager(Game game)
            : base(game)
        {
        }

        #region Initialization

        public override void Initialize()
        {
            base.Initialize();
            isInitialized = true;
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            Font = Game.Content.Load<SpriteFont>("Fonts/MenuFont");
            FontLittle = Game.Content.Load<SpriteFont>("Fonts/LittleFont");
            FontBold = Game.Content.Load<SpriteFont>("Fonts/BoldFont");
            // A 1x1 white texture that FadeBackBufferToBlack stretches over the viewport and
            // tints.
            blankTexture = new Texture2D(GraphicsDevice, 1, 1);
            blankTexture.SetData(new[] { Color.White });

            foreach (GameScreen screen in screens)
                screen.LoadContent();
        }

        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
                screen.UnloadContent();
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime)
        {
            input.Update();

            screensToUpdate.Clear();
            screensToUpdate.AddRange(screens);

            // otherScreenHasFocus turns true once the first screen that is on has taken the input,
            // and coveredByOtherScreen once the first such non-popup has passed. For example,
            // gameplay under the pause popup stays uncovered and drawn, but it gets no input.
            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;

            // top screen first
            for (int i = screensToUpdate.Count - 1; i >= 0; i--)
            {
                GameScreen screen = screensToUpdate[i];
                // Update runs before the state test, so the screen's state from this frame decides
                // whether it takes input and covers the screens below.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);
                        otherScreenHasFocus = true;
                    }
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // The ToArray copy lets a screen's Draw change the stack without breaking the loop.
            foreach (GameScreen screen in screens.ToArray())
            {
                if (screen.ScreenState != ScreenState.Hidden)
                    screen.Draw(gameTime);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Puts a screen on top of the stack
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;

            if (isInitialized)
                screen.LoadContent();

            screens.Add(screen);
        }

        /// <summary>
        /// Takes a screen off at once (ExitScreen transitions it off first)
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // A screen not in the list is ignored, so a second removal of the same screen does
            // nothing.
            if (!screens.Remove(screen))
                return;

            if (isInitialized)
                screen.UnloadContent();

            // The screen is also dropped from the copy, so a screen removed during Update is not
            // updated later in the same walk.
            screensToUpdate.Remove(screen);
        }

        /// <summary>
        /// The screens, bottom first
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Draws black with the given alpha (0..255) over the whole screen
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;
            // Begin gets no transform matrix, so the rectangle is in viewport pixels and covers
            // all of it.
            SpriteBatch.Begin();
            // Alpha is scaled into 0..1: 170 gives 170/255, about two thirds opaque.
            SpriteBatch.Draw(blankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), Color.Black * (alpha / 255f));
            SpriteBatch.End();
        }

        #endregion
    }
}
