/*
 * Opens a single-file picker and returns the chosen path. It keeps the folder of each accepted
 * file in shared static state so the next dialog starts there. The parameterless overload uses no
 * filter and a fixed title, and yields null on cancel.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace VPhone.Framework
{
    public static class AllarenFilesUIManager
    {
        #region Fields

        private static string s_lastDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        #endregion

        #region IO dialogs

        public static string ShowSelectLocalFileDialog()
        {
            string file = null;
            if (!ShowSelectLocalFileDialog(ref file, null, "Wybór pliku"))
                return null;

            return file;
        }
        public static bool ShowSelectLocalFileDialog(ref string file, string filter, string title = null)
        {
            var dlg = new OpenFileDialog
            {
                Title = title,
                CheckFileExists = true,
                CheckPathExists = true,
                Filter = filter,
                Multiselect = false
            };

            var fileExists = file != null && File.Exists(file);

            // The start folder is the path itself if it is a directory, else the folder of an
            // existing file, else the remembered folder.
            var dir = file != null && Directory.Exists(file) ? file : fileExists ? Path.GetDirectoryName(file) : s_lastDirectory;
            if (Directory.Exists(dir))
                dlg.InitialDirectory = dir;

            // A path that is not empty and not an existing directory still prefills the name box,
            // even when no such file exists.
            if (fileExists || (!string.IsNullOrEmpty(file) && !Directory.Exists(file)))
                dlg.FileName = Path.GetFileName(file);

            var result = dlg.ShowDialog() == DialogResult.OK;
            if (result)
            {
                file = dlg.FileName;
                s_lastDirectory = Path.GetDirectoryName(file);
            }
            return result;

        }
        #endregion
    }
}
