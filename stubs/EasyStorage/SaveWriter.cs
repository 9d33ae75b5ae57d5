// Part of the EasyStorage replacement (see SaveDevice): the worker thread that writes saves.
// Saves are written one at a time in the order asked for, straight to the save file. The thread
// is a foreground thread that ends when nothing is left to write, so a save asked for just
// before the game exits is still finished.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace EasyStorage
{
    internal static class SaveWriter
    {
        class Job
        {
            public string Path;
            public Action<Stream> SaveAction;
        }

        static readonly object m_Lock = new object();
        static readonly Queue<Job> m_Jobs = new Queue<Job>();
        // The number of saves queued or being written, by file; files with none are absent.
        static readonly Dictionary<string, int> m_Pending = new Dictionary<string, int>(StringComparer.Ordinal);
        static Thread m_Worker;

        public static void Enqueue(string path, Action<Stream> saveAction)
        {
            lock (m_Lock)
            {
                m_Jobs.Enqueue(new Job { Path = path, SaveAction = saveAction });

                int count;
                m_Pending.TryGetValue(path, out count);
                m_Pending[path] = count + 1;

                if (m_Worker == null)
                {
                    m_Worker = new Thread(Run);
                    m_Worker.Name = "EasyStorage save";
                    m_Worker.IsBackground = false;
                    m_Worker.Start();
                }
            }
        }

        /// <summary>
        /// Returns once no save of the file is queued or being written.
        /// </summary>
        public static void WaitForSaves(string path)
        {
            lock (m_Lock)
            {
                while (m_Pending.ContainsKey(path))
                    Monitor.Wait(m_Lock);
            }
        }

        static void Run()
        {
            while (true)
            {
                Job job;
                lock (m_Lock)
                {
                    if (m_Jobs.Count == 0)
                    {
                        m_Worker = null;
                        return;
                    }
                    job = m_Jobs.Dequeue();
                }

                Write(job);

                lock (m_Lock)
                {
                    int count = m_Pending[job.Path] - 1;
                    if (count == 0)
                        m_Pending.Remove(job.Path);
                    else
                        m_Pending[job.Path] = count;
                    Monitor.PulseAll(m_Lock);
                }
            }
        }

        static void Write(Job job)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(job.Path));

                // The save action usually closes the stream itself; closing twice is harmless.
                using (FileStream stream = new FileStream(job.Path, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    job.SaveAction(stream);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[EasyStorage] Saving " + job.Path + " failed: " + e.Message);
            }
        }
    }
}
