#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Puddle
{
    /// <summary>
    /// Fits the 1280x720 virtual screen into the back buffer, keeping its aspect, and blacks out the bars around it
    /// </summary>
    public class LetterBoxComponent : DrawableGameComponent
    {
        #region Fields

        public const int VirtualWidth = 1280;
        public const int VirtualHeight = 720;

        private static Matrix matrix = Matrix.Identity;
        private SpriteBatch spriteBatch;
        private Texture2D pixel;

        #endregion

        #region Properties

        /// <summary>
        /// Virtual screen to back buffer transform
        /// </summary>
        public static Matrix Matrix { get { return matrix; } }

        /// <summary>
        /// World distance from the camera centre to a screen corner
        /// </summary>
        public static float Diagonal { get { return new Vector2(VirtualWidth, VirtualHeight).Length() * 0.5f; } }

        #endregion

        public LetterBoxComponent(Game game)
            : base(game)
        {
            DrawOrder = int.MaxValue;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            pixel = new Texture2D(GraphicsDevice, 1, 1);
            pixel.SetData(new[] { Color.White });
            Update(null);
        }

        public override void Update(GameTime gameTime)
        {
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            float scale = Math.Min(pp.BackBufferWidth / (float)VirtualWidth, pp.BackBufferHeight / (float)VirtualHeight);
            matrix = Matrix.CreateScale(scale, scale, 1) *
                Matrix.CreateTranslation((pp.BackBufferWidth - VirtualWidth * scale) * 0.5f, (pp.BackBufferHeight - VirtualHeight * scale) * 0.5f, 0);
        }

        /// <summary>
        /// Draws the bars around the virtual screen
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            int w = GraphicsDevice.PresentationParameters.BackBufferWidth;
            int h = GraphicsDevice.PresentationParameters.BackBufferHeight;
            int x = (int)matrix.Translation.X, y = (int)matrix.Translation.Y;
            if (x == 0 && y == 0)
                return;

            spriteBatch.Begin();
            spriteBatch.Draw(pixel, new Rectangle(0, 0, x > 0 ? x : w, x > 0 ? h : y), Color.Black);
            spriteBatch.Draw(pixel, new Rectangle(x > 0 ? w - x : 0, x > 0 ? 0 : h - y, x > 0 ? x : w, x > 0 ? h : y), Color.Black);
            spriteBatch.End();
        }
    }
}
