// Stand-in for Farseer Physics 2.x (FarseerGames.FarseerPhysics.Collisions): geometry, contacts, bounding boxes
// and polygon outlines. Only the members the games call, plus what the simulator needs internally.
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Mathematics;
#endregion

namespace FarseerGames.FarseerPhysics.Collisions
{
    // Return false to let the two geoms pass through each other this step.
    public delegate bool CollisionEventHandler(Geom geometry1, Geom geometry2, ContactList contactList);

    public class Geom : IDisposable
    {
        internal Body mBody;
        internal Vector2[] maLocal;     // convex outline around the body's position
        internal Vector2[] maWorld;     // the outline placed and rotated as the body is
        internal PhysicsSimulator mSimulator;

        public object Tag;
        public CollisionEventHandler OnCollision;
        public int CollisionGroup;
        public bool CollisionEnabled = true;
        public float FrictionCoefficient = 0.2f;
        public AABB AABB { get; } = new AABB();

        internal Geom(Body lBody, Vertices lVertices, Vector2 lOffset)
        {
            mBody = lBody;
            Vector2 lCentroid = lVertices.GetCentroid();
            List<Vector2> lPoints = new List<Vector2>();
            foreach (Vector2 lV in lVertices)
            {
                lPoints.Add(lV - lCentroid + lOffset);
            }
            // Any concave outline becomes its convex hull here, unlike Farseer 2.x, whose geoms
            // keep the given vertices and can collide as concave shapes.
            maLocal = Polygon.ConvexHull(lPoints).ToArray();
            maWorld = new Vector2[maLocal.Length];
            UpdatePosition();
        }

        // Places the outline at the body and refreshes the AABB.
        internal void UpdatePosition()
        {
            Matrix lM = Matrix.CreateRotationZ(mBody.Rotation) * Matrix.CreateTranslation(mBody.Position.X, mBody.Position.Y, 0);
            Vector2 lMin = mBody.Position;
            Vector2 lMax = mBody.Position;
            for (int lI = 0; lI < maLocal.Length; lI++)
            {
                maWorld[lI] = Vector2.Transform(maLocal[lI], lM);
                lMin = Vector2.Min(lMin, maWorld[lI]);
                lMax = Vector2.Max(lMax, maWorld[lI]);
            }
            AABB.Update(ref lMin, ref lMax);
        }

        public void Dispose()
        {
            mSimulator?.Remove(this);
        }
    }

    public class Contact
    {
        public Vector2 Position;
    }

    public class ContactList : List<Contact>
    {
    }

    public class AABB
    {
        internal Vector2 mMin;
        internal Vector2 mMax;

        public void Update(ref Vector2 lMin, ref Vector2 lMax)
        {
            mMin = lMin;
            mMax = lMax;
        }

        public static bool Intersect(AABB lA, AABB lB)
        {
            return lA.mMin.X <= lB.mMax.X && lB.mMin.X <= lA.mMax.X && lA.mMin.Y <= lB.mMax.Y && lB.mMin.Y <= lA.mMax.Y;
        }
    }

    public class Vertices : List<Vector2>
    {
        // Convex hull of the opaque pixels (alpha > 0) of a packed Color array, in pixel coordinates.
        public static Vertices CreatePolygon(uint[] laData, int lnWidth, int lnHeight)
        {
            List<Vector2> lPoints = new List<Vector2>();
            for (int lY = 0; lY < lnHeight; lY++)
            {
                int lnLeft = -1;
                int lnRight = -1;
                for (int lX = 0; lX < lnWidth; lX++)
                {
                    if ((laData[lY * lnWidth + lX] >> 24) != 0)
                    {
                        if (lnLeft < 0) lnLeft = lX;
                        lnRight = lX;
                    }
                }
                if (lnLeft < 0) continue;
                // corners of the row's outer pixels
                lPoints.Add(new Vector2(lnLeft, lY));
                lPoints.Add(new Vector2(lnLeft, lY + 1));
                lPoints.Add(new Vector2(lnRight + 1, lY));
                lPoints.Add(new Vector2(lnRight + 1, lY + 1));
            }
            Vertices lResult = new Vertices();
            lResult.AddRange(Polygon.ConvexHull(lPoints));
            return lResult;
        }

        // The outline is already a convex hull whose edges keep its shape; nothing to add.
        public void SubDivideEdges(float lrMaxEdgeLength)
        {
        }

        // Area centroid (the mean of the points when there is no area).
        public Vector2 GetCentroid()
        {
            float lrArea = 0;
            Vector2 lSum = Vector2.Zero;
            for (int lI = 0; lI < Count; lI++)
            {
                Vector2 lA = this[lI];
                Vector2 lB = this[(lI + 1) % Count];
                float lrCross = lA.X * lB.Y - lB.X * lA.Y;
                lrArea += lrCross;
                lSum += (lA + lB) * lrCross;
            }
            if (Math.Abs(lrArea) > 1e-6f)
            {
                return lSum / (3 * lrArea);
            }
            Vector2 lMean = Vector2.Zero;
            foreach (Vector2 lV in this)
            {
                lMean += lV;
            }
            return Count > 0 ? lMean / Count : lMean;
        }

        public void Translate(Vector2 lOffset)
        {
            for (int lI = 0; lI < Count; lI++)
            {
                this[lI] += lOffset;
            }
        }
    }
}
