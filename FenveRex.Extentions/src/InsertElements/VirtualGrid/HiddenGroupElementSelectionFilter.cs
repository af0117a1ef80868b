using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using FenveRex.Extentions.InsertElements.Grouping;

namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// Accepts family instances of any category that belong to a hidden group: a virtual grid
    /// (GroupID) or a grouping (GroupName), as the diffuser and sprinkler filters do for their
    /// categories.
    /// </summary>
    public class HiddenGroupElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            FamilyInstance fi = element as FamilyInstance;
            if (fi == null)
                return false;
            try
            {
                return RvtGroup.IsElementBelongingToAnyGroup(fi);
            }
            catch
            {
            }
            return false;
        }

        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }
}
