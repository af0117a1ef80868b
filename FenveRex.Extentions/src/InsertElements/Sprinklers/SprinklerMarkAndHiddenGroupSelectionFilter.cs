/*
 * Joins the sprinkler virtual grid filter and the imported HiddenGroupElementSelectionFilter in a
 * LogicalAndSelectionFilter, so an element or reference has to pass both to be allowed. Both
 * interface methods hand their input to that combined filter.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using static NordeMex.ElementUtils.SelectionFilter;
using FenveRex.Extentions.InsertElements.VirtualGrid;

namespace FenveRex.Extentions.InsertElements.Sprinklers
{
    public class SprinklerMarkAndHiddenGroupSelectionFilter : ISelectionFilter
    {
        LogicalAndSelectionFilter filter;
        public bool AllowElement(Element elem)
        {
            return filter.AllowElement(elem);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return filter.AllowReference(reference, position);
        }

        public SprinklerMarkAndHiddenGroupSelectionFilter()
        {

            // The combined filter is built once here, so every later call reuses the same two
            // filters.
            List<ISelectionFilter> filters = new List<ISelectionFilter>();
            filters.Add(new SprinklerVirtualGridElementSelectionFilter());
            filters.Add(new HiddenGroupElementSelectionFilter());
            filter = new LogicalAndSelectionFilter(filters);
        }
    }
}
