/*
 * Draws flat fire quads over a model, one per mesh, through an effect that the caller assigns to
 * mFireEffect. Update adds up elapsed time, and RenderFire passes that time to the shader as
 * xTime. RenderFire also sizes each quad from the damage and the fire scale. RenderAFire builds
 * the six vertices through SetUpFireVertices, sets blend, cull and depth state, draws, and then
 * sets those states back to fixed values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace XNACommon
{
    class FireInstance
    {
        public FireInstance()
        {

        }
    }

    public class XNAFire
    {
        const int V_MAX_FIRE = 512;

        FireInstance[] maFire;
        GraphicsDeviceManager mGraphics;
        /// <summary>
        /// Must be assigned before RenderFire, because RenderFire reads its parameters directly.
        /// </summary>
        public Effect mFireEffect;
        float mrTime;
        float mrFireScale;
        VertexDeclaration mVertexDeclaration;

        public XNAFire(GraphicsDeviceManager lGraphics)
        {
            mGraphics = lGraphics;

            maFire = new FireInstance[V_MAX_FIRE];

            InitFireVerts();
            mVertexDeclaration = new VertexDeclaration(VertexPositionTexture.VertexElements);

            mrTime = 0;
            // A scale of 1 leaves the base fire size unchanged; SetFireScale multiplies all three
            // size axes.
            mrFireScale = 1;
        }
        public void SetFireScale(float lrFireScale)
        {
            mrFireScale = lrFireScale;
        }
        public void Update(float lrTimeElapsed)
        {
            mrTime += lrTimeElapsed;
        }

        /// <summary>
        /// The half-height is 0.5 × damage × scale. Damage 2 at scale 1 gives a half-height of 1,
        /// so the quad is 2 units tall. Zero damage gives a quad with no height.
        /// </summary>
        public void RenderFire(Model lModel, float lrDamage, Vector3 lPos, Vector3 lRotation, Matrix WVPMatrix)
        {
            Vector3 lCenter;
            int lnFireCount = 0;

            float lrFireHeight = .5f * lrDamage;


            foreach (ModelMesh mesh in lModel.Meshes)
            {
                lCenter = mesh.BoundingSphere.Center;
                // Adding the mesh index offsets each mesh's fire in the animation, so fires on
                // different meshes do not move in step. The accumulated time is slowed to a tenth.
                mFireEffect.Parameters["xTime"].SetValue(0.1f * mrTime + lnFireCount);

                // X and Z are fixed base sizes scaled by mrFireScale; only the height depends on
                // damage.
                RenderAFire( lPos, lCenter, WVPMatrix, new Vector3(.5071f * mrFireScale, lrFireHeight * mrFireScale, .820721f * mrFireScale), lRotation);

                lnFireCount++;
            }
        }

        void RenderAFire(Vector3 lFinalPos, Vector3 lMeshPos, Matrix WVPMatrix, Vector3 lSize, Vector3 lRot)
        {

            Matrix lRotMat = Matrix.CreateRotationX(lRot.X) * Matrix.CreateRotationY(lRot.Y) * Matrix.CreateRotationZ(lRot.Z);
            SetUpFireVertices(lRotMat, lMeshPos, lFinalPos, lSize);

            mGraphics.GraphicsDevice.RenderState.CullMode = CullMode.None;

            // Set the specific render state for this effect.

            mFireEffect.Parameters["xWVPMatrix"].SetValue(WVPMatrix);

            // Destination blend One adds the fire's colour on top of what is already drawn. With
            // depth writes off, overlapping fires do not block one another.
            mGraphics.GraphicsDevice.RenderState.AlphaSourceBlend = Blend.One;
            mGraphics.GraphicsDevice.RenderState.DestinationBlend = Blend.One;
            mGraphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;

            mGraphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            mFireEffect.Begin();

            foreach (EffectPass pass in mFireEffect.CurrentTechnique.Passes)
            {
                pass.Begin();
                mGraphics.GraphicsDevice.VertexDeclaration = mVertexDeclaration;
                mGraphics.GraphicsDevice.DrawUserPrimitives<VertexPositionTexture>(PrimitiveType.TriangleList, fireVertices, 0, 2);
                pass.End();
            }
            mFireEffect.End();

            // Sets fixed states here instead of the ones active before the call: counter-clockwise
            // culling, no blending and depth writes on.
            mGraphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            mGraphics.GraphicsDevice.RenderState.AlphaSourceBlend = Blend.One;
            mGraphics.GraphicsDevice.RenderState.DestinationBlend = Blend.Zero;
            mGraphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            mGraphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
        }

        VertexPositionTexture[] fireVertices;

        void InitFireVerts()
        {
            fireVertices = new VertexPositionTexture[6];
        }

        void SetUpFireVertices(Matrix lRotMat, Vector3 lMeshPos, Vector3 lPos, Vector3 lSize)
        {

            // The mesh centre is rotated with the model and added to the model position. The
            // quad's size is not rotated, so the quad always faces along Z.
            lPos += Vector3.Transform(lMeshPos, lRotMat);

            float lrFireHeightBottom = lPos.Y - lSize.Y;
            float lrFireHeightTop = lPos.Y + lSize.Y;
            // The width is uneven: 2 × size.X to the left and 1 × size.X to the right. At scale 1,
            // size.X is 0.5071, so the quad spans from X - 1.0142 to X + 0.5071.
            float lrFireWidthLeft = lPos.X - lSize.X * 2;
            float lrFireWidthRight = lPos.X + lSize.X * 1;
            // Both depths equal lPos.Z, so the quad lies flat in one XY plane.
            float lrFireDepthA = lPos.Z + 0;
            float lrFireDepthB = lPos.Z - 0;

            // The triangles are 1, 2, 0 and 3, 4, 5. U runs from 0 on the left to 1 on the right,
            // and V from 0 at the top to 1 at the bottom.
            fireVertices[1] = new VertexPositionTexture(new Vector3(lrFireWidthLeft, lrFireHeightTop, lrFireDepthA), new Vector2(0, 0));
            fireVertices[2] = new VertexPositionTexture(new Vector3(lrFireWidthLeft, lrFireHeightBottom, lrFireDepthB), new Vector2(0, 1));
            fireVertices[0] = new VertexPositionTexture(new Vector3(lrFireWidthRight, lrFireHeightTop, lrFireDepthA), new Vector2(1, 0));



            fireVertices[3] = new VertexPositionTexture(new Vector3(lrFireWidthLeft, lrFireHeightBottom, lrFireDepthB), new Vector2(0, 1));
            fireVertices[4] = new VertexPositionTexture(new Vector3(lrFireWidthRight, lrFireHeightBottom, lrFireDepthB), new Vector2(1, 1));
            fireVertices[5] = new VertexPositionTexture(new Vector3(lrFireWidthRight, lrFireHeightTop, lrFireDepthA), new Vector2(1, 0));
        }
    }

}
