// Stand-in for Autodesk.Revit.UI.Selection.ISelectionFilter: what a pick may take; the add-in
// implements it.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);

        bool AllowReference(Reference reference, XYZ position);
    }
}
