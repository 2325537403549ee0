/*
 * Describes a sprite whose texture is a horizontal strip of equally wide animation frames, with
 * its settings saved through XmlSerializer. Load fetches the texture from a SpriteManager, and
 * UpdateRect sizes the source rectangle to one frame. Update advances the current frame on a
 * timer, and Draw cuts that frame from the strip. Tint and rotation are stored in XNA form, while
 * the XmlIgnore properties offer editor-friendly views of the same fields.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using System.Drawing.Design;

namespace Puddle.SceneSystem
{
    [XmlRoot]
    public class Sprite
    {
        private string assetName = "";
        private Vector2 position = Vector2.Zero;
        [XmlIgnore]
        public Texture2D Texture;
        private Color tint = Color.White;
        private float rotation;
        private Vector2 origin = Vector2.Zero;
        private Vector2 scale = Vector2.One;
        private SpriteEffects spriteEffects;
        private float depth = .5f;
        private float frameRate = 30.0f;
        private float timeOffset;
        private int startFrame;
        private float timer;
        private int currentFrame;
        private int frames = 1;
        private Rectangle sourceRectangle;
        /// <summary>
        /// Kept from the last Load call so that changing AssetName can reload the texture; it stays
        /// null until Load is given a manager.
        /// </summary>
        private SpriteManager spriteManager = null;
        public string AssetName
        {
            get { return assetName; }
            set
            {
                assetName = value;
                Texture = null;
                // With no manager yet, as during deserialization, Load returns at once and the
                // texture stays null until Load is called with one.
                Load(this.spriteManager);
            }
        }
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        [XmlIgnore]
        [ReadOnly(true)]
        public string TextureWidth
        {
            get
            {
                if (Texture != null)
                    return (Texture.Width / Math.Max(1, frames)).ToString();
                return "(not loaded)";
            }
        }

        [XmlIgnore]
        [ReadOnly(true)]
        public string TextureHeight
        {
            get
            {
                if (Texture != null)
                    return Texture.Height.ToString();
                return "(not loaded)";
            }
        }

        [Browsable(false)]
        public Color Tint
        {
            get { return tint; }
            set { tint = value; }
        }

        [XmlIgnore]
        public System.Drawing.Color TintEditable
        {
            get { return System.Drawing.Color.FromArgb(tint.A, tint.R, tint.G, tint.B); }
            // Only the colour channels are copied, so the alpha set through TintAlpha is kept.
            set
            {
                tint.R = value.R;
                tint.G = value.G;
                tint.B = value.B;
            }
        }

        [XmlIgnore]
        public byte TintAlpha
        {
            get { return tint.A; }
            set { tint.A = value; }
        }

        [Browsable(false)]
        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        [XmlIgnore]
        public float RotationDegrees
        {
            get { return MathHelper.ToDegrees(rotation); }
            // Setting 90 stores about 1.5708 radians, the unit SpriteBatch.Draw expects.
            set { rotation = MathHelper.ToRadians(value); }
        }

        public Vector2 Origin
        {
            get { return origin; }
            set { origin = value; }
        }

        public Vector2 Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public SpriteEffects SpriteEffects
        {
            get { return spriteEffects; }
            set { spriteEffects = value; }
        }

        public float Depth
        {
            get { return depth; }
            set { depth = value; }
        }

        public float FrameRate
        {
            get { return frameRate; }
            // The lower bound keeps 1 / FrameRate finite in Update; at 0.01 a frame lasts 100
            // seconds.
            set { frameRate = Math.Max(0.01f, value); }
        }

        public int Frames
        {
            get { return frames; }
            set
            {
                // Frames never drops below 1, so the division in UpdateRect is always by a
                // positive count.
                frames = Math.Max(1, value);
                UpdateRect();
            }
        }

        public float TimeOffset
        {
            get { return timeOffset; }
            set { timeOffset = value; }
        }

        public int StartFrame
        {
            get { return startFrame; }
            set
            {
                startFrame = value;
                // The shown frame also jumps here, so a new start frame takes effect without
                // calling Load.
                currentFrame = value;
            }
        }
        public Sprite()
        {
        }

        public void Load(SpriteManager SpriteManager)
        {
            spriteManager = SpriteManager;
            if (spriteManager == null)
                return;
            // The texture is reloaded only when it is missing or was disposed; otherwise the
            // existing one is reused.
            if (Texture == null || Texture.IsDisposed)
            {
                Texture = spriteManager.Load(assetName);
                UpdateRect();
            }
            // Each Load restarts the animation from StartFrame, including loads triggered by
            // setting AssetName.
            timer = 0;
            currentFrame = startFrame;

        }

        public void Unload()
        {
            if (Texture == null)
                return;
            // Texture ends up null, so the next Load fetches it again.
            Texture.Dispose();
            Texture = null;
        }
        public void UpdateRect()
        {
            if (Texture != null)
            {
                sourceRectangle.Height = Texture.Height;
                // Integer division drops any remainder: a 100-pixel strip with 3 frames gives
                // 33-pixel frames.
                sourceRectangle.Width = Texture.Width / frames;
            }
        }
        public void Update(GameTime GameTime)
        {
            timer += (float)GameTime.ElapsedGameTime.TotalSeconds;
            // The loop catches up when a long tick spans several frames: at 30 fps, 0.1 seconds
            // advances three frames, and the leftover time carries over.
            while (timer >= (1 / FrameRate))
            {
                // The modulo wraps the animation back to frame 0 after the last frame.
                currentFrame = (currentFrame + 1) % Math.Max(1, Frames);
                timer -= (1 / FrameRate);
            }
        }
        public void Draw(SpriteBatch SpriteBatch, GameTime GameTime)
        {
            if (SpriteBatch == null)
                return;
            if (Texture != null && !Texture.IsDisposed)
            {
                // The frame's column is chosen by offset: frame 2 of 64-pixel frames starts at X
                // 128, while Y keeps its default of 0.
                sourceRectangle.X = currentFrame * sourceRectangle.Width;
                SpriteBatch.Draw(Texture, Position, sourceRectangle, Tint, Rotation, Origin, Scale, SpriteEffects, Depth);
            }
        }
    }
}
