using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Forms
{
    /// <summary>
    /// The category browser's controller: it follows the type chosen in the browser's list (the form registers
    /// itemSelected on the list's selection change) and keeps the naming of new types (ntn) that the browser's
    /// type-name configuration returns. The replace commands' members join with their callers.
    /// </summary>
    public class CategoryBrowserController
    {
        public NewTypeNaming ntn;

        /// <summary>The types chosen in the browser's list (each item's Tag holds a type's id).</summary>
        public List<ElementId> SelectedTypeIds = new List<ElementId>();

        public void itemSelected(object sender, EventArgs e)
        {
            SelectedTypeIds.Clear();
            ListView lv = sender as ListView;
            if (lv == null)
                return;
            foreach (ListViewItem li in lv.SelectedItems)
            {
                if (li.Tag is ElementId)
                    SelectedTypeIds.Add((ElementId)li.Tag);
            }
        }
    }
}
