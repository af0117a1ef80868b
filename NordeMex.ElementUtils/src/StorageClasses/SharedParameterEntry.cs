/*
 * Holds the values describing one shared parameter entry: group id, GUID, name, format options
 * name, data category and visibility.
 */
using System;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using NordeMex.DebugUtilities;
using NordeMex.Global;

namespace NordeMex.ElementUtils.StorageClasses
{
    public class SharedParameterEntry
    {
        /// <summary>
        /// The defaults give an empty GUID and name, group 0, and 1 for both data category and
        /// visibility.
        /// </summary>
        public int GroupId = 0;
        public Guid Guid = Guid.Empty;
        public string Name = string.Empty;
        public string FormatOptionsName = string.Empty;
        public int DATACATEGORY = 1;
        public int Visible = 1;

        public SharedParameterEntry() { }

        /// <summary>
        /// Arguments come in a different order from the fields: dataCategory is fourth, groupId
        /// fifth and visible last.
        /// </summary>
        public SharedParameterEntry(Guid guid, string name, string formatOptionsName, int dataCategory, int groupId, int visible)
        {
            Guid = guid;
            Name = name;
            FormatOptionsName = formatOptionsName;
            DATACATEGORY = dataCategory;
            GroupId = groupId;
            Visible = visible;
        }
    }
}
