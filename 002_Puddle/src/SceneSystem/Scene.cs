/*
 * Holds one level, deserialized from XML, and turns it into a playable scene. LoadFromFile reads
 * the file, and Load must then run before Update or any drawing. Load ties each instance to its
 * library object, hands the scene to the physics and builds the drawing resources. Each frame,
 * Update steps the physics, the dynamic instances and the sprites. PreDraw renders the fluid as
 * additive blobs into a half-size target, and Draw lays the background, the back sprites, the
 * alpha-tested fluid and the front sprites onto the screen. Unload frees what Load created.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Puddle.Fluids;
using Puddle.Physics;
#endregion

namespace Puddle.SceneSystem
{
    /// <summary>
    /// A level: placed objects, the fluid, sounds and physics settings, read from a level file
    /// </summary>
    public class Scene
    {
        #region Fields

        // adds up the particles' blobs; the fluid is where they sum past the alpha test's threshold
        private static readonly BlendState accumulate = new BlendState()
        {
            ColorSourceBlend = Blend.One, ColorDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One, AlphaDestinationBlend = Blend.One
        };
        /// <summary>
        /// Side of the square blob texture, in pixels; PreDraw scales it to the fluid's influence
        /// radius.
        /// </summary>
        private const int blobSize = 32;
        private static readonly Color fluidColor = new Color(40, 110, 220);

        /// <summary>
        /// The distinct library objects in use, set by Load; instances of the same object share its
        /// sprites.
        /// </summary>
        private List<SceneObject> sceneObjects;
        private SpriteBatch spriteBatch;
        private RenderTarget2D fluidTarget;
        /// <summary>
        /// The part of fluidTarget, in target pixels, that holds blobs; Draw copies only this area.
        /// </summary>
        private Rectangle fluidBounds;
        private Texture2D blob;
        private AlphaTestEffect alphaTest;
        private Texture2D background;

        #endregion

        #region Properties

        /// <summary>
        /// The public read/write properties are filled from the level file; those marked XmlIgnore
        /// are built at run time.
        /// </summary>
        public List<SceneInstance> Instances { get; set; }
        public List<SceneFluid> Fluids { get; set; }
        public List<SoundInstance> Sounds { get; set; }
        public PhysicsManager PhysicsManager { get; set; }

        /// <summary>
        /// Seconds before the player may tilt
        /// </summary>
        public float FreezeTime { get; set; }

        /// <summary>
        /// Shows the debug text and stops the simulation
        /// </summary>
        public bool DebugEnabled { get; set; }

        /// <summary>
        /// Level played after this one; empty for the last
        /// </summary>
        public string NextLevelName { get; set; }

        public string MusicCueName { get; set; }

        /// <summary>
        /// Background picture, Content/Backgrounds/BackgroundID.png
        /// </summary>
        public string BackgroundID { get; set; }

        /// <summary>
        /// Not read from the file; Load centres it on the fluid.
        /// </summary>
        [XmlIgnore]
        public Camera Camera { get; private set; }

        /// <summary>
        /// The instances with an end zone, once loaded
        /// </summary>
        [XmlIgnore]
        public ICollection<SceneInstance> EndZones { get; private set; }

        /// <summary>
        /// Tilt of the world in radians: turns the gravity and the view
        /// </summary>
        [XmlIgnore]
        public float TiltAngle
        {
            // The tilt is stored in the physics manager, so the same angle drives the physics and
            // ViewMatrix.
            get { return PhysicsManager.TiltAngle; }
            set { PhysicsManager.TiltAngle = value; }
        }

        /// <summary>
        /// The sprites of the scene's objects, each once
        /// </summary>
        private IEnumerable<Sprite> Sprites
        {
            // This needs sceneObjects and so is only valid after Load; each object gives its
            // background sprites and then its foreground ones.
            get { return sceneObjects.SelectMany(o => o.SpritesBackground.Concat(o.SpritesForeground)); }
        }

        /// <summary>
        /// World to virtual screen
        /// </summary>
        private Matrix ViewMatrix
        {
            get
            {
                // Moves the camera's point to the origin, turns the world about it by the tilt,
                // then moves it to the centre of the virtual screen; a point at LookAt lands at
                // (640, 360).
                return Matrix.CreateTranslation(-Camera.LookAt.X, -Camera.LookAt.Y, 0) * Matrix.CreateRotationZ(TiltAngle) *
                    Matrix.CreateTranslation(LetterBoxComponent.VirtualWidth * 0.5f, LetterBoxComponent.VirtualHeight * 0.5f, 0);
            }
        }

        #endregion

        /// <summary>
        /// The deserializer fills these empty lists; the XmlIgnore members are created here.
        /// </summary>
        public Scene()
        {
            Instances = new List<SceneInstance>();
            Fluids = new List<SceneFluid>();
            Sounds = new List<SoundInstance>();
            PhysicsManager = new PhysicsManager();
            Camera = new Camera();
            EndZones = new List<SceneInstance>();
        }

        #region Load and Unload

        /// <summary>
        /// With a null root the element name comes from the type; the result still needs Load
        /// before use.
        /// </summary>
        public static Scene LoadFromFile(string path)
        {
            return Helper.LoadXml<Scene>(path, null);
        }

        /// <summary>
        /// Places the library's objects, fills the fluids and loads the pictures
        /// </summary>
        public void Load(Game game)
        {
            // Both services are registered in PuddleGame's constructor.
            ObjectManager objectManager = (ObjectManager)game.Services.GetService(typeof(ObjectManager));
            SpriteManager spriteManager = (SpriteManager)game.Services.GetService(typeof(SpriteManager));

            // Cleared first, so loading again does not list an end zone twice.
            EndZones.Clear();
            foreach (SceneInstance instance in Instances)
            {
                // The library indexer is a Dictionary lookup, so an unknown ObjectID throws
                // KeyNotFoundException.
                instance.Load(objectManager[instance.ObjectID], PhysicsManager.Physics);
                if (instance.SceneObject.Collisions.Any(c => c.IsEndZone))
                    EndZones.Add(instance);
            }
            // Called after the loop, so every instance already has its SceneObject when the scene
            // is handed over.
            PhysicsManager.Load(this);

            // Distinct keeps a shared object's sprites from being loaded, updated or unloaded more
            // than once.
            sceneObjects = Instances.Select(i => i.SceneObject).Distinct().ToList();
            foreach (Sprite sprite in Sprites)
                sprite.Load(spriteManager);

            List<Particle> particles = PhysicsManager.Fluids.Particles;
            // The camera starts at the mean particle position; Math.Max keeps an empty fluid from
            // dividing by zero and leaves the camera at the origin.
            Camera.LookAt = particles.Aggregate(Vector2.Zero, (sum, p) => sum + p.Position) / Math.Max(1, particles.Count);

            GraphicsDevice device = game.GraphicsDevice;
            if (!string.IsNullOrEmpty(BackgroundID))
                background = spriteManager.Load("Backgrounds/" + BackgroundID);
            spriteBatch = new SpriteBatch(device);
            // Half the virtual size, 640 by 360; PreDraw scales its view by 0.5 to match.
            fluidTarget = new RenderTarget2D(device, LetterBoxComponent.VirtualWidth / 2, LetterBoxComponent.VirtualHeight / 2);
            // Only pixels whose summed alpha passes 128 of 255 are drawn, which gives the fluid a
            // hard edge where the blobs overlap enough.
            alphaTest = new AlphaTestEffect(device) { VertexColorEnabled = true, AlphaFunction = CompareFunction.Greater, ReferenceAlpha = 128 };

            // round blob fading out from its centre, premultiplied
            Color[] data = new Color[blobSize * blobSize];
            for (int i = 0; i < data.Length; i++)
            {
                // Distance of the pixel's centre from the texture's centre, divided by the
                // 16-pixel radius: about 0.04 next to the centre and 1 at the rim.
                float d = Vector2.Distance(new Vector2(i % blobSize, i / blobSize) + new Vector2(0.5f), new Vector2(blobSize * 0.5f)) / (blobSize * 0.5f);
                // Scaling White scales all four channels, so the colour stays premultiplied; alpha
                // is (1 − d)² and 0 outside the circle.
                data[i] = Color.White * (float)Math.Pow(Math.Max(0, 1 - d), 2);
            }
            blob = new Texture2D(device, blobSize, blobSize);
            blob.SetData(data);
        }

        public void Unload(Game game)
        {
            PhysicsManager.Unload();
            foreach (Sprite sprite in Sprites)
                sprite.Unload();

            // Any of these may be null: the background is optional, and none exists if Load never
            // ran.
            foreach (IDisposable resource in new IDisposable[] { background, spriteBatch, fluidTarget, alphaTest, blob })
                if (resource != null)
                    resource.Dispose();
        }

        #endregion

        #region Update and Draw

        public void Update(GameTime gameTime)
        {
            // Physics is stepped first, so instances and sprites update from this frame's state.
            PhysicsManager.Update(gameTime, this);

            foreach (SceneInstance instance in Instances)
                if (instance.SceneObject.IsDynamic)
                    instance.Update();

            foreach (Sprite sprite in Sprites)
                sprite.Update(gameTime);
        }

        /// <summary>
        /// Draws the fluid's blobs into its render target (half the screen's size) and notes where they are;
        /// before the back buffer is drawn
        /// </summary>
        public void PreDraw(Game game, GameTime gameTime)
        {
            // Each blob spans 1.6 times h in world units; at the default h of 30 that is 48 units,
            // a scale of 1.5.
            float scale = PhysicsManager.Fluids.InfluenceRadius * 1.6f / blobSize;
            Vector2 origin = new Vector2(blobSize * 0.5f);
            Matrix view = ViewMatrix * Matrix.CreateScale(0.5f);
            Vector2 min = new Vector2(float.MaxValue), max = new Vector2(float.MinValue);

            game.GraphicsDevice.SetRenderTarget(fluidTarget);
            game.GraphicsDevice.Clear(Color.Transparent);
            // Additive blending sums overlapping blobs, so the density of particles shows up as
            // alpha.
            spriteBatch.Begin(SpriteSortMode.Deferred, accumulate, null, null, null, null, view);
            foreach (Particle p in PhysicsManager.Fluids.Particles)
            {
                if (!p.IsActive)
                    continue;
                // Tinting by Life fades the share a dying particle adds.
                spriteBatch.Draw(blob, p.position, null, Color.White * p.Life, 0, origin, scale, SpriteEffects.None, 0);
                Vector2 onTarget = Vector2.Transform(p.position, view);
                min = Vector2.Min(min, onTarget);
                max = Vector2.Max(max, onTarget);
            }
            spriteBatch.End();
            game.GraphicsDevice.SetRenderTarget(null);

            // Half a blob's width on the target, plus one pixel: 32·1.5·0.25 gives 12, then 13.
            int radius = (int)(blobSize * scale * 0.25f) + 1;
            // min still above max means no active particle was drawn; the box is also clipped to
            // the target.
            fluidBounds = min.X > max.X ? Rectangle.Empty : Rectangle.Intersect(fluidTarget.Bounds,
                new Rectangle((int)min.X - radius, (int)min.Y - radius, (int)(max.X - min.X) + 2 * radius, (int)(max.Y - min.Y) + 2 * radius));
        }

        /// <summary>
        /// Background, objects behind the fluid, the fluid, objects over it
        /// </summary>
        public void Draw(Game game, GameTime gameTime)
        {
            Viewport viewport = game.GraphicsDevice.Viewport;

            // The background is stretched over the whole virtual screen, and the letterbox matrix
            // fits it to the back buffer.
            spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null, LetterBoxComponent.Matrix);
            if (background != null)
                spriteBatch.Draw(background, new Rectangle(0, 0, LetterBoxComponent.VirtualWidth, LetterBoxComponent.VirtualHeight), Color.White);
            spriteBatch.End();

            DrawSprites(gameTime, false);

            alphaTest.World = LetterBoxComponent.Matrix;
            // With a custom effect, SpriteBatch takes its transforms from that effect, so the
            // pixel projection and the letterbox transform are set here.
            alphaTest.Projection = Matrix.CreateOrthographicOffCenter(0, viewport.Width, viewport.Height, 0, 0, 1);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, alphaTest);
            // Doubling the half-size rectangle returns it to virtual screen coordinates; the tint
            // gives the fluid its colour.
            spriteBatch.Draw(fluidTarget, new Rectangle(fluidBounds.X * 2, fluidBounds.Y * 2, fluidBounds.Width * 2, fluidBounds.Height * 2), fluidBounds, fluidColor);
            spriteBatch.End();

            DrawSprites(gameTime, true);
        }

        private void DrawSprites(GameTime gameTime, bool foreground)
        {
            Matrix view = ViewMatrix * LetterBoxComponent.Matrix;
            foreach (SceneInstance instance in Instances)
            {
                List<Sprite> sprites = foreground ? instance.SceneObject.SpritesForeground : instance.SceneObject.SpritesBackground;
                if (sprites.Count == 0)
                    continue;

                // Each instance's transform takes its sprites into the world, and the view then
                // maps them to the screen.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null, null, instance.TransformMatrix * view);
                foreach (Sprite sprite in sprites)
                    sprite.Draw(spriteBatch, gameTime);
                spriteBatch.End();
            }
        }

        #endregion
    }
}
