// Replacement for XNA's storage container: a folder on disk (see StorageDevice).
#region Using Statements
using System;
#endregion

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string lPath)
        {
            Path = lPath;
        }

        // The program's folder, where its content lies.
        public static string TitleLocation
        {
            get { return AppContext.BaseDirectory; }
        }

        public string Path { get; }

        public void Dispose()
        {
        }
    }
}
