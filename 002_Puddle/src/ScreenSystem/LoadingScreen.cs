#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Puddle.ScreenSystem
{
    /// <summary>
    /// Moves between menus and gameplay: the screens present transition off, then the new ones are added.
    /// A slow load shows "Loading..." first.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        private bool loadingIsSlow;
        private bool otherScreensAreGone;
        private GameScreen[] screensToLoad;

        #endregion

        private LoadingScreen(bool loadingIsSlow, GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Exits every screen and loads the given ones once they are gone
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
        {
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            screenManager.AddScreen(new LoadingScreen(loadingIsSlow, screensToLoad), controllingPlayer);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (otherScreensAreGone)
            {
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                    ScreenManager.AddScreen(screen, ControllingPlayer);

                ScreenManager.Game.ResetElapsedTime();
            }
        }

        /// <summary>
        /// Loads only after a frame alone on screen, so that "Loading..." is seen
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (ScreenState == ScreenState.Active && ScreenManager.GetScreens().Length == 1)
                otherScreensAreGone = true;

            if (loadingIsSlow)
            {
                const string message = "Loading...";
                Vector2 size = ScreenManager.Font.MeasureString(message);
                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, LetterBoxComponent.Matrix);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, message, new Vector2(640, 360) - size / 2, Color.Black * (TransitionAlpha / 255f));
                ScreenManager.SpriteBatch.End();
            }
        }
    }
}
