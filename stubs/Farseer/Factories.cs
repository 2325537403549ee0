// Stand-in for Farseer Physics 2.x (FarseerGames.FarseerPhysics.Factories): each factory makes the object and
// adds it to the simulator. Only the members the games call.
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
#endregion

namespace FarseerGames.FarseerPhysics.Factories
{
    public class BodyFactory
    {
        public static BodyFactory Instance { get; } = new BodyFactory();

        // Moment of inertia taken from the outline's bounding box.
        public Body CreatePolygonBody(PhysicsSimulator lSimulator, Vertices lVertices, float lrMass)
        {
            Body lBody = new Body();
            Vector2 lMin = new Vector2(float.MaxValue), lMax = new Vector2(float.MinValue);
            foreach (Vector2 lV in lVertices)
            {
                lMin = Vector2.Min(lMin, lV);
                lMax = Vector2.Max(lMax, lV);
            }
            Vector2 lSize = lVertices.Count > 0 ? lMax - lMin : Vector2.One;
            lBody.mrInertia = Math.Max(lSize.LengthSquared() / 12, 1e-3f);
            lBody.Mass = lrMass;
            lSimulator?.Add(lBody);
            return lBody;
        }
    }

    public class GeomFactory
    {
        public static GeomFactory Instance { get; } = new GeomFactory();

        // The outline is held around its centroid, which is the body's Position; lrGridSize is not used.
        public Geom CreatePolygonGeom(PhysicsSimulator lSimulator, Body lBody, Vertices lVertices, float lrGridSize)
        {
            return CreatePolygonGeom(lSimulator, lBody, lVertices, Vector2.Zero, lrGridSize);
        }

        // As above, with the outline's centroid at lOffset from the body's Position (in body coordinates).
        public Geom CreatePolygonGeom(PhysicsSimulator lSimulator, Body lBody, Vertices lVertices, Vector2 lOffset, float lrGridSize)
        {
            Geom lGeom = new Geom(lBody, lVertices, lOffset);
            lSimulator?.Add(lGeom);
            return lGeom;
        }
    }

    public class JointFactory
    {
        public static JointFactory Instance { get; } = new JointFactory();

        public RevoluteJoint CreateRevoluteJoint(PhysicsSimulator lSimulator, Body lBodyA, Body lBodyB, Vector2 lAnchor)
        {
            RevoluteJoint lJoint = new RevoluteJoint(lBodyA, lBodyB, lAnchor);
            lSimulator?.Add(lJoint);
            return lJoint;
        }

        public FixedAngleJoint CreateFixedAngleJoint(PhysicsSimulator lSimulator, Body lBody)
        {
            FixedAngleJoint lJoint = new FixedAngleJoint(lBody);
            lSimulator?.Add(lJoint);
            return lJoint;
        }

        // Anchors are in body coordinates; TargetDistance starts as their present distance.
        public PinJoint CreatePinJoint(PhysicsSimulator lSimulator, Body lBodyA, Vector2 lAnchorA, Body lBodyB, Vector2 lAnchorB)
        {
            PinJoint lJoint = new PinJoint(lBodyA, lAnchorA, lBodyB, lAnchorB);
            lSimulator?.Add(lJoint);
            return lJoint;
        }
    }

    public class SpringFactory
    {
        public static SpringFactory Instance { get; } = new SpringFactory();

        public FixedAngleSpring CreateFixedAngleSpring(PhysicsSimulator lSimulator, Body lBody, float lrSpringConstant, float lrDamping)
        {
            FixedAngleSpring lSpring = new FixedAngleSpring(lBody, lrSpringConstant, lrDamping);
            lSimulator?.Add(lSpring);
            return lSpring;
        }
    }
}
