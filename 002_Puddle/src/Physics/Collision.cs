#region Using Statements
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
#endregion

namespace Puddle.Physics
{
    /// <summary>
    /// A polygon of a scene object, in the object's coordinates: a solid the fluid slides on, a killing zone
    /// or an end zone. Any winding; concave outlines are fine.
    /// </summary>
    public class Collision
    {
        #region Properties

        public Vertices Vertices { get; private set; }

        /// <summary>
        /// Bounciness, for the rigid bodies
        /// </summary>
        public float Restitution { get; set; }

        /// <summary>
        /// Friction coefficient, for the rigid bodies
        /// </summary>
        public float Friction { get; set; }

        /// <summary>
        /// Share of the fluid's sliding speed taken away on contact
        /// </summary>
        public float Slip { get; set; }

        /// <summary>
        /// The fluid must gather here to finish the level
        /// </summary>
        public bool IsEndZone { get; set; }

        /// <summary>
        /// Share of all the particles that must be inside the zone
        /// </summary>
        public float EndRatio { get; set; }

        public bool IsKillingZone { get; set; }

        /// <summary>
        /// Life taken per second from a particle inside; 1 kills at once
        /// </summary>
        public float KillingRate { get; set; }

        public KillingType KillingType { get; set; }

        /// <summary>
        /// The fluid is pulled toward the surface from up to DStick away, with strength KStick
        /// </summary>
        public bool IsSticky { get; set; }
        public float DStick { get; set; }
        public float KStick { get; set; }

        #endregion

        public Collision()
        {
            Vertices = new Vertices();
            KillingRate = 1.0f;
        }

        /// <summary>
        /// Signed distance (negative inside) and outward normal of a point in the object's coordinates.
        /// True inside or up to DStick outside.
        /// </summary>
        public bool Intersect(ref Vector2 point, out MyFeature feature)
        {
            bool inside = false;
            float best = float.MaxValue, area = 0;
            Vector2 closest = point, edge = Vector2.UnitX;

            for (int i = 0, j = Vertices.Count - 1; i < Vertices.Count; j = i++)
            {
                Vector2 a = Vertices[j], b = Vertices[i], ab = b - a;
                area += a.X * b.Y - b.X * a.Y;

                // even-odd crossing of a ray toward +X
                if ((a.Y > point.Y) != (b.Y > point.Y) && point.X < a.X + ab.X * (point.Y - a.Y) / ab.Y)
                    inside = !inside;

                float t = ab.LengthSquared() > 0 ? MathHelper.Clamp(Vector2.Dot(point - a, ab) / ab.LengthSquared(), 0, 1) : 0;
                Vector2 c = a + ab * t;
                float d = Vector2.DistanceSquared(point, c);
                if (d < best)
                {
                    best = d;
                    closest = c;
                    edge = ab;
                }
            }

            float distance = (float)Math.Sqrt(best);
            Vector2 normal;
            if (distance > 1e-4f)
                normal = (point - closest) / (inside ? -distance : distance);
            else
                normal = Vector2.Normalize(new Vector2(edge.Y, -edge.X) * Math.Sign(area));

            feature = new MyFeature() { Distance = inside ? -distance : distance, Normal = normal, Collision = this };
            return inside || distance <= DStick;
        }
    }
}
