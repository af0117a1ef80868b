using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using FenveRex.Extentions.InsertElements.Grouping;

namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// Implements IGroupingManager for virtual-grid layouts; holds no state, so instances are
    /// interchangeable.
    /// </summary>
    public class VirtualGridGroupingManager : Grouping.IGroupingManager
    {
        /// <summary>
        /// Return all elements within the same group
        /// </summary>
        /// <param name="space">Space the virtual grid is in</param>
        /// <param name="groupID">The id of the group</param>
        /// <returns>List of FamilyInstances</returns>
        public List<FamilyInstance> GetGroupElementsVG(Space space, string groupID)
        {
            // All lookup logic lives in RvtGroup, so its handling of an unknown groupID or empty
            // space applies here unchanged.
            return RvtGroup.GetGroupElementsVG(space, groupID);
        }
    }
}
