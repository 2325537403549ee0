/*
 * Draws one textured, tinted quad that stands vertically between two points on the XZ plane. Init
 * supplies the texture and the effect. Setup fills the six vertices. Render then draws them with
 * culling and depth writes turned off, and afterwards sets those two states back to fixed values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace XNACommon
{
    public class XNAAlignedQuad
    {
        GraphicsDeviceManager mGraphics;
        XNARenderProperties mRenderProperties;
        Texture2D mTexture;
        Effect mTexturedQuad;
        VertexPositionTexture[] quadVerts;
        VertexDeclaration mVertexDeclaration;

        /// <summary>
        /// Tint sent to the shader as xColour on each Render; it starts as opaque white.
        /// </summary>
        public Vector4 mCol;

        public XNAAlignedQuad(XNARenderProperties lRenderProperties, GraphicsDeviceManager lGraphics)
        {
            mRenderProperties = lRenderProperties;
            mGraphics = lGraphics;

            // Six vertices form two triangles, drawn as a triangle list with no index buffer.
            quadVerts = new VertexPositionTexture[6];
            mVertexDeclaration = new VertexDeclaration(VertexPositionTexture.VertexElements);
            mCol = new Vector4(1, 1, 1, 1);
        }
        public void Init(Texture2D lTexture, Effect lTexturedQuadEffect)
        {
            mTexture = lTexture;
            mTexturedQuad = lTexturedQuadEffect;
        }
        public void Setup(Vector3 lStartPos, Vector3 lEndPos, float lWidth)
        {

            /** Render the quad
		        /1-----2/
		        |/|	 /|
		        |0-----3|
	        */
            float lrMinY = -lWidth;
            float lrMaxY = lWidth;
            float lrStartX = lStartPos.X;
            float lrStartZ = lStartPos.Z;
            float lrEndX = lEndPos.X;
            float lrEndZ = lEndPos.Z;


            // Height comes only from lWidth and is centred on Y = 0; the Y of both endpoints is
            // ignored. With lWidth 0.5 the quad spans Y from -0.5 to 0.5. Texture U is 1 along the
            // bottom edge and 0 along the top, and V runs from 0 at the start point to 1 at the
            // end, so V stretches along the quad's length.
            quadVerts[0] = new VertexPositionTexture(new Vector3(lrStartX, lrMinY, lrStartZ), new Vector2(1, 0));
            quadVerts[1] = new VertexPositionTexture(new Vector3(lrStartX, lrMaxY, lrStartZ), new Vector2(0, 0));
            quadVerts[2] = new VertexPositionTexture(new Vector3(lrEndX, lrMaxY, lrEndZ), new Vector2(0, 1));
            // The second triangle is end-top, end-bottom, start-bottom; it shares the start-bottom
            // to end-top diagonal with the first triangle.
            quadVerts[3] = new VertexPositionTexture(new Vector3(lrEndX, lrMaxY, lrEndZ), new Vector2(0, 1));
            quadVerts[4] = new VertexPositionTexture(new Vector3(lrEndX, lrMinY, lrEndZ), new Vector2(1, 1));
            quadVerts[5] = new VertexPositionTexture(new Vector3(lrStartX, lrMinY, lrStartZ), new Vector2(1, 0));
        }
        public void Render()
        {
            // Culling is off, so the quad shows from both sides whatever its winding.
            mGraphics.GraphicsDevice.RenderState.CullMode = CullMode.None;

            // The matrix is read from the shared render properties at draw time, so it must be
            // current before Render is called.
            mTexturedQuad.Parameters["xWVPMatrix"].SetValue(mRenderProperties.WVPMatrix);
	        mTexturedQuad.Parameters["xSpriteTexture"].SetValue(mTexture);
            mTexturedQuad.Parameters["xColour"].SetValue(mCol);

	        // With depth writes off, the quad does not write depth, so geometry drawn after it is
	        // not hidden by it.
	        mGraphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
    
	        mTexturedQuad.Begin();
            foreach (EffectPass pass in mTexturedQuad.CurrentTechnique.Passes)
            {
                pass.Begin();
                mGraphics.GraphicsDevice.VertexDeclaration = mVertexDeclaration;
                mGraphics.GraphicsDevice.DrawUserPrimitives<VertexPositionTexture>(PrimitiveType.TriangleList, quadVerts, 0, 2);
                pass.End();
            }
	        mTexturedQuad.End();

            // Sets fixed values here, not the states that were active before the call:
            // counter-clockwise culling and depth writes on.
            mGraphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
        	mGraphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
        }
    }
}
