/*
 * Sample game using the XNACommon helpers. It draws a map loaded through XNAMappyLoader with
 * XNAMappyRenderer at a scroll offset, reads an XNAInputController each frame, and adds one
 * particle per frame to a PG2DParticleSystem. LoadContent builds everything before the first
 * Update. Update feeds the elapsed seconds to the input controller and the particles, and Draw
 * renders the map first, then the particles over it.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNACommon;
#endregion

namespace XNACommonExample
{
    // Loads a small Mappy map, draws it, scrolls it with the arrow keys and sprays particles. Escape exits.
    public class ExampleGame : Game
    {
        GraphicsDeviceManager mGraphics;
        SpriteBatch mSpriteBatch;
        XNAMappyLoader mLoader;
        XNAMappyRenderer mRenderer;
        XNAInputController mInput;
        PG2DParticleSystem mParticles;
        Texture2D mSpark;
        Random mRand = new Random();
        Vector2 mScroll;

        public ExampleGame()
        {
            mGraphics = new GraphicsDeviceManager(this);
            mGraphics.PreferredBackBufferWidth = 1280;
            mGraphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
        }

        protected override void LoadContent()
        {
            mSpriteBatch = new SpriteBatch(GraphicsDevice);
            mLoader = new XNAMappyLoader();
            mLoader.Load("Content/Example.xmp", 2, 1);
            mRenderer = new XNAMappyRenderer();
            mRenderer.Init(mLoader, mSpriteBatch, Content.Load<Texture2D>("Tiles"));
            mInput = new XNAInputController();
            mParticles = new PG2DParticleSystem();
            mParticles.Init(1280f / 720f, Content, mSpriteBatch, 256);
            mSpark = Content.Load<Texture2D>("Spark");
        }

        protected override void Update(GameTime gameTime)
        {
            // Elapsed seconds of the frame, used for the input controller and to scale the scroll
            // speed and particle motion.
            float lrStep = (float)gameTime.ElapsedGameTime.TotalSeconds;
            mInput.Update(lrStep);
            // The game exits on a BUTTON_START press reported for index 0.
            if (mInput.wasButtonPressed(XNAInputController.XNAInputData.InputDataButtons.BUTTON_START, 0))
            {
                Exit();
            }

            Vector2 lMove = Vector2.Zero;
            // Any held duration above zero counts as held. Opposite directions held together
            // cancel to zero.
            if (mInput.getButtonHeldDuration(XNAInputController.XNAInputData.InputDataButtons.DPAD_LEFT, 0) > 0f) { lMove.X -= 1f; }
            if (mInput.getButtonHeldDuration(XNAInputController.XNAInputData.InputDataButtons.DPAD_RIGHT, 0) > 0f) { lMove.X += 1f; }
            if (mInput.getButtonHeldDuration(XNAInputController.XNAInputData.InputDataButtons.DPAD_UP, 0) > 0f) { lMove.Y -= 1f; }
            if (mInput.getButtonHeldDuration(XNAInputController.XNAInputData.InputDataButtons.DPAD_DOWN, 0) > 0f) { lMove.Y += 1f; }
            // The scroll moves 400 units a second, about 6.7 per frame at 60 frames a second.
            // Diagonals are not normalized, so they move about 1.41 times faster.
            mScroll += lMove * 400f * lrStep;
            // The scroll stays between zero and the product of GetMapX and GetTileX (and the Y
            // pair) minus the 1280x720 view. For example, a product of 3200 allows an X scroll of
            // up to 1920.
            mScroll = Vector2.Clamp(mScroll, Vector2.Zero, new Vector2(mLoader.GetMapX() * mLoader.GetTileX() - 1280, mLoader.GetMapY() * mLoader.GetTileY() - 720));

            // X falls between -150 and 150 and Y between -300 and 0, so particles leave the center
            // upward and to either side.
            Vector2 lMom = new Vector2((float)mRand.NextDouble() - 0.5f, (float)mRand.NextDouble() - 1f) * 300f;
            mParticles.AddParticle(new Vector2(640f, 360f), lMom, mSpark, false, true, 1f, 1.5f, Vector4.One);
            mParticles.Update(lrStep, Vector2.Zero);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            mRenderer.Render(mScroll.X, mScroll.Y, 0);
            mParticles.Render(SpriteBlendMode.Additive, SpriteSortMode.Deferred);
            base.Draw(gameTime);
        }
    }

    static class Program
    {
        static void Main()
        {
            // The using block disposes the game once Run returns.
            using (ExampleGame lGame = new ExampleGame())
            {
                lGame.Run();
            }
        }
    }
}
