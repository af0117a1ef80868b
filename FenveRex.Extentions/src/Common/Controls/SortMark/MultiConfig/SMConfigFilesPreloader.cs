using System.IO;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.ConfigurationFiles;
using FenveRex.Extentions.Common.Controls.SortMark.Config;

namespace FenveRex.Extentions.Common.Controls.SortMark.MultiConfig
{
    /// <summary>
    /// Copies the presets shipped in the library (SortMark\&lt;category&gt;\*.xml) to the user's
    /// folder of the category. A preset is copied once (its ConfigurationUID is recorded), so one
    /// the user deleted or changed stays so.
    /// </summary>
    public class SMConfigFilesPreloader
    {
        private const string FolderName = "SortMark";
        private readonly string _sourceDirectory;

        /// <summary>
        /// The user's presets folder; each category has its own folder in it.
        /// </summary>
        public string DestinationDirectory { get; private set; }

        public SMConfigFilesPreloader(string defaultConfigurationPath, string applicationDataFolder)
        {
            _sourceDirectory = Path.Combine(defaultConfigurationPath ?? "", FolderName);
            DestinationDirectory = Path.Combine(applicationDataFolder, FolderName);
        }

        public void LoadNeededFilesToDestination(BuiltInCategory category)
        {
            string source = Path.Combine(_sourceDirectory, category.ToString());
            string destination = Path.Combine(DestinationDirectory, category.ToString());
            Directory.CreateDirectory(destination);
            if (!Directory.Exists(source))
            {
                return;
            }
            ExistingConfigurationsInDir copied = ExistingConfigurationsInDir.GetFromDirectory(destination);
            foreach (DeserializedObjectFromFile<SMConfig> file in new SerializedTypeProvider(source).GetObjectsAndFileInfoFromPath<SMConfig>())
            {
                string target = Path.Combine(destination, file.FileInformation.Name);
                if (copied.ConfigurationsGUIDS.Contains(file.Item.ConfigurationUID) || File.Exists(target))
                {
                    continue;
                }
                File.Copy(file.FileInformation.FullName, target);
                copied.ConfigurationsGUIDS.Add(file.Item.ConfigurationUID);
            }
            copied.Pesist(destination);
        }
    }
}
