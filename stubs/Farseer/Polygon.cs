// Stand-in for Farseer Physics 2.x (FarseerGames.FarseerPhysics.Mathematics): the convex polygon arithmetic
// the stand-in's collision test uses. The games only import the namespace.
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
#endregion

namespace FarseerGames.FarseerPhysics.Mathematics
{
    internal static class Polygon
    {
        internal static float Cross(Vector2 lA, Vector2 lB)
        {
            return lA.X * lB.Y - lA.Y * lB.X;
        }

        // Monotone chain; the result winds so that the inside is left of each edge (Cross > 0).
        internal static List<Vector2> ConvexHull(List<Vector2> lPoints)
        {
            List<Vector2> lSorted = new List<Vector2>(lPoints);
            lSorted.Sort((lA, lB) => lA.X != lB.X ? lA.X.CompareTo(lB.X) : lA.Y.CompareTo(lB.Y));
            if (lSorted.Count < 3)
            {
                return lSorted;
            }
            Vector2[] laHull = new Vector2[lSorted.Count * 2];
            int lnK = 0;
            for (int lI = 0; lI < lSorted.Count; lI++)
            {
                while (lnK >= 2 && Cross(laHull[lnK - 1] - laHull[lnK - 2], lSorted[lI] - laHull[lnK - 2]) <= 0) lnK--;
                laHull[lnK++] = lSorted[lI];
            }
            for (int lI = lSorted.Count - 2, lnLow = lnK + 1; lI >= 0; lI--)
            {
                while (lnK >= lnLow && Cross(laHull[lnK - 1] - laHull[lnK - 2], lSorted[lI] - laHull[lnK - 2]) <= 0) lnK--;
                laHull[lnK++] = lSorted[lI];
            }
            return new List<Vector2>(new ArraySegment<Vector2>(laHull, 0, lnK - 1));
        }

        internal static bool Contains(Vector2[] laPoly, Vector2 lPoint)
        {
            for (int lI = 0; lI < laPoly.Length; lI++)
            {
                Vector2 lA = laPoly[lI];
                if (Cross(laPoly[(lI + 1) % laPoly.Length] - lA, lPoint - lA) < 0) return false;
            }
            return laPoly.Length >= 3;
        }

        // Separating-axis test. On overlap gives the least-penetration axis (B leaves A along it) and its depth.
        internal static bool Overlap(Vector2[] laA, Vector2[] laB, out Vector2 lNormal, out float lrDepth)
        {
            lNormal = Vector2.Zero;
            lrDepth = float.MaxValue;
            if (laA.Length < 3 || laB.Length < 3) return false;
            for (int lnPoly = 0; lnPoly < 2; lnPoly++)
            {
                Vector2[] laEdges = lnPoly == 0 ? laA : laB;
                for (int lI = 0; lI < laEdges.Length; lI++)
                {
                    Vector2 lEdge = laEdges[(lI + 1) % laEdges.Length] - laEdges[lI];
                    if (lEdge.LengthSquared() < 1e-8f) continue;
                    Vector2 lAxis = Vector2.Normalize(new Vector2(lEdge.Y, -lEdge.X));
                    Project(laA, lAxis, out float lrMinA, out float lrMaxA);
                    Project(laB, lAxis, out float lrMinB, out float lrMaxB);
                    float lrForward = lrMaxA - lrMinB;  // B moving along +axis
                    float lrBack = lrMaxB - lrMinA;     // B moving along -axis
                    if (lrForward <= 0 || lrBack <= 0) return false;
                    if (Math.Min(lrForward, lrBack) < lrDepth)
                    {
                        lrDepth = Math.Min(lrForward, lrBack);
                        lNormal = lrForward < lrBack ? lAxis : -lAxis;
                    }
                }
            }
            return true;
        }

        static void Project(Vector2[] laPoly, Vector2 lAxis, out float lrMin, out float lrMax)
        {
            lrMin = float.MaxValue;
            lrMax = float.MinValue;
            foreach (Vector2 lV in laPoly)
            {
                float lrD = Vector2.Dot(lV, lAxis);
                lrMin = Math.Min(lrMin, lrD);
                lrMax = Math.Max(lrMax, lrD);
            }
        }
    }
}
