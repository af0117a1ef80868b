/*
 * Keeps a list of GUID strings for a directory, stored in a file named by FileName inside that
 * directory. GetFromDirectory reads the file and Pesist writes it, both through the
 * ApplicationData XML helpers, so the .txt file holds XML.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;


namespace FenveRex.Extentions.Common.ConfigurationFiles
{
    public class ExistingConfigurationsInDir
    {
        public static string FileName = "_CopiedConfigs.txt";
        
        #region Properties

        public List<string> ConfigurationsGUIDS
        {
            get { return _configurationsGUIDS; }
            set { _configurationsGUIDS = value; }
        }
        private List<string> _configurationsGUIDS = new List<string>();

        #endregion

        public ExistingConfigurationsInDir()
        { }

        public static ExistingConfigurationsInDir GetFromDirectory(string fullPathToDirectory)
        {
            try
            {
                String configurationFile = System.IO.Path.Combine(fullPathToDirectory, FileName);

                // A missing file, a failed read or a null result all give a new instance with an
                // empty list, so callers never receive null.
                if (File.Exists(configurationFile))
                {
                    ExistingConfigurationsInDir newObj = FenveRex.Extentions.Utilities.ApplicationData.DeserializeXmlFromPath(typeof(ExistingConfigurationsInDir), configurationFile) as ExistingConfigurationsInDir;

                    if (newObj != null)
                    {
                        return newObj;
                    }

                }
            }
            catch
            { }

            return new ExistingConfigurationsInDir();
        }

        /// <summary>
        /// Overwrites the file in the given directory. Errors are swallowed, so the caller gets no
        /// sign that a write failed.
        /// </summary>
        public void Pesist(string fullPathToDirectory)
        {
            try
            {
                string configurationFile = System.IO.Path.Combine(fullPathToDirectory, FileName);

                FenveRex.Extentions.Utilities.ApplicationData.SerializeXmlWithPath(this, configurationFile);
            }
            catch
            { }
        }
    }
}
