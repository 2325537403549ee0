// Replacement for XNA's Xbox storage device over the file system: a container is a folder in the user's
// data directory ($XDG_DATA_HOME, else ~/.local/share), created on demand.
#region Using Statements
using System;
using System.IO;
#endregion

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected
        {
            get { return true; }
        }

        public StorageContainer OpenContainer(string lName)
        {
            string lRoot = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            if (string.IsNullOrEmpty(lRoot))
            {
                lRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
            }
            return new StorageContainer(Directory.CreateDirectory(Path.Combine(lRoot, lName)).FullName);
        }
    }
}
