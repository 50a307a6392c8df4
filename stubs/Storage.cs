// Stand-in for XNA 3.1's Storage API (the console's storage devices and their containers), which no
// package serves here. A container is a real folder, DungeonAdventure/<container name>, under the
// user's local data folder ($XDG_DATA_HOME, else ~/.local/share, on Linux; a test can point
// XDG_DATA_HOME elsewhere). The game opens the files in it with System.IO.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// The one storage device: the local disk. It is always connected.
    /// </summary>
    public class StorageDevice
    {
        internal StorageDevice()
        {
        }

        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// Opens the container of that name, creating its folder if needed.
        /// </summary>
        public StorageContainer OpenContainer(string titleName)
        {
            if (string.IsNullOrEmpty(titleName))
                throw new ArgumentNullException("titleName");
            return new StorageContainer(titleName);
        }
    }

    /// <summary>
    /// A named folder for save data.
    /// </summary>
    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string titleName)
        {
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                titleName = titleName.Replace(c, '_');
            string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.DoNotVerify);
            if (string.IsNullOrEmpty(root))
                root = System.IO.Path.GetTempPath();
            Path = System.IO.Path.Combine(root, "DungeonAdventure", titleName);
            Directory.CreateDirectory(Path);
        }

        /// <summary>The container's folder.</summary>
        public string Path { get; private set; }

        /// <summary>Closes the container. Nothing is held open, so calling it again is harmless.</summary>
        public void Dispose()
        {
        }
    }
}
