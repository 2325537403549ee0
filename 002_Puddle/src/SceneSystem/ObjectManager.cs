#region Using Statements
using System.Collections.Generic;
#endregion

namespace Puddle.SceneSystem
{
    /// <summary>
    /// The object library: scene objects by name (a game service)
    /// </summary>
    public class ObjectManager
    {
        private Dictionary<string, SceneObject> objects = new Dictionary<string, SceneObject>();

        public SceneObject this[string id]
        {
            get { return objects[id]; }
        }

        public void Add(string id, SceneObject sceneObject)
        {
            objects[id] = sceneObject;
        }

        /// <summary>
        /// Reads a library file: an Objects element holding SceneObjects named by their ID attribute
        /// </summary>
        public static ObjectManager LoadFromFile(string path)
        {
            ObjectManager manager = new ObjectManager();
            foreach (SceneObject sceneObject in Helper.LoadXml<List<SceneObject>>(path, "Objects"))
                manager.Add(sceneObject.ID, sceneObject);
            return manager;
        }
    }
}
