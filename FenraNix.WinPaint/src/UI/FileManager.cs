/*
 * Wraps the open-file and save-file dialogs, returning true only when the user confirms and
 * passing the chosen path back through the ref argument. Both methods share the static
 * m_lastDirectory, so a confirmed choice in either one sets the starting folder for the next open
 * dialog.
 */
using System.IO;
using System.Windows.Forms;

namespace FenraNix.UI
{
    internal static class FileManager
    {
        /// <summary>
        /// Starts at the application folder and is overwritten with the folder of every confirmed
        /// selection.
        /// </summary>
        public static string m_lastDirectory = Application.StartupPath;

        public static bool SelectFile(ref string file, string filter, string title)
        {
            var dialog = new OpenFileDialog
            {
                Title = title,
                CheckFileExists = true,
                CheckPathExists = true,
                Filter = filter,
                Multiselect = false,
                InitialDirectory = m_lastDirectory,
                FileName = file,
            };

            var result = dialog.ShowDialog() == DialogResult.OK;

            if (result)
            {
                // The ref argument is changed only on confirmation, so a cancelled dialog leaves
                // the caller's value as it was.
                file = dialog.FileName;
                m_lastDirectory = Path.GetDirectoryName(file);
            }

            dialog.Dispose();
            return result;
        }
        public static bool SelectNewFile(ref string file, string filter, string title)
        {
            var dialog = new SaveFileDialog
            {
                Title = title,
                Filter = filter,
                InitialDirectory = !string.IsNullOrEmpty(file) ? Path.GetDirectoryName(file) : m_lastDirectory,
                FileName = Path.GetFileName(file),
            };

            var result = dialog.ShowDialog() == DialogResult.OK;

            if (result)
            {
                file = dialog.FileName;
                m_lastDirectory = Path.GetDirectoryName(file);
            }

            dialog.Dispose();
            return result;
        }

    }
}
