using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace FenveRex.Extentions.InsertElements.Grouping
{
    /// <summary>
    /// Finds the members of a group in a space (VirtualGridGroupingManager: the virtual grid's).
    /// </summary>
    public interface IGroupingManager
    {
        List<FamilyInstance> GetGroupElementsVG(Space space, string groupID);
    }
}
