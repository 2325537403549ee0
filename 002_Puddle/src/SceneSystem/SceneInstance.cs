#region Using Statements
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Factories;
using Puddle.Physics;
#endregion

namespace Puddle.SceneSystem
{
    /// <summary>
    /// A scene object placed in a scene, with its rigid body
    /// </summary>
    public class SceneInstance
    {
        #region Fields

        // where the body's centre lies in the object's coordinates
        private Vector2 bodyOffset;

        #endregion

        #region Properties

        public string ObjectID { get; set; }
        public Vector2 OriginalPosition { get; set; }

        /// <summary>
        /// In radians
        /// </summary>
        public float OriginalRotation { get; set; }

        [XmlIgnore]
        public SceneObject SceneObject { get; private set; }

        [XmlIgnore]
        public Body Body { get; private set; }

        [XmlIgnore]
        public List<Geom> Geoms { get; private set; }

        [XmlIgnore]
        public List<Joint> Joints { get; private set; }

        /// <summary>
        /// World bounds of a static instance's shapes, sticking distance included
        /// </summary>
        [XmlIgnore]
        public AABB StaticAABB { get; private set; }

        /// <summary>
        /// World position of the object's origin
        /// </summary>
        [XmlIgnore]
        public Vector2 Position { get; private set; }

        [XmlIgnore]
        public float Rotation { get; private set; }

        /// <summary>
        /// Object to world
        /// </summary>
        [XmlIgnore]
        public Matrix TransformMatrix { get; private set; }

        /// <summary>
        /// World to object
        /// </summary>
        [XmlIgnore]
        public Matrix InverseTransformMatrix { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the body at the original pose: its centre is the centroid of the first shape, and each solid
        /// shape (not a killing or end zone) becomes a geom
        /// </summary>
        public void Load(SceneObject sceneObject, PhysicsSimulator physics)
        {
            SceneObject = sceneObject;
            Geoms = new List<Geom>();
            Joints = new List<Joint>();

            Vertices outline = sceneObject.Collisions.Count > 0 ? sceneObject.Collisions[0].Vertices : new Vertices() { Vector2.Zero };
            bodyOffset = outline.GetCentroid();
            // Mass is floored at 0.01, so a zero or negative Mass in the data still gives a
            // positive body mass.
            Body = BodyFactory.Instance.CreatePolygonBody(physics, outline, System.Math.Max(sceneObject.Mass, 0.01f));
            Body.IsStatic = !sceneObject.IsDynamic;
            Body.Rotation = OriginalRotation;
            // The body position is the object origin plus the rotated offset, and Update undoes
            // this. Offset (10, 0) at rotation π/2 with origin (100, 100) puts the body at (100,
            // 110).
            Body.Position = OriginalPosition + Vector2.Transform(bodyOffset, Matrix.CreateRotationZ(OriginalRotation));

            // Killing and end zones get no geom, so nothing collides with them, but they still
            // count in StaticAABB and Intersect.
            foreach (Collision collision in sceneObject.Collisions.Where(c => !c.IsKillingZone && !c.IsEndZone))
            {
                // Places each shape's centroid relative to the body's centre.
                Geom geom = GeomFactory.Instance.CreatePolygonGeom(physics, Body, collision.Vertices, collision.Vertices.GetCentroid() - bodyOffset, 0);
                geom.FrictionCoefficient = collision.Friction;
                Geoms.Add(geom);
            }

            // Needed before the bounds below, which use TransformMatrix.
            Update();

            // Computed once at the load pose; each shape widens the bounds by its own DStick.
            Vector2 min = new Vector2(float.MaxValue), max = new Vector2(float.MinValue);
            foreach (Collision collision in sceneObject.Collisions)
            {
                foreach (Vector2 v in collision.Vertices)
                {
                    Vector2 world = Vector2.Transform(v, TransformMatrix);
                    min = Vector2.Min(min, world - new Vector2(collision.DStick));
                    max = Vector2.Max(max, world + new Vector2(collision.DStick));
                }
            }
            StaticAABB = new AABB();
            StaticAABB.Update(ref min, ref max);
        }

        /// <summary>
        /// Follows the body
        /// </summary>
        public void Update()
        {
            Rotation = Body.Rotation;
            Matrix rotation = Matrix.CreateRotationZ(Rotation);
            Position = Body.Position - Vector2.Transform(bodyOffset, rotation);
            // XNA multiplies row vectors, so this rotates first and then translates.
            TransformMatrix = rotation * Matrix.CreateTranslation(Position.X, Position.Y, 0);
            InverseTransformMatrix = Matrix.Invert(TransformMatrix);
        }

        /// <summary>
        /// The nearest of the object's shapes that holds the world point (or has it within sticking distance),
        /// with the normal in world coordinates
        /// </summary>
        public bool Intersect(ref Vector2 point, out MyFeature feature)
        {
            // Collision.Intersect works in object coordinates.
            Vector2 local = Vector2.Transform(point, InverseTransformMatrix);
            bool found = false;
            feature = new MyFeature();

            foreach (Collision collision in SceneObject.Collisions)
            {
                MyFeature current;
                // The smallest Distance wins; on a tie the earlier collision is kept.
                if (collision.Intersect(ref local, out current) && (!found || current.Distance < feature.Distance))
                {
                    feature = current;
                    found = true;
                }
            }

            if (found)
                feature.Normal = Vector2.TransformNormal(feature.Normal, TransformMatrix);
            return found;
        }

        #endregion
    }
}
