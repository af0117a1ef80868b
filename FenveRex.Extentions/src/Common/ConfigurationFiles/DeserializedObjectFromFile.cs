/*
 * Pairs an object read from a file with a FileInfo for that file, so callers get the loaded data
 * together with the file's details.
 */
using System.IO;

namespace FenveRex.Extentions.Common.ConfigurationFiles
{
    public class DeserializedObjectFromFile<T>
    {
        #region declarations
        private string path;
        private T item;
        private FileInfo fileInformation;
        #endregion

        #region properties
        public T Item
        {
            get
            {
                return item;
            }
            set
            {
                item = value;
            }
        }

        public FileInfo FileInformation
        {
            get
            {
                return fileInformation;
            }
            set
            {
                fileInformation = value;
            }
        }
        #endregion

        public DeserializedObjectFromFile(T item, string fullPath)
        {
            this.item = item;
            this.path = fullPath;

            // FileInformation stays null when the file does not exist or when building the
            // FileInfo throws; the object itself is stored either way.
            if (File.Exists(fullPath))
            {
                try
                {
                    fileInformation = new FileInfo(fullPath);
                }
                catch
                {}
            }
        }
    }
}
