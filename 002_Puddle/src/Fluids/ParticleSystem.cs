/*
 * Simulates the fluid as particles, one fixed step per Update call. Each step applies the global
 * forces to every active particle, advances it and files it in the spatial grid. It then gathers
 * each particle's neighbour list once, from those predicted positions. Viscosity and springs run
 * on each close pair, density relaxation pushes neighbours apart or together, and only then are
 * velocities updated. Particle.Index must match the particle's place in the list, because the pair
 * loops compare indices.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
#endregion

namespace Puddle.Fluids
{
    /// <summary>
    /// Particle-based viscoelastic fluid (double density relaxation, after Clavet et al. 2005). One Update is one
    /// time step: forces, Verlet prediction, viscosity, springs, density relaxation, then the particles' velocities.
    /// </summary>
    public class ParticleSystem
    {
        #region Fields

        /// <summary>
        /// Update ignores the elapsed time in gameTime, so every step advances the simulation by
        /// this same unit.
        /// </summary>
        private const float timeStep = 1.0f;

        private List<Particle> particles = new List<Particle>();
        private List<GlobalParticleForce> forces = new List<GlobalParticleForce>();
        /// <summary>
        /// Each Spring is stored as its own key, so the dictionary never keeps the reusable lookup
        /// key built in ApplyViscosityAndSprings.
        /// </summary>
        private Dictionary<SpringHash, Spring> springs = new Dictionary<SpringHash, Spring>(new SpringHash(null, null));
        private HashGrid<Particle> grid = new HashGrid<Particle>();
        /// <summary>
        /// One reusable list per particle index; it grows when particles are added and is cleared
        /// and refilled on every step.
        /// </summary>
        private List<ICollection<Particle>> neighbours = new List<ICollection<Particle>>();
        private float influenceRadius;

        #endregion

        #region Properties

        /// <summary>
        /// The particle list is kept out of XML, so only the tuning values below are read from or
        /// written to it.
        /// </summary>
        [XmlIgnore]
        public List<Particle> Particles { get { return particles; } }

        /// <summary>
        /// Distance within which particles act on each other (h)
        /// </summary>
        public float InfluenceRadius
        {
            get { return influenceRadius; }
            // The grid's cell size follows h, so the neighbour search and the kernels use the same
            // radius.
            set { influenceRadius = value; grid.Size = value; }
        }

        /// <summary>
        /// Density the fluid relaxes to
        /// </summary>
        public float DensityRest { get; set; }

        /// <summary>
        /// Pressure per unit of density above the rest density
        /// </summary>
        public float Stiffness { get; set; }

        /// <summary>
        /// Near pressure, keeping particles apart and giving surface tension
        /// </summary>
        public float NearStiffness { get; set; }

        /// <summary>
        /// Damping of the speed difference between neighbours (linear and quadratic)
        /// </summary>
        public float Viscosity { get; set; }
        public float QuadraticViscosity { get; set; }

        /// <summary>
        /// Elasticity of the springs between neighbours; 0 for no springs
        /// </summary>
        public float SpringStiffness { get; set; }

        /// <summary>
        /// How fast the springs' rest length follows a deformation larger than YieldRatio of it
        /// </summary>
        public float Plasticity { get; set; }
        public float YieldRatio { get; set; }

        #endregion

        /// <summary>
        /// XmlSerializer runs this constructor before it reads the elements, so these values stay
        /// in force for any element the file leaves out; the radius goes through its setter so the
        /// grid is sized too.
        /// </summary>
        public ParticleSystem()
        {
            InfluenceRadius = 30.0f;
            DensityRest = 2.0f;
            Stiffness = 0.5f;
            NearStiffness = 1.0f;
            Viscosity = 0.2f;
            QuadraticViscosity = 0.1f;
            SpringStiffness = 0.15f;
            Plasticity = 0.3f;
            YieldRatio = 0.1f;
        }

        #region Methods

        /// <summary>
        /// Drops the particles, forces and springs
        /// </summary>
        public void Clear()
        {
            particles.Clear();
            forces.Clear();
            springs.Clear();
        }

        internal void AddForce(GlobalParticleForce force)
        {
            forces.Add(force);
        }

        public void AddParticle(Particle particle)
        {
            // Index must equal the list position, because neighbours[i] is matched to particles[i]
            // and the pair loop compares indices.
            particle.Index = particles.Count;
            particles.Add(particle);
        }

        public void Update(GameTime gameTime)
        {
            float dt = timeStep, h = influenceRadius;

            // Only active particles are applied forces, advanced and placed in the grid, so
            // inactive ones never appear in any neighbour list.
            grid.Clear();
            foreach (Particle p in particles)
            {
                if (!p.IsActive)
                    continue;
                foreach (GlobalParticleForce force in forces)
                    if (force.Active)
                        force.Apply(p);
                p.Update(dt);
                grid.Add(p);
            }

            // neighbour candidates, found once for the step (each includes the particle itself)
            for (int i = 0; i < particles.Count; i++)
            {
                if (neighbours.Count <= i)
                    neighbours.Add(new List<Particle>());
                ICollection<Particle> list = neighbours[i];
                list.Clear();
                // An inactive particle keeps an empty list, so both passes below do nothing for
                // it.
                if (particles[i].IsActive)
                    grid.Find(particles[i].position, ref list);
            }

            // Both passes move positions directly; the velocities are updated only afterwards,
            // once every correction of the step has been made.
            ApplyViscosityAndSprings(dt, h);
            RelaxDensity(dt, h);

            foreach (Particle p in particles)
                if (p.IsActive)
                    p.UpdateVelocity(dt);
        }

        /// <summary>
        /// Viscosity impulses and spring plasticity, for each pair closer than h
        /// </summary>
        private void ApplyViscosityAndSprings(float dt, float h)
        {
            // A single key is reused for every lookup and only its two particles change; it never
            // becomes a dictionary key.
            SpringHash key = new SpringHash(null, null);

            for (int i = 0; i < particles.Count; i++)
            {
                Particle pi = particles[i];
                foreach (Particle pj in neighbours[i])
                {
                    // Each unordered pair is handled once, from its lower index, and a particle
                    // never pairs with itself.
                    if (pj.Index <= pi.Index)
                        continue;

                    Vector2 delta = pj.position - pi.position;
                    float r = delta.Length();
                    // Pairs at or beyond h have no effect; the lower bound keeps the division
                    // below away from zero.
                    if (r >= h || r < 1e-5f)
                        continue;
                    delta /= r;
                    float q = r / h;

                    // inward radial speed
                    float u = Vector2.Dot((pi.position - pi.previousPosition) - (pj.position - pj.previousPosition), delta) / dt;
                    if (u > 0)
                    {
                        // Example with dt 1, h 30, r 15 (q 0.5) and u 2: (0.2·2 + 0.1·4)·0.5·0.5
                        // gives 0.2, which moves each particle 0.2 away from the other.
                        Vector2 impulse = delta * (dt * (1 - q) * (Viscosity * u + QuadraticViscosity * u * u) * 0.5f);
                        pi.position -= impulse * dt;
                        pj.position += impulse * dt;
                    }

                    if (SpringStiffness > 0)
                    {
                        Spring spring;
                        key.Particle1 = pi;
                        key.Particle2 = pj;
                        if (!springs.TryGetValue(key, out spring))
                        {
                            // A pair gets a spring the first time it comes within h, keyed with
                            // the lower index as Particle1.
                            spring = new Spring(pi, pj, SpringStiffness, h);
                            springs.Add(spring, spring);
                        }
                        // Example: with a rest length of 20 and yield 2, lengths from 18 to 22
                        // leave it unchanged, while r 25 gives 20 + 0.3·(25 − 20 − 2) = 20.9.
                        float yield = YieldRatio * spring.RestLength;
                        if (r > spring.RestLength + yield)
                            spring.RestLength += dt * Plasticity * (r - spring.RestLength - yield);
                        else if (r < spring.RestLength - yield)
                            spring.RestLength -= dt * Plasticity * (spring.RestLength - yield - r);
                    }
                }
            }

            // Springs already stored are still updated below even when SpringStiffness is 0.
            if (springs.Count == 0)
                return;

            // Springs are removed after the loop, because a dictionary cannot change while it is
            // enumerated.
            List<SpringHash> broken = new List<SpringHash>();
            foreach (Spring spring in springs.Values)
            {
                if (spring.RestLength > h || !spring.Particle1.IsActive || !spring.Particle2.IsActive)
                    broken.Add(spring);
                else
                    spring.Update(dt, h);
            }
            foreach (SpringHash spring in broken)
                springs.Remove(spring);
        }

        /// <summary>
        /// Double density relaxation: pushes each particle's neighbours toward the rest density
        /// </summary>
        private void RelaxDensity(float dt, float h)
        {
            // Positions change inside the loop, so later particles measure distances to neighbours
            // that earlier ones have already moved.
            for (int i = 0; i < particles.Count; i++)
            {
                Particle pi = particles[i];
                if (!pi.IsActive)
                    continue;

                float density = 0, nearDensity = 0;
                foreach (Particle pj in neighbours[i])
                {
                    // q falls from 1 at zero distance to 0 at h; the particle itself is excluded
                    // from its own density.
                    float q = 1 - Vector2.Distance(pi.position, pj.position) / h;
                    if (pj != pi && q > 0)
                    {
                        density += q * q;
                        nearDensity += q * q * q;
                    }
                }
                pi.Density = density;

                // Below rest density the pressure is negative and pulls neighbours in; for
                // example, density 3 against rest 2 gives 0.5·1 = 0.5, which pushes them out.
                float pressure = Stiffness * (density - DensityRest);
                // Near pressure is never negative, so it only ever pushes particles apart.
                float nearPressure = NearStiffness * nearDensity;
                Vector2 dx = Vector2.Zero;
                foreach (Particle pj in neighbours[i])
                {
                    Vector2 delta = pj.position - pi.position;
                    float r = delta.Length();
                    float q = 1 - r / h;
                    if (pj == pi || q <= 0 || r < 1e-5f)
                        continue;

                    // Half the displacement goes to the neighbour and the opposite half builds up
                    // for pi.
                    Vector2 d = delta / r * (dt * dt * (pressure * q + nearPressure * q * q) * 0.5f);
                    pj.position += d;
                    dx -= d;
                }
                // Applied after the loop, so every neighbour's displacement is measured from pi's
                // unmoved position.
                pi.position += dx;
            }
        }

        #endregion
    }
}
