// Stands in for EasyStorage's SaveDevice, PlayerSaveDevice and SharedSaveDevice, part of the
// EasyStorage library, which cannot be had. A device is a folder on disk:
//     <save folder>/<device>/<container>/<file>
// where the save folder is $AMG_SAVE_DIR when set, else AvatarMazeGame under the user's data
// folder ($XDG_DATA_HOME, by default ~/.local/share), and the device is "Player1" to "Player4"
// for a player's own device or "Shared" for the shared one. Files are the bytes the game
// wrote, nothing added.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public abstract class SaveDevice : GameComponent, IAsyncSaveDevice
    {
        // The environment variable that points the save folder elsewhere.
        const string SaveFolderVariable = "AMG_SAVE_DIR";

        readonly string m_DeviceName;
        string m_DeviceFolder;
        bool m_PromptPending;

        protected SaveDevice(string deviceName)
            : base(null)
        {
            m_DeviceName = deviceName;
        }

        /// <summary>
        /// Raised from Update once the device chosen by PromptForDevice is ready.
        /// </summary>
        public event EventHandler DeviceSelected;

        /// <summary>
        /// Raised from Update when the device's folder could not be made. The answer in Response
        /// says whether to try again on the next Update.
        /// </summary>
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;

        /// <summary>
        /// A folder on the local disk cannot be unplugged, so this is never raised; it is here for
        /// the game to attach to.
        /// </summary>
#pragma warning disable 0067
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
#pragma warning restore 0067

        public bool IsReady
        {
            get { return m_DeviceFolder != null; }
        }

        /// <summary>
        /// Asks for the device. It is chosen on the next Update of this component, which then
        /// raises DeviceSelected, so a handler attached right after this call still hears it.
        /// </summary>
        public void PromptForDevice()
        {
            m_PromptPending = true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!m_PromptPending)
                return;
            m_PromptPending = false;

            string folder = Path.Combine(GetSaveFolder(), m_DeviceName);
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is UnauthorizedAccessException))
                    throw;

                Console.Error.WriteLine("[EasyStorage] Cannot use the save folder " + folder + ": " + e.Message);
                SaveDeviceEventArgs args = new SaveDeviceEventArgs();
                EventHandler<SaveDeviceEventArgs> canceled = DeviceSelectorCanceled;
                if (canceled != null)
                    canceled(this, args);
                if (args.Response != SaveDeviceEventResponse.Nothing)
                    m_PromptPending = true;
                return;
            }

            m_DeviceFolder = folder;
            EventHandler selected = DeviceSelected;
            if (selected != null)
                selected(this, EventArgs.Empty);
        }

        public bool FileExists(string containerName, string fileName)
        {
            string path = GetFilePath(containerName, fileName);
            SaveWriter.WaitForSaves(path);
            return File.Exists(path);
        }

        public void Load(string containerName, string fileName, Action<Stream> loadAction)
        {
            string path = GetFilePath(containerName, fileName);
            SaveWriter.WaitForSaves(path);
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                loadAction(stream);
            }
        }

        public void SaveAsync(string containerName, string fileName, Action<Stream> saveAction)
        {
            SaveWriter.Enqueue(GetFilePath(containerName, fileName), saveAction);
        }

        /// <summary>
        /// $AMG_SAVE_DIR when set, else AvatarMazeGame in the user's data folder.
        /// </summary>
        static string GetSaveFolder()
        {
            string folder = Environment.GetEnvironmentVariable(SaveFolderVariable);
            if (!string.IsNullOrEmpty(folder))
                return Path.GetFullPath(folder);

            // $XDG_DATA_HOME, or ~/.local/share when that is not set.
            string dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(dataFolder))
                dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
            return Path.Combine(dataFolder, "AvatarMazeGame");
        }

        string GetFilePath(string containerName, string fileName)
        {
            return Path.Combine(m_DeviceFolder, containerName, fileName);
        }
    }

    /// <summary>
    /// The device of one player, kept in the folder "Player1" to "Player4".
    /// </summary>
    public class PlayerSaveDevice : SaveDevice
    {
        public PlayerSaveDevice(PlayerIndex player)
            : base("Player" + ((int)player + 1))
        {
        }
    }

    /// <summary>
    /// The device all players share, kept in the folder "Shared".
    /// </summary>
    public class SharedSaveDevice : SaveDevice
    {
        public SharedSaveDevice()
            : base("Shared")
        {
        }
    }
}
