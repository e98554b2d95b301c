/*
 * Gives the tool file checks, reads and writes, plus change notices for two files: the fingerprint
 * file and the license file. Each listen call disposes the watcher it replaces and builds a new
 * one on the file's folder, filtered to the file's name, so only the latest path is watched for
 * each. A path whose folder does not exist is left unwatched. Watcher events come on a thread-pool
 * thread, not the UI thread, so handlers of the two events run there.
 */
using System;
using System.IO;

namespace LicenseManagementTool.Model
{
    public interface IFileSystemService
    {
        event EventHandler FingerprintPathChanged;

        event EventHandler LicensePathChanged;

        bool Exists(string path);

        /// <summary>
        /// Whether the file's folder exists.
        /// </summary>
        bool PathExists(string path);

        bool CanWriteToFile(string path);

        string ReadAllText(string path);

        void WriteAllText(string path, string contents);

        /// <summary>
        /// FingerprintPathChanged is raised when the file at the path appears, changes or goes.
        /// </summary>
        void ListenToFingerprintPath(string path);

        void ListenToLicensePath(string path);
    }

    public sealed class FileSystemService : IFileSystemService
    {
        private FileSystemWatcher m_FingerprintWatcher;
        private FileSystemWatcher m_LicenseWatcher;

        public event EventHandler FingerprintPathChanged;

        public event EventHandler LicensePathChanged;

        public bool Exists(string path) => File.Exists(path);

        public bool PathExists(string path) => Directory.Exists(Path.GetDirectoryName(path));

        /// <summary>
        /// Opens the file for writing; a file that was not there is not left behind.
        /// </summary>
        public bool CanWriteToFile(string path)
        {
            // Checked before the probe, so the probe deletes only a file it created itself and
            // never one that was already there.
            bool existed = File.Exists(path);
            try
            {
                // OpenOrCreate with write access tests permission without truncating the contents
                // of an existing file.
                using (new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
                {
                }

                if (!existed)
                {
                    File.Delete(path);
                }

                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                return false;
            }
        }

        public string ReadAllText(string path) => File.ReadAllText(path);

        public void WriteAllText(string path, string contents) => File.WriteAllText(path, contents);

        public void ListenToFingerprintPath(string path)
        {
            m_FingerprintWatcher = Watch(m_FingerprintWatcher, path, () => FingerprintPathChanged?.Invoke(this, EventArgs.Empty));
        }

        public void ListenToLicensePath(string path)
        {
            m_LicenseWatcher = Watch(m_LicenseWatcher, path, () => LicensePathChanged?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Replaces the old watcher; no watcher where the file's folder does not exist.
        /// </summary>
        private FileSystemWatcher Watch(FileSystemWatcher old, string path, Action changed)
        {
            // The old watcher is disposed before the folder check, so a path in a missing folder
            // also ends the earlier watching.
            old?.Dispose();
            if (!PathExists(path))
            {
                return null;
            }

            var watcher = new FileSystemWatcher(Path.GetDirectoryName(path), Path.GetFileName(path));
            // Creation, change, deletion and renaming all raise the same event, without saying
            // which happened.
            watcher.Created += (s, e) => changed();
            watcher.Changed += (s, e) => changed();
            watcher.Deleted += (s, e) => changed();
            watcher.Renamed += (s, e) => changed();
            // No events are raised until this is set.
            watcher.EnableRaisingEvents = true;
            return watcher;
        }
    }
}
