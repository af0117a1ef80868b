/*
 * Moves the elements of a group bound to a virtual grid onto that grid's current coordinates.
 * CheckBinding reads the grid's coordinate array and collects the bound group's family instances
 * in the manager's space. It reconciles those instances against the group ids stored in project
 * info, works out each element's XY slot, updates the slots against the coordinates and moves the
 * elements onto the points. Reconciling deletes instances whose ids are not stored, and deletes by
 * id any stored id that no instance matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.ElementUtils;
using NordeMex.DebugUtilities;
using FenveRex.Extentions.InsertElements.Grouping;
using Autodesk.Revit.DB.Mechanical;
using NordeMex.MepUtils;
using FenveRex.Extentions.InsertElements.VirtualGrid;
using NordeMex.GlobalConstants;
using System.Windows.Forms;
using NordeMex.Geometry;

namespace FenveRex.Extentions.InsertElements
{
    public class DefaultBindingController : IVirtualGridBindingController
    {
        /// <summary>
        /// Returns the repositioned elements, or null when no group elements remain or when any
        /// step throws; exceptions are only logged.
        /// </summary>
        public List<InsertedElement> CheckBinding(IVirtualGridManager vgManger)
        {
            try
            {
                XYZ[,] coords = vgManger.GetCoords();
                List<FamilyInstance> vgGroupElements = RvtGroup.GetGroupElements(vgManger.Space, vgManger.Binding.BindsToGroup);
                GroupProjectInfoPersistence groupInfo = GroupProjectInfoPersistence.Init(vgManger.Doc, true);
                List<int> groupIDs = groupInfo.GetGroupIds(vgManger.Binding.BindsToGroup);
                vgGroupElements = SynchronizeBindedGroupElementsFromProjectInfo(vgGroupElements, groupIDs);
                List<InsertedElement> vgGroupInfos = RvtGroup.GetGroupElementsXY(vgGroupElements);
                if (vgGroupInfos.Count > 0)
                {
                    FamilyInstance vgGroupFirstElement = vgGroupInfos[0].Fi;
                    Level vgGroupLevel = LevelUtils.GetLevel(vgGroupFirstElement);
                    // The first element and its level serve as the reference for the update; the
                    // first element is passed by ref, so the call can reassign it.
                    vgGroupInfos = RvtGroup.UpdateGroupElementsXYAuto(vgManger.InsertManager, ref vgGroupFirstElement, vgGroupInfos, vgManger.RealSubComponentCount, coords, vgManger.Doc, vgManger.VGridID, vgGroupLevel, false, true, true, vgManger);
                    PlacementGridUtilities.MoveXYElementsToPoints(vgGroupInfos, coords);
                    return vgGroupInfos;
                }
            }
            catch (Exception e1)
            {
                DebugUtils.WriteLine("public void CheckBinding(GroupToGroupBinding groupToGroupBinding)", e1);
            }
            return null;
        }

        /// <summary>
        /// With stored ids, keeps only the instances listed in them and deletes the rest; with null
        /// ids, the list is returned as it was.
        /// </summary>
        private List<FamilyInstance> SynchronizeBindedGroupElementsFromProjectInfo(List<FamilyInstance> vgGroupElements, List<int> groupIds)
        {
            if (groupIds != null)
            {
                List<FamilyInstance> newVgGroupElements = new List<FamilyInstance>();
                // The document is taken from the first non-null instance; when every entry is null
                // it stays null, and stored ids with no instance are left alone.
                FamilyInstance docSource = vgGroupElements.FirstOrDefault(x => x != null);
                Document doc = docSource != null ? docSource.Document : null;
                foreach (FamilyInstance fi in vgGroupElements)
                {
                    if (fi != null && groupIds.Any(x => x == fi.Id.IntegerValue))
                    {
                        newVgGroupElements.Add(fi);
                    }
                    else if (fi != null)
                    {
                        DocumentUtils.DeleteElement(fi.Document, fi);
                    }
                }
                if (doc != null)
                {

                    // Runs backward so that RemoveAt(i) only shifts entries already visited; for
                    // ids [5,7,9] with 7 unmatched, removing index 1 leaves index 0 still to
                    // check.
                    for (int i = groupIds.Count - 1; i >= 0; i--)
                    {
                        if (!vgGroupElements.Any(x => x != null && x.Id.IntegerValue == groupIds[i]))
                        {
                            ElementId eId = new ElementId(groupIds[i]);
                            // An id of -1 is the invalid element id, so it is neither deleted nor
                            // removed from the list.
                            if (eId.IntegerValue != -1)
                            {
                                DocumentUtils.DeleteElement(doc, eId);
                                groupIds.RemoveAt(i);
                            }
                        }
                    }
                }
                return newVgGroupElements;
            }
            else
            {
                return vgGroupElements;
            }
        }
    }
}
