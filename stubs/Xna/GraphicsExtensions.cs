// XNA 3.1 graphics members MonoGame lacks, handed on to MonoGame 3.8.
#region Using Statements
using System.Runtime.CompilerServices;
#endregion

namespace Microsoft.Xna.Framework.Graphics
{
    public static class GraphicsExtensions
    {
        static ConditionalWeakTable<GraphicsDevice, RenderState> mStates = new ConditionalWeakTable<GraphicsDevice, RenderState>();

        // None -> Opaque, AlphaBlend -> NonPremultiplied, Additive -> Additive. With no blending and Deferred the
        // caller applies its own effect pass after Begin, which only Immediate lets take effect.
        static void Begin(SpriteBatch lBatch, SpriteBlendMode lBlend, SpriteSortMode lSort, Matrix? lTransform)
        {
            BlendState lState = lBlend == SpriteBlendMode.None ? BlendState.Opaque
                : lBlend == SpriteBlendMode.Additive ? BlendState.Additive : BlendState.NonPremultiplied;
            if (lBlend == SpriteBlendMode.None && lSort == SpriteSortMode.Deferred)
            {
                lSort = SpriteSortMode.Immediate;
            }
            lBatch.Begin(lSort, lState, null, null, null, null, lTransform);
        }

        extension(SpriteBatch lBatch)
        {
            public void Begin(SpriteBlendMode lBlend)
            {
                Begin(lBatch, lBlend, SpriteSortMode.Deferred, null);
            }

            // lSave is ignored, so SaveState does not restore the device state at End as it does
            // in XNA 3.1.
            public void Begin(SpriteBlendMode lBlend, SpriteSortMode lSort, SaveStateMode lSave)
            {
                Begin(lBatch, lBlend, lSort, null);
            }

            public void Begin(SpriteBlendMode lBlend, SpriteSortMode lSort, SaveStateMode lSave, Matrix lTransform)
            {
                Begin(lBatch, lBlend, lSort, lTransform);
            }
        }

        extension(Effect lEffect)
        {
            // Empty, unlike XNA 3.1, where Effect.Begin must be called before drawing with the
            // effect; here only EffectPass.Begin applies anything.
            public void Begin()
            {
            }

            public void End()
            {
            }
        }

        extension(EffectPass lPass)
        {
            public void Begin()
            {
                lPass.Apply();
            }

            public void End()
            {
            }
        }

        extension(GraphicsDevice lDevice)
        {
            public RenderState RenderState
            {
                get { return mStates.GetValue(lDevice, d => new RenderState(d)); }
            }

            // MonoGame takes the declaration from the vertex type; kept for DrawUserPrimitives of plain structs.
            public VertexDeclaration VertexDeclaration
            {
                get { return lDevice.RenderState.mVertexDeclaration; }
                set { lDevice.RenderState.mVertexDeclaration = value; }
            }

            public void DrawUserPrimitives<T>(PrimitiveType lType, T[] laData, int lnOffset, int lnCount) where T : struct
            {
                lDevice.DrawUserPrimitives(lType, laData, lnOffset, lnCount, lDevice.RenderState.mVertexDeclaration);
            }

            // Only render target 0 is used.
            public void SetRenderTarget(int lnIndex, RenderTarget2D lTarget)
            {
                lDevice.SetRenderTarget(lTarget);
            }
        }

        extension(RenderTarget2D lTarget)
        {
            public Texture2D GetTexture()
            {
                return lTarget;
            }
        }

        extension(VertexPositionTexture)
        {
            public static VertexElement[] VertexElements
            {
                get { return VertexPositionTexture.VertexDeclaration.GetVertexElements(); }
            }
        }

        extension(VertexPositionNormalTexture)
        {
            public static int SizeInBytes
            {
                get { return VertexPositionNormalTexture.VertexDeclaration.VertexStride; }
            }
        }

        extension(ModelMesh lMesh)
        {
            public VertexBuffer VertexBuffer
            {
                get { return lMesh.MeshParts[0].VertexBuffer; }
            }
        }

        extension(VertexBuffer lBuffer)
        {
            public int SizeInBytes
            {
                get { return lBuffer.VertexCount * lBuffer.VertexDeclaration.VertexStride; }
            }
        }
    }
}
