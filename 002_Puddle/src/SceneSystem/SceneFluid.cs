#region Using Statements
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using Puddle.Fluids;
using Puddle.Physics;
#endregion

namespace Puddle.SceneSystem
{
    /// <summary>
    /// A body of fluid at the start of a scene: a world polygon filled with particles
    /// </summary>
    public class SceneFluid
    {
        public Vertices Vertices { get; private set; }

        [XmlIgnore]
        public List<Particle> Particles { get; private set; }

        public SceneFluid()
        {
            Vertices = new Vertices();
            Particles = new List<Particle>();
        }

        /// <summary>
        /// Fills the polygon with particles on a grid of the given spacing, at the given density
        /// </summary>
        public void Generate(float spacing, float density)
        {
            Collision shape = new Collision();
            shape.Vertices.AddRange(Vertices);
            Vector2 min = new Vector2(float.MaxValue), max = new Vector2(float.MinValue);
            foreach (Vector2 v in Vertices)
            {
                min = Vector2.Min(min, v);
                max = Vector2.Max(max, v);
            }

            Particles.Clear();
            MyFeature feature;
            for (float y = min.Y + spacing * 0.5f; y < max.Y; y += spacing)
            {
                for (float x = min.X + spacing * 0.5f; x < max.X; x += spacing)
                {
                    Vector2 position = new Vector2(x, y);
                    if (shape.Intersect(ref position, out feature) && feature.Distance < 0)
                        Particles.Add(new Particle(position) { Density = density });
                }
            }
        }
    }
}
