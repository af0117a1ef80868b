using System;
using System.IO;
using System.Windows.Forms;
using NordeMex.DebugUtilities;

namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// File dialogs that start at a given path.
    /// </summary>
    public class BrowseUtilities
    {
        /// <summary>
        /// Lets the user pick a file, starting in the folder of the given path with its file name
        /// proposed; a save dialog when save is set, else an open dialog. Returns the picked path,
        /// or an empty string when the user cancels.
        /// </summary>
        public static string BrowseForFilePath(string path, string filter, bool save, bool checkFileExists)
        {
            try
            {
                using (FileDialog dialog = save ? (FileDialog)new SaveFileDialog() : new OpenFileDialog())
                {
                    dialog.Filter = filter;
                    dialog.CheckFileExists = checkFileExists;
                    if (!string.IsNullOrWhiteSpace(path))
                    {
                        string folder = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
                        if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                        {
                            dialog.InitialDirectory = folder;
                        }
                        if (!Directory.Exists(path))
                        {
                            dialog.FileName = Path.GetFileName(path);
                        }
                    }
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        return dialog.FileName;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" BrowseForFilePath(string path, string filter, bool save, bool checkFileExists)  ", ex);
            }
            return string.Empty;
        }
    }
}
