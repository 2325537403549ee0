#region Using Statements
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Puddle
{
    /// <summary>
    /// Small helpers shared by the screens and the scene system
    /// </summary>
    static class Helper
    {
        /// <summary>
        /// Whether the pad asks to continue (A or Start held)
        /// </summary>
        public static bool GamePadContinue(GamePadState state)
        {
            return state.IsButtonDown(Buttons.A) || state.IsButtonDown(Buttons.Start);
        }

        /// <summary>
        /// Reads an XML file shipped with the game (path relative to the game's folder)
        /// </summary>
        public static T LoadXml<T>(string path, string root)
        {
            using (Stream stream = TitleContainer.OpenStream(path))
            {
                return (T)new XmlSerializer(typeof(T), root == null ? null : new XmlRootAttribute(root)).Deserialize(stream);
            }
        }
    }
}
