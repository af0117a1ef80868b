/*
 * Keeps the sort mark presets of one category in a list and in a folder of XML files. The
 * constructor fixes the folder, and ReLoad rebuilds the list from it with the unsaved entry first.
 * Save, Delete, Rename and New change files, while the default preset's name is read and stored
 * through DefaultConfigurationNameProvider for the same folder. Only ReLoad rebuilds the list, so
 * a preset made by New, or a file removed by Delete, shows in Configurations only after the next
 * ReLoad.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.ConfigurationFiles;
using FenveRex.Extentions.Common.Controls.SortMark.Config;
using FenveRex.Extentions.Utilities;
using Tallenex.Mui;

namespace FenveRex.Extentions.Common.Controls.SortMark.MultiConfig
{
    /// <summary>
    /// The sort mark presets of one category: one XML file each in the category's folder, with the
    /// default preset's name beside them. The list starts with an unsaved entry ("please select
    /// configuration") that holds fresh settings. Every preset numbers the given parameter.
    /// </summary>
    public class SMConfigRepository : IConfigurationFilesRepository<SMConfig>
    {
        private readonly string _directory;
        private readonly Category _category;
        private readonly string _parameterName;
        /// <summary>
        /// Empty until ReLoad runs, so GetDefaultConfig returns null before then.
        /// </summary>
        private List<DeserializedObjectFromFile<SMConfig>> _configurations = new List<DeserializedObjectFromFile<SMConfig>>();

        public SMConfigRepository(string directory, Category category, string parameterName)
        {
            // The folder is named after the category's BuiltInCategory member, e.g. the walls
            // category gives <directory>\OST_Walls; an id that matches no member gives its number
            // as the name.
            _directory = Path.Combine(directory, ((BuiltInCategory)category.Id.IntegerValue).ToString());
            _category = category;
            _parameterName = parameterName;
        }

        public IEnumerable<DeserializedObjectFromFile<SMConfig>> Configurations
        {
            get { return _configurations; }
        }

        public void ReLoad()
        {
            _configurations = new SerializedTypeProvider(_directory).GetObjectsAndFileInfoFromPath<SMConfig>();
            foreach (DeserializedObjectFromFile<SMConfig> configuration in _configurations)
            {
                // Every preset takes this repository's parameter name, whatever name its file
                // stored.
                configuration.Item.ParameterName = _parameterName;
            }
            var placeholder = new SMConfig(_category, _parameterName) { ConfigurationName = Localization.GetString("globalCaptionPleaseSelectConfiguration") };
            // The unsaved entry sits at index 0, so GetDefaultConfig falls back to it when no
            // saved preset has the default name.
            _configurations.Insert(0, new DeserializedObjectFromFile<SMConfig>(placeholder, ""));
        }

        /// <summary>
        /// Writes the preset to its file; the unsaved entry has none and is not written.
        /// </summary>
        public void Save(DeserializedObjectFromFile<SMConfig> item)
        {
            if (item.FileInformation == null)
            {
                return;
            }
            ApplicationData.SerializeXmlWithPath(item.Item, item.FileInformation.FullName);
        }

        public void Delete(DeserializedObjectFromFile<SMConfig> item)
        {
            // Only the file goes; the entry stays in Configurations until the next ReLoad.
            if (item.FileInformation != null && item.FileInformation.Exists)
            {
                item.FileInformation.Delete();
            }
        }

        public void Rename(DeserializedObjectFromFile<SMConfig> item, string newName)
        {
            string path = GetPath(newName);
            // Nothing happens when the entry has no file or a file with the new name already
            // exists, so an existing preset is never overwritten and the caller sees the name
            // unchanged.
            if (item.FileInformation == null || File.Exists(path))
            {
                return;
            }
            // The old file is deleted before the new one is written; the entry then points at the
            // new path, so later Save calls write there.
            item.FileInformation.Delete();
            item.Item.ConfigurationName = newName;
            ApplicationData.SerializeXmlWithPath(item.Item, path);
            item.FileInformation = new FileInfo(path);
        }

        /// <summary>
        /// A copy of itemFrom saved under the new name; null when a preset of that name exists.
        /// </summary>
        public DeserializedObjectFromFile<SMConfig> New(DeserializedObjectFromFile<SMConfig> itemFrom, string configurationName)
        {
            string path = GetPath(configurationName);
            if (File.Exists(path))
            {
                return null;
            }
            Directory.CreateDirectory(_directory);
            // Writing itemFrom to a temporary file and reading it back gives a separate object, so
            // setting the name, UID and parameter below leaves the source preset untouched.
            string temporary = Path.GetTempFileName();
            ApplicationData.SerializeXmlWithPath(itemFrom.Item, temporary);
            var copy = (SMConfig)NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(typeof(SMConfig), temporary);
            File.Delete(temporary);
            copy.ConfigurationName = configurationName;
            copy.ConfigurationUID = System.Guid.NewGuid().ToString();
            copy.ParameterName = _parameterName;
            ApplicationData.SerializeXmlWithPath(copy, path);
            return new DeserializedObjectFromFile<SMConfig>(copy, path);
        }

        /// <summary>
        /// The preset named as the category's default; else the first entry.
        /// </summary>
        public DeserializedObjectFromFile<SMConfig> GetDefaultConfig()
        {
            string name = DefaultConfigurationNameProvider.GetDefaultConfigInfo(_directory).ConfigurationName;
            // Only entries with a file match, so the unsaved entry never counts as the default
            // even when its caption equals the stored name.
            return _configurations.FirstOrDefault(c => c.FileInformation != null && c.Item.ConfigurationName == name) ?? _configurations.FirstOrDefault();
        }

        public void SetDefaultConfig(DeserializedObjectFromFile<SMConfig> item)
        {
            Directory.CreateDirectory(_directory);
            DefaultConfigurationNameProvider provider = DefaultConfigurationNameProvider.GetDefaultConfigInfo(_directory);
            provider.ConfigurationName = item.Item.ConfigurationName;
            provider.Persist();
        }

        private string GetPath(string configurationName)
        {
            return Path.Combine(_directory, configurationName + ".xml");
        }
    }
}
