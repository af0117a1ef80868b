/*
 * Holds the name of a default configuration and stores it as an XML file, named by the static
 * FileName, inside a given directory. GetDefaultConfigInfo loads it or falls back to a new empty
 * instance, and Persist writes it back to the path the instance was created or loaded with.
 */
using System.Windows.Forms;
using System.IO;

namespace FenveRex.Extentions.Common.ConfigurationFiles
{
    public class DefaultConfigurationNameProvider
    {
        private string _fullPath;
        /// <summary>
        /// This field is static and settable, so a change affects the paths that every later
        /// constructor call and GetDefaultConfigInfo build.
        /// </summary>
        private static string _fileName = "_Default_Configuration.xml";
        public static string FileName
        {
            get { return DefaultConfigurationNameProvider._fileName; }
            set { DefaultConfigurationNameProvider._fileName = value; }
        }
        
        #region properties
        public string ConfigurationName
        {
            get { return _ConfigurationName; }
            set { _ConfigurationName = value; }
        }
        private string _ConfigurationName = "";
        #endregion
        public DefaultConfigurationNameProvider() { }
        

        public DefaultConfigurationNameProvider(string path)
        {
            _fullPath = System.IO.Path.Combine(path, DefaultConfigurationNameProvider._fileName);
        }

        public void Persist()
        {
            try
            {
                FenveRex.Extentions.Utilities.ApplicationData.SerializeXmlWithPath(this, _fullPath);
            }
            catch
            {                
            }
        }

        public static DefaultConfigurationNameProvider GetDefaultConfigInfo(string path)
        {
            try
            {
                string fullPath = System.IO.Path.Combine(path, DefaultConfigurationNameProvider._fileName);
                DefaultConfigurationNameProvider newObj = FenveRex.Extentions.Utilities.ApplicationData.DeserializeXmlFromPath(typeof(DefaultConfigurationNameProvider), fullPath) as DefaultConfigurationNameProvider;

                if (newObj != null)
                {
                    // The file location is set on the loaded object so that a later Persist
                    // rewrites the same file.
                    newObj._fullPath = fullPath;
                    return newObj;
                }
            }
            catch { }

            // A missing, unreadable or wrongly typed file yields a fresh instance with an empty
            // name that still points at the file for Persist.
            return new DefaultConfigurationNameProvider(path);
        }
    }
}
