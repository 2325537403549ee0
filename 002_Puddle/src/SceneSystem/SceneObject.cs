#region Using Statements
using System.Collections.Generic;
using System.Xml.Serialization;
using Puddle.Physics;
#endregion

namespace Puddle.SceneSystem
{
    /// <summary>
    /// A kind of object of the object library, shared by all its instances: its shapes and sprites
    /// </summary>
    public class SceneObject
    {
        /// <summary>
        /// Name the scenes use for it
        /// </summary>
        [XmlAttribute]
        public string ID { get; set; }

        public bool IsDynamic { get; set; }
        public float Mass { get; set; }
        public List<Collision> Collisions { get; set; }

        /// <summary>
        /// Drawn behind the fluid
        /// </summary>
        public List<Sprite> SpritesBackground { get; set; }

        /// <summary>
        /// Drawn over the fluid
        /// </summary>
        public List<Sprite> SpritesForeground { get; set; }

        public SceneObject()
        {
            Mass = 1.0f;
            Collisions = new List<Collision>();
            SpritesBackground = new List<Sprite>();
            SpritesForeground = new List<Sprite>();
        }
    }
}
