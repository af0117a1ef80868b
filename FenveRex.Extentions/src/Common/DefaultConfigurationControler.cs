/*
 * Finds the default configuration XML in a subfolder of the library location, preferring a
 * category-specific file when one exists. SetDefault copies that file over the application-data
 * file named after the serialization name and then raises ExternalEventHandler.
 * SetDefaultFilterSelected depends on that copy being done first, because it reads the result back
 * through the filter. The other methods read the same default file or list its folder.
 * SetCategoryData must be called before any of them for the category file to be chosen.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using FenveRex.Extentions.Common.Controls.DataSerializations;
using FenveRex.Extentions.Common.Interfaces;
using FenveRex.Extentions.Utilities;

using NordeMex.DebugUtilities;
using NordeMex.Utilities;

namespace FenveRex.Extentions.Common
{
    public class DefaultConfigurationControler : IDefaultConfigurationControler
    {
        /// <summary>
        /// Subfolder name joined to the library location to form the folder holding the default
        /// files.
        /// </summary>
        private string _folder;
        private IMulticonfigurationController _multiconfigurationController;
        // The category the defaults are read for (SetCategoryData); -1 for none.
        private int _categoryId = -1;

        public DefaultConfigurationControler(IMulticonfigurationController multiconfigurationController, string folder)
        {
            _multiconfigurationController = multiconfigurationController;
            _folder = folder;
        }
        /// <summary>
        /// Overwrites the stored settings with the library default. For serialization name
        /// "Browser" the target is the application-data path of "Browser.xml".
        /// </summary>
        public void SetDefault()
        {
            string libLocation = _multiconfigurationController.GetLibraryLocation();
            string serializationName = _multiconfigurationController.GetSerializationName();

            string defaultFileInLib = GetDefaultFile(libLocation);

            string loadFilePath = ApplicationData.GetFilePath(serializationName + ".xml");
            InputOutputUtilities.CopyFile(defaultFileInLib, loadFilePath);
            // Waits 400 ms after the copy before listeners are notified.
            Thread.Sleep(400);

            if (_externalEventHandler != null)
            {
                // Listeners receive null as the EventArgs.
                _externalEventHandler(this, null);
            }

        }

        /// <summary>
        /// The browser's columns when none are stored: the fields chosen in the library's Default.xml,
        /// each added to the filter in the group of the selected parameters.
        /// </summary>
        public void SetDefaultSelectedParameters(Group groupingSelectedParameters, ref ElementFilter elementFilter)
        {
            string defaultFileInLib = GetDefaultFile(_multiconfigurationController.GetLibraryLocation());
            ElementFilterSelected defaultSelected = ElementFilterSelected.DeserializeXml(defaultFileInLib);
            // The filter is left unchanged when the file yields no object or no field list.
            // elementFilter.Fields itself must already exist.
            if (defaultSelected == null || defaultSelected.Fields == null)
                return;
            foreach (string name in defaultSelected.Fields)
            {
                Field field = new Field();
                field.Name = name;
                // Each field belongs only to the selected-parameters group, whatever groups it had
                // in the default file.
                field.GroupCollection = new System.Collections.Generic.List<string> { groupingSelectedParameters.Name };
                elementFilter.Fields.Add(field);
            }
        }

        /// <summary>
        /// Points the defaults at one category: its own Default_[category id].xml in the library
        /// folder when there is one, else the folder's Default.xml.
        /// </summary>
        public void SetCategoryData(int categoryId)
        {
            _categoryId = categoryId;
        }

        /// <summary>
        /// Example: with library "L", folder "F" and category 12, the result is L\F\Default_12.xml
        /// if that file exists, else L\F\Default.xml. When the category is -1, Default.xml is used
        /// without checking for a category file.
        /// </summary>
        private string GetDefaultFile(string libLocation)
        {
            string folder = Path.Combine(libLocation, _folder);
            string categoryFile = Path.Combine(folder, "Default_" + _categoryId + ".xml");
            return _categoryId != -1 && File.Exists(categoryFile) ? categoryFile : Path.Combine(folder, "Default.xml");
        }

        /// <summary>
        /// The grouping when none is stored: the library's Default.xml restored (SetDefault) and read
        /// back through the filter.
        /// </summary>
        public void SetDefaultFilterSelected(ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            // The copy must finish first, since DeserializeSelected reads the settings that the
            // copy replaces.
            SetDefault();
            filterSelected = filter.DeserializeSelected();
        }

        /// <summary>
        /// Appends one row per file in the default folder, in the order Directory.GetFiles returns
        /// them. Each row holds the name without extension, the full path, null and true.
        /// </summary>
        public void AddDefaultConfigurations(ref DataTable dt)
        {
            try
            {
                string libLocation = _multiconfigurationController.GetLibraryLocation();
                // Every file in the folder is listed, not only XML files, and subfolders are not
                // searched.
                string[] files = Directory.GetFiles(Path.Combine(libLocation, _folder));

                var defaultConfigurations = from file in files
                                            let fileName = Path.GetFileNameWithoutExtension(file)
                                            let nameParts = fileName.Split('_')
                                            let prefix = nameParts.Length > 0 ? nameParts[0] : ""
                                            select new { FullName = fileName, FilePath = file };

                foreach (var item in defaultConfigurations)
                {
                    dt.Rows.Add(new object[4]
                    {
                        item.FullName,
                        item.FilePath,
                        null,
                        true
                    });
                }
            }
            catch (Exception ex)
            {
                // A missing folder or any other failure is only logged. Rows added before the
                // failure stay in the table.
                DebugUtils.WriteLine(" AddDefaultConfigurations(ref DataTable dt)  ", ex);
            }
        }

        #region "Event"

        private event EventHandler _externalEventHandler;
        /// <summary>
        /// Explicit interface implementation: callers can subscribe only through
        /// IDefaultConfigurationControler, while SetDefault raises the private backing event.
        /// </summary>
        event EventHandler IDefaultConfigurationControler.ExternalEventHandler
        {
            add
            {
                _externalEventHandler += value;
            }
            remove
            {
                _externalEventHandler -= value;
            }
        }
        #endregion
    }
}
