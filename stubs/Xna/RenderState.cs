// XNA 3.1 GraphicsDevice.RenderState, handed on to MonoGame: each setter builds (once) and assigns the matching
// RasterizerState, BlendState or DepthStencilState. PointSpriteEnable and PointSize have no MonoGame equivalent
// and are stored only. One instance per device (GraphicsExtensions), which also keeps the set VertexDeclaration.
#region Using Statements
using System.Collections.Generic;
#endregion

namespace Microsoft.Xna.Framework.Graphics
{
    public class RenderState
    {
        GraphicsDevice mDevice;
        Blend mSourceBlend = Blend.One;
        Blend mDestinationBlend = Blend.Zero;
        Blend mAlphaSourceBlend = Blend.One;
        bool mbAlphaBlendEnable;
        BlendState mLastBlend;
        Dictionary<(Blend, Blend), BlendState> mBlends = new Dictionary<(Blend, Blend), BlendState>();
        DepthStencilState mDepthOnlyWrite;
        internal VertexDeclaration mVertexDeclaration;

        internal RenderState(GraphicsDevice lDevice)
        {
            mDevice = lDevice;
        }

        public CullMode CullMode
        {
            get { return mDevice.RasterizerState.CullMode; }
            set
            {
                mDevice.RasterizerState = value == CullMode.None ? RasterizerState.CullNone
                    : value == CullMode.CullClockwiseFace ? RasterizerState.CullClockwise : RasterizerState.CullCounterClockwise;
            }
        }

        public bool DepthBufferEnable
        {
            get { return mDevice.DepthStencilState.DepthBufferEnable; }
            set { SetDepth(value, DepthBufferWriteEnable); }
        }

        public bool DepthBufferWriteEnable
        {
            get { return mDevice.DepthStencilState.DepthBufferWriteEnable; }
            set { SetDepth(DepthBufferEnable, value); }
        }

        public Blend SourceBlend
        {
            get { ReadBlend(); return mSourceBlend; }
            set { ReadBlend(); mSourceBlend = value; ApplyBlend(); }
        }

        public Blend DestinationBlend
        {
            get { ReadBlend(); return mDestinationBlend; }
            set { ReadBlend(); mDestinationBlend = value; ApplyBlend(); }
        }

        // Used by XNA 3.1 only with SeparateAlphaBlendEnabled, which nothing sets: stored only.
        public Blend AlphaSourceBlend
        {
            get { ReadBlend(); return mAlphaSourceBlend; }
            set { ReadBlend(); mAlphaSourceBlend = value; }
        }

        public bool AlphaBlendEnable
        {
            get { ReadBlend(); return mbAlphaBlendEnable; }
            set { ReadBlend(); mbAlphaBlendEnable = value; ApplyBlend(); }
        }

        public bool PointSpriteEnable { get; set; }

        public float PointSize { get; set; } = 1;

        void SetDepth(bool lbEnable, bool lbWrite)
        {
            if (lbEnable)
            {
                mDevice.DepthStencilState = lbWrite ? DepthStencilState.Default : DepthStencilState.DepthRead;
            }
            else if (!lbWrite)
            {
                mDevice.DepthStencilState = DepthStencilState.None;
            }
            else
            {
                mDepthOnlyWrite ??= new DepthStencilState { DepthBufferEnable = false, DepthBufferWriteEnable = true };
                mDevice.DepthStencilState = mDepthOnlyWrite;
            }
        }

        // Take over a blend state set elsewhere (e.g. by SpriteBatch), as XNA 3.1's render state would show it.
        void ReadBlend()
        {
            BlendState lState = mDevice.BlendState;
            if (lState == mLastBlend || lState == null)
            {
                return;
            }
            // Unlike XNA 3.1, where AlphaBlendEnable is a render state of its own, this stub
            // derives it from the device's blend state. Any colour blend other than One/Zero reads
            // as enabled. A One/Zero state set elsewhere leaves the stored SourceBlend,
            // DestinationBlend and AlphaSourceBlend as they were.
            mbAlphaBlendEnable = lState.ColorSourceBlend != Blend.One || lState.ColorDestinationBlend != Blend.Zero;
            if (mbAlphaBlendEnable)
            {
                mSourceBlend = lState.ColorSourceBlend;
                mDestinationBlend = lState.ColorDestinationBlend;
                mAlphaSourceBlend = lState.AlphaSourceBlend;
            }
            mLastBlend = lState;
        }

        void ApplyBlend()
        {
            BlendState lState = BlendState.Opaque;
            if (mbAlphaBlendEnable && !mBlends.TryGetValue((mSourceBlend, mDestinationBlend), out lState))
            {
                lState = new BlendState
                {
                    ColorSourceBlend = mSourceBlend,
                    ColorDestinationBlend = mDestinationBlend,
                    AlphaSourceBlend = mSourceBlend,
                    AlphaDestinationBlend = mDestinationBlend,
                };
                mBlends[(mSourceBlend, mDestinationBlend)] = lState;
            }
            mDevice.BlendState = lState;
            mLastBlend = lState;
        }
    }
}
