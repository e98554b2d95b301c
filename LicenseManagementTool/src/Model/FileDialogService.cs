/*
 * Puts WPF's save and open file dialogs and a warning message box behind IFileDialogService. Both
 * dialogs go through one helper, which returns whether a file was chosen and hands back the
 * dialog's file name.
 */
using System.Windows;
using Microsoft.Win32;

namespace LicenseManagementTool.Model
{
    public interface IFileDialogService
    {
        bool OpenSaveFileDialog(string defaultFileName, out string path);

        bool OpenOpenFileDialog(string defaultFileName, out string path);

        void WarningInfo(string message, string caption);
    }

    /// <summary>
    /// WPF's file dialogs and message box.
    /// </summary>
    public sealed class FileDialogService : IFileDialogService
    {
        public bool OpenSaveFileDialog(string defaultFileName, out string path)
        {
            return Show(new SaveFileDialog { FileName = defaultFileName }, out path);
        }

        public bool OpenOpenFileDialog(string defaultFileName, out string path)
        {
            return Show(new OpenFileDialog { FileName = defaultFileName }, out path);
        }

        public void WarningInfo(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// ShowDialog returns a nullable bool, and only true counts as chosen; false and null give
        /// false.
        /// </summary>
        private static bool Show(FileDialog dialog, out string path)
        {
            bool chosen = dialog.ShowDialog() == true;
            // The path is filled even when nothing was chosen, so callers must check the result
            // before using it.
            path = dialog.FileName;
            return chosen;
        }
    }
}
