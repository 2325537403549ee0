#region Using Statements
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Audio;
using Puddle.SoundSystem;
#endregion

namespace Puddle.SceneSystem
{
    /// <summary>
    /// A sound a scene plays while it runs
    /// </summary>
    public class SoundInstance
    {
        public string CueName { get; set; }

        [XmlIgnore]
        public Scene Scene { get; set; }

        [XmlIgnore]
        public Cue Cue { get; set; }

        /// <summary>
        /// Follows the fluid's speed, every frame
        /// </summary>
        public void Update()
        {
            Cue.SetVariable("FluidSpeed", SoundManager.Instance.FluidSpeed);
        }
    }
}
