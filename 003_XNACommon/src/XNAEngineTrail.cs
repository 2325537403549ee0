/*
 * Keeps a list of trail points whose alpha shrinks geometrically on each Update and draws them as
 * one line strip; a separate helper draws a model mesh by mesh with per-mesh offsets. AddNode
 * appends at the end, so the strip runs from the oldest to the newest point still above the fade
 * threshold. Draw and DrawModel take the graphics device and the view and projection matrices from
 * mRenderProperties, which must be assigned first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System;

namespace XNACommon
{
    public class XNAEngineTrail
    {
        private class XNAEngineTrailNode
        {
            public float X, Y, Z;
            /// <summary>
            /// Alpha from 0 to 1; it starts opaque and is multiplied by mFadeFactor on each Update.
            /// </summary>
            public float A = 1;

            public XNAEngineTrailNode(float lx, float ly, float lz)
            {
                X = lx;
                Y = ly;
                Z = lz;
            }
        }
        public Microsoft.Xna.Framework.Graphics.Model tempTrailModel;
        private List<XNAEngineTrailNode> mNodes;
        public float mFadeFactor = 0.1f;
        public float mFadeoutThreshold;
        public XNARenderProperties mRenderProperties;
        public Vector3[] mOffsets;
        public Color mTrailColour = Color.BlanchedAlmond;
        public Effect mTextureQuad;

        public XNAEngineTrail()
        {
            mNodes = new List<XNAEngineTrailNode>();
        }

        public void AddNode(Vector3 loc)
        {
            AddNode(loc.X, loc.Y, loc.Z);
        }

        public void AddNode(float lx, float ly, float lz)
        {
            mNodes.Add(new XNAEngineTrailNode(lx, ly, lz));
        }

        /// <summary>
        /// With the default factor 0.1 and a threshold of 0.005, alpha goes 1, 0.1, 0.01, 0.001, so
        /// a node is removed on its third Update. A node is removed only once A is strictly below
        /// mFadeoutThreshold, which starts at zero.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < mNodes.Count; i++)
            {
                XNAEngineTrailNode lNode = mNodes[i];
                lNode.A *= mFadeFactor;
                if (lNode.A < mFadeoutThreshold)
                {
                    mNodes.Remove(lNode);
                    // Steps back so the element that shifted into slot i is not skipped.
                    i--;
                }
            }
        }

        public void Draw()
        {
            VertexPositionColor[] lVertexList = new VertexPositionColor[mNodes.Count];
            for (int i = 0; i < mNodes.Count; i++)
            {
                XNAEngineTrailNode lNode = mNodes[i];
                lVertexList[i].Position = new Vector3(lNode.X, lNode.Y, lNode.Z);
                lVertexList[i].Color = new Color((byte)128, (byte)128, (byte)128, (byte)(lNode.A * 255));
            }

            // A line strip of n vertices has n-1 segments, so fewer than two points draw nothing.
            if (lVertexList.Length >= 2)
            {
                mRenderProperties.mGraphics.GraphicsDevice.DrawUserPrimitives( 
                    Microsoft.Xna.Framework.Graphics.PrimitiveType.LineStrip, lVertexList, 0, lVertexList.Length - 1);
            }
        }

        public void DrawModel(Model m, Vector3 lPos, Vector3 lRot)
        {
            Matrix[] transforms = new Matrix[m.Bones.Count];
            m.CopyAbsoluteBoneTransformsTo(transforms);
            // The offset index advances once per mesh, not per effect, so mOffsets needs at least
            // as many entries as the model has meshes.
            int lnC = 0;

            foreach (ModelMesh mesh in m.Meshes)
            {
                // Each mesh has its own effect
                foreach (BasicEffect effect in mesh.Effects)
                {
                    Matrix lMatrix =
                            Matrix.CreateRotationX(lRot.X + mOffsets[lnC].X) *
                            Matrix.CreateRotationY(lRot.Y + mOffsets[lnC].Y) *
                            Matrix.CreateRotationZ(lRot.Z + mOffsets[lnC].Z)
                            ;
 

                    // We use BasicEffect for basic shading:
                    
                    effect.EnableDefaultLighting();
                    effect.View = mRenderProperties.mView;
                    effect.Projection = mRenderProperties.mProjection;
                    
                    // The same offset is added both to that mesh's rotation angles and to its
                    // translation.
                    effect.World = lMatrix * transforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(lPos + mOffsets[lnC]);
                }

                mesh.Draw();

                lnC++;
            }

        }
    }
}
