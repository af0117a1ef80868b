/*
 * Selects, in the Revit UI, the family instances that share a hidden group with one picked element
 * and lie in the same room or space. SelectElementsWithSameHiddenGroup gets the element and finds
 * its spatial element through GetSpatialElementsInElements. It can also narrow the search to the
 * element's group ids. It then collects matches with GetAllHiddenGroupInSpatialElements and
 * selects them. Matching works per spatial element: a bounding-box collector gives candidates of
 * the given categories, and each candidate is kept only if its own spatial element has the same
 * UniqueId.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using Tallenex.Mui;
using FenveRex.Extentions.InsertElements.Grouping;
using FenveRex.Extentions.InsertElements.VirtualGrid;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.InsertElements.HiddenGroup
{
    /// <summary>
    /// Class is used to select Hidden Group elements in outher room/s.
    /// </summary>
    public class HidenGroupSelection
    {
        /// <summary>
        /// Select Elements With Same Hidden Group Id among rooms.
        /// sellectAllGroups = true - sellect all elements that have the same room parameter value, 
        /// sellectAllGroups = false - sellect all elements that belongs to the same group and have the same room parameter value  
        /// </summary> 
        public static Result SelectElementsWithSameHiddenGroup(UIDocument uiDocument, bool sellectAllGroups = false)
        {
            // When nothing is obtained the method skips everything below and still returns
            // Succeeded, not Cancelled.
            FamilyInstance groupUId = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPrompt(uiDocument.Document, new HiddenGroupElementSelectionFilter());
            if (groupUId != null)
            {
                // The single element is wrapped in a list so the list-based helpers can be reused.
                var elements = new List<FamilyInstance>();
                elements.Add(groupUId);
                var foundRooms = GetSpatialElementsInElements(uiDocument.Document, elements);
                // The selection is cleared before searching, so on the no-room path the user ends
                // with an empty selection.
                uiDocument.Selection.Elements.Clear(); 
                                if (foundRooms.Count > 0)
                {
                    List<string> uniqueGroups = null;
                    // With sellectAllGroups false the search is limited to the picked element's
                    // group ids; a null list means no group restriction at all.
                    if (!sellectAllGroups)
                    {
                        uniqueGroups = VirtualGridSubcomponent.GetUniqueGroupsFromElements(elements);
                    }
                    // Only instances of the picked element's own category are searched.
                    var foundElements = GetAllHiddenGroupInSpatialElements(foundRooms, uniqueGroups, new List<int>{groupUId.Category.Id.IntegerValue});
                    SelectionUtils.SelectElements(uiDocument, foundElements);
                } else
                {
                    //no spaces or rooms found
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceOrRoomFound"), MessageBoxIcon.Exclamation);
                    return Result.Cancelled;
                }
            }
            return Result.Succeeded;
        }

        /// <summary> Search in Spacev and Rooms for selected Hidden Groups, 
        /// if element is placed in several Spaces - all of the elements hidden groups will be selected.</summary>
        public static List<FamilyInstance> GetAllHiddenGroupInSpatialElements(List<SpatialElement> foundSpatialElements, List<string> uniqueGroupIds, ICollection<int> categoryIds, ISelectionFilter filter = null)
        {
            // Passed to GetSpatialElement as false, the same argument GetSpatialElementsInElements
            // uses, so candidates and the picked element get their rooms by the same call.
            const bool isElementDependentCalculation = false;
            // The per-category filters are combined with OR, so an instance of any listed category
            // passes.
            var categoryFilter = new LogicalOrFilter(ElementFilterUtils.GetCategoryFilter(categoryIds));
            var foundElementes = new List<FamilyInstance>();
            foreach (var spatialElement in foundSpatialElements)
            {
                // Rooms are compared by UniqueId rather than by reference.
                var spEluId = spatialElement.UniqueId;
                //get element bounding box - for intersectio filter with other elements
                var bb = spatialElement.get_BoundingBox(null);
                var outli = new Outline(bb.Min, bb.Max);
                if (outli == null) return null;
                // The bounding box only narrows the candidates; the real containment test is the
                // spatial element comparison below.
                var bbFilter = new BoundingBoxIntersectsFilter(outli);
                // A positive tolerance lets elements within 0.1 of the box still pass, so items on
                // or just past the boundary are not lost.
                bbFilter.Tolerance = 0.1;
                var collector = new FilteredElementCollector(spatialElement.Document);
                collector.WherePasses(bbFilter);
                if (collector != null)
                {
                    collector.OfClass(typeof (FamilyInstance)).WhereElementIsNotElementType().WherePasses(categoryFilter);

                    foreach (Element fEl in collector)
                    {
                        var familyInst = fEl as FamilyInstance;
                        if (familyInst != null && fEl != null && familyInst.Category != null)
                        {
                            // Finds the room or space this candidate lies in, if any; candidates
                            // in none are skipped.
                            SpatialElement sEl = ElementInfoCS.GetSpatialElement(familyInst, isElementDependentCalculation);

                            if (sEl == null) continue;
                            // Rejects candidates that fall inside this room's box but belong to
                            // another room. Example: two adjacent rooms have overlapping boxes,
                            // and a fixture in room B also passes room A's box test, but it fails
                            // here while A is processed.
                            if (sEl.UniqueId == spEluId)
                            {
                                // With no group list, every candidate in the room is taken,
                                // subject only to the optional filter.
                                if (uniqueGroupIds == null)
                                {
                                    if (filter != null)
                                    {
                                        if (filter.AllowElement(fEl))
                                        {
                                            foundElementes.Add(familyInst);
                                        }
                                    }
                                    else
                                    {
                                        foundElementes.Add(familyInst);
                                    }
                                }
                                else
                                {
                                    // The candidate's group id must be one of the requested ids to
                                    // be kept.
                                    var group = RvtGroup.GetGroupID(familyInst);
                                    if (uniqueGroupIds != null && uniqueGroupIds.Contains(group))
                                    {
                                        if (filter != null)
                                        {
                                            if (filter.AllowElement(fEl))
                                            {
                                                foundElementes.Add(familyInst);
                                            }
                                        }
                                        else
                                        {
                                            foundElementes.Add(familyInst);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return foundElementes;
        }

        /// <summary>Find Spaces list, that elements are placed in.</summary>
        public static List<SpatialElement> GetSpatialElementsInElements(Document doc, List<FamilyInstance> elements)
        {
            // Maps each element to its spatial element, drops elements that are in none, and keeps
            // distinct UniqueIds. Example: three elements in room A and one outside any room give
            // one id.
            var spElList2 = (from a in elements select new { item = a, roomEl = ElementInfoCS.GetSpatialElement(a, false) }).Where(a => a.roomEl != null).Select(a => new { a, uid = a.roomEl.UniqueId }).Select(a => a.uid).Distinct();
            var foundRooms = new List<SpatialElement>();
            foreach (var s in spElList2)
            {
                // Resolves each id back to an element; results that are not spatial elements are
                // dropped.
                var item = CollectorUtils.GetElement(doc, s) as SpatialElement;
                if (item != null)
                {
                    foundRooms.Add(item);
                }
            }
            return foundRooms;
        }
    }
}
