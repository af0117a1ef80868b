/*
 * Loads per-category parameter descriptions from ParameterData.xml through ApplicationData and
 * puts them on grid columns as header tooltips. Edits made through UpdateParameterToolTip change
 * only the in-memory list, so they reach the file only when Serialize runs after them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Common
{
    /// <summary>
    /// The descriptions of parameters, shown as the tooltips of the grids' column headers; kept per
    /// category in the add-in's ParameterData.xml.
    /// </summary>
    public class ParameterDataManager
    {
        public const string FileName = "ParameterData.xml";

        /// <summary>
        /// One stored description. CategoryId holds a BuiltInCategory cast to int, as
        /// UpdateParameterToolTip writes it.
        /// </summary>
        public class ParameterToolTip
        {
            public int CategoryId;
            public string ParameterName;
            public string ToolTip;
        }

        public List<ParameterToolTip> ToolTips = new List<ParameterToolTip>();
        // The categories whose tooltips the grids show (all when null).
        private HashSet<int> _categoryIds;

        public static ParameterDataManager Init(UIApplication uiApp, Dictionary<int, Category> categories = null)
        {
            ParameterDataManager manager = new ParameterDataManager();
            // The as cast gives null when the read returns no list of this type, and the manager
            // then keeps its empty list.
            List<ParameterToolTip> stored = ApplicationData.DeserializeXml(typeof(List<ParameterToolTip>), FileName) as List<ParameterToolTip>;
            if (stored != null)
                manager.ToolTips = stored;
            // Only the dictionary's keys are kept. Its Category values are not used.
            if (categories != null)
                manager._categoryIds = new HashSet<int>(categories.Keys);
            return manager;
        }

        public void SetToolTips(ref DataGridView dataGridView)
        {
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                // Columns are matched by Name. When several allowed categories store the same
                // parameter name, the first stored entry wins.
                ParameterToolTip toolTip = ToolTips.FirstOrDefault(t => t.ParameterName == column.Name
                    && (_categoryIds == null || _categoryIds.Contains(t.CategoryId)));
                if (toolTip != null)
                    column.ToolTipText = toolTip.ToolTip;
            }
        }

        // Keeps a column's tooltip as the description of its parameter in the category.
        public void UpdateParameterToolTip(DataGridViewColumn column, BuiltInCategory category)
        {
            // Removing before adding keeps at most one entry per parameter name and category. An
            // empty tooltip therefore just deletes the entry.
            ToolTips.RemoveAll(t => t.ParameterName == column.Name && t.CategoryId == (int)category);
            if (!string.IsNullOrEmpty(column.ToolTipText))
                ToolTips.Add(new ParameterToolTip { CategoryId = (int)category, ParameterName = column.Name, ToolTip = column.ToolTipText });
        }

        public void Serialize()
        {
            // Writes the whole list, replacing what the file held before.
            ApplicationData.SerializeXml(ToolTips, FileName);
        }
    }
}
