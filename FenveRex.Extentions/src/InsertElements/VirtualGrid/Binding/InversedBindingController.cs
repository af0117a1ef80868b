/*
 * Brings the elements of a virtual grid bound to a group back in line with the grid's current
 * coordinates. CheckBinding reads the grid points and the bound group's elements, then reconciles
 * those elements with the group ids stored in project info. It then updates the XY elements, moves
 * them onto the points and refreshes from the first one.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using FenveRex.Extentions.InsertElements.Grouping;

namespace FenveRex.Extentions.InsertElements.VirtualGrid.Binding
{
    public class InversedBindingController : IVirtualGridBindingController
    {
        public List<InsertedElement> CheckBinding(IVirtualGridManager vgManger)
        {
            try
            {
                var points = vgManger.GetCoords();

                var vgGroupElements = RvtGroup.GetGroupElementsVG(vgManger.Space, vgManger.Binding.BindsToGroup);
                var p = Grouping.GroupProjectInfoPersistence.Init(vgManger.Doc, true);
                var groupIds = p.GetGroupIds(vgManger.Binding.BindsToGroup);
                vgGroupElements = SynchronizeBindedGroupElementsFromProjectInfo(vgGroupElements, groupIds);

                var fis = vgManger.GetGroupElementsXY(vgGroupElements);

                // With no XY elements, or after a logged exception, the method returns null rather
                // than an empty list.
                if (fis.Count > 0)
                {
                    var firstFi = fis[0].Fi;
                    var level = LevelUtils.GetLevel(firstFi);
                    fis = RvtGroup.UpdateGroupElementsXYAuto(vgManger.InsertManager, ref firstFi, fis, vgManger.RealSubComponentCount, points, vgManger.Doc, vgManger.VGridID, level, false, false, false, vgManger, true);
                    PlacementGridUtilities.MoveXYElementsToPoints(fis, points);
                    try
                    {
                        // Refresh failures are ignored, so the elements already moved are still
                        // returned.
                        FenveRex.Extentions.InsertElements.HiddenGroup.InsertMehods.UpdateRefreshBeforModifying(vgManger.Doc, fis[0].Fi, false);
                    }
                    catch
                    { }
                    return fis;
                }
            }
            catch (System.Exception e)
            {
                DebugUtils.WriteLine("public void CheckBinding(GroupToGroupBinding groupToGroupBinding)", e);
            }

            return null;
        }

        /// <summary>
        /// With stored ids, keeps each element whose id is listed and deletes the rest. It then
        /// deletes each listed id that has no element and drops it from groupIds in place. Example:
        /// ids [5,7,9] and elements 5 and 8 give result [5], delete 8, 7 and 9, and leave groupIds
        /// as [5].
        /// </summary>
        private List<FamilyInstance> SynchronizeBindedGroupElementsFromProjectInfo(List<FamilyInstance> vgGroupElements, List<int> groupIds)
        {
            if (groupIds != null)
            {
                var result = new List<FamilyInstance>();
                // If every element is null, doc stays null and the stale-id cleanup below is
                // skipped.
                var doc = vgGroupElements.FirstOrDefault(x => x != null)?.Document;
                foreach (var fi in vgGroupElements)
                {
                    if (fi != null && groupIds.Any(x => x == fi.Id.IntegerValue))
                        result.Add(fi);
                    else if (fi != null)
                        DocumentUtils.DeleteElement(fi.Document, fi);
                }
                if (doc != null)
                {
                    // Walks backwards so that RemoveAt(i) does not shift the indices still to be
                    // visited.
                    for (int i = groupIds.Count - 1; i >= 0; i--)
                    {
                        if (!vgGroupElements.Any(x => x != null && x.Id.IntegerValue == groupIds[i]))
                        {
                            var elId = new ElementId(groupIds[i]);
                            // Skips -1, Revit's invalid element id, which then stays in groupIds.
                            if (elId.IntegerValue != -1)
                            {
                                DocumentUtils.DeleteElement(doc, elId);
                                groupIds.RemoveAt(i);
                            }
                        }
                    }
                }
                return result;
            }
            return vgGroupElements;
        }
    }
}
