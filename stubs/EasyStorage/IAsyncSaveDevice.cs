// Stands in for EasyStorage's IAsyncSaveDevice (a storage device that saves in the background),
// part of the EasyStorage library, which cannot be had. Here a device is a folder on disk; see
// SaveDevice.
using System;
using System.IO;

namespace EasyStorage
{
    public interface IAsyncSaveDevice
    {
        /// <summary>
        /// True once the device has been chosen and files can be read and written.
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        /// Whether the file is in the container, counting a save of it still being written.
        /// </summary>
        bool FileExists(string containerName, string fileName);

        /// <summary>
        /// Opens the file for reading and hands the stream to loadAction, after any save of it
        /// still being written has finished.
        /// </summary>
        void Load(string containerName, string fileName, Action<Stream> loadAction);

        /// <summary>
        /// Writes the file on a worker thread: saveAction writes the whole content to the stream
        /// it is given, and the file is replaced only once that has finished.
        /// </summary>
        void SaveAsync(string containerName, string fileName, Action<Stream> saveAction);
    }
}
