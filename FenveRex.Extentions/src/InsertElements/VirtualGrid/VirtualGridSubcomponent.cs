/*
 * Gathers virtual grid family instances from a Revit model and classifies grid family symbols.
 * Instances come either from the current selection, with an interactive pick in the model as
 * fallback, or from a scan of rooms and spaces. The scan takes candidates from each spatial
 * element's bounding box and narrows them by category. It keeps an instance only if its own
 * spatial element is that same one and, when a list is given, its group id is in that list.
 * GetUniqueGroupsFromElements builds a list of that kind from the instances' extensible storage,
 * and GetVGSubComponentFromElement follows a grouping binding stored on one instance to an element
 * of the bound group in the same room.
 */
using FenveRex.Extentions.InsertElements.Grouping;
using FenveRex.Extentions.InsertElements.VirtualGrid.Binding;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tallenex.Mui;
using FenveRex.Extentions.InsertElements;
using FenveRex.Extentions.InsertElements.VirtualGrid;
using FenveRex.Extentions.InsertElements.VirtualGrid.Schemas;
using NordeMex.Geometry;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.GlobalConstants;
using NordeMex.Utilities.SerializationUtils;

namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// provides method for obtaining virutal grid subcomponents either by selecting them after running the command
    /// or by selecting the virtual grid element containing them.
    /// </summary>
    public class VirtualGridSubcomponent
    {
        #region Methods

        /// <summary>
        /// returns subcomponents selected before running the command or
        /// if no subcomponents were found then ask to select one in model space.
        /// </summary>
        /// <param name="doc">current model</param>
        /// <param name="filter">element selection filter</param>
        /// <returns>list of sub components</returns>
        public static List<FamilyInstance> GetVGSubComponentsFromSelectionOrPrompt(Document doc, ISelectionFilter filter)
        {
            // A null or empty selection skips straight to the interactive prompt below.
            List<Element> selected = SelectionUtils.GetElementsSelected(doc);
            List<FamilyInstance> vgSubs = new List<FamilyInstance>();
            FamilyInstance fi = null;

            //|.Obtain virtual grid subcomponents from selection .|
            // cycle through selection to obtain relevant elements
            if (selected != null && selected.Count > 0)
            {
                // A selected element is kept only if it passes the caller's filter and is also a
                // FamilyInstance, so a mixed selection yields just the matching subset.
                foreach (Element e in selected)
                {
                    if (filter.AllowElement(e))
                    {
                        fi = e as FamilyInstance;
                        if (fi != null)
                            vgSubs.Add(fi);
                    }
                }
            }

            //|.Prompt user to select component instead.|
            // if nothing valid was selected ask to pick one
            if (vgSubs.Count == 0)
            {
                // Reached only when the selection produced nothing usable; the caption text comes
                // from the localization resources.
                Element picked = SelectionUtils.PromptUserToSelectInModel(
                    new UIDocument(doc),
                    ObjectType.Element,
                    filter,
                    Localization.GetString("globalCaptionSelectVirtuallGrid"),
                    true);
                // A cancelled pick, or a picked element that is not a FamilyInstance, leaves the
                // list empty.
                if (picked != null)
                {
                    fi = picked as FamilyInstance;
                    if (fi != null)
                        vgSubs.Add(fi);
                }
            }

            // The result is never null; it is an empty list when neither the selection nor the
            // pick gave an instance.
            return vgSubs;
        }

        /// <summary>
        /// filters out and only gets virtual grid subcomponents in given given spatial elements.
        /// </summary>
        /// <param name="foundSpatialElements">spatial elemnts to search in</param>
        /// <param name="uniqueGroupIds"> unique group ids for filtering.</param>
        /// <param name="categoryIds">categories allowed to return</param>
        /// <param name="filter">element filter</param>
        /// <returns>list of family instances that are in grouping schema and return true for filter.</returns>
        public static List<FamilyInstance> GetAllVGSubcomponentsInSpatialElements(List<SpatialElement> foundSpatialElements, List<string> uniqueGroupIds, ICollection<int> categoryIds, ISelectionFilter filter)
        {
            // The per-category filters are joined with OR, so an instance in any one of the listed
            // categories passes.
            ElementFilter catFilter = new LogicalOrFilter(
                ElementFilterUtils.GetCategoryFilter(categoryIds));

            List<FamilyInstance> famInstances = new List<FamilyInstance>();
            foreach (SpatialElement se in foundSpatialElements)
            {
                // Kept so each candidate's own spatial element can be compared against the one
                // being scanned.
                string roomId = se.UniqueId;
                // Spatial elements with no model bounding box are skipped rather than ending the
                // scan.
                BoundingBoxXYZ bb = se.get_BoundingBox(null);
                if (bb == null)
                    continue;

                // The box is only a coarse prefilter; an instance inside it may belong to a
                // neighbouring room, which the spatial element check below rejects.
                Outline roomOutline = new Outline(bb.Min, bb.Max);
                if (roomOutline == null)
                    return null;

                //set up the filter.
                BoundingBoxIntersectsFilter roomFilter = new BoundingBoxIntersectsFilter(roomOutline);
                //increase the tolerance to 0.1 feet.
                roomFilter.Tolerance = 0.1;

                //set up the collector.
                FilteredElementCollector collector = new FilteredElementCollector(se.Document);
                collector.WherePasses(roomFilter);

                if (collector != null)
                {
                    // These calls narrow the same collector in place, so the loop below sees the
                    // box, class, non-type and category filters together even though the returned
                    // value is not kept.
                    collector.OfClass(typeof(FamilyInstance))
                        .WhereElementIsNotElementType()
                        .WherePasses(catFilter);
                    foreach (Element e in collector)
                    {
                        FamilyInstance famInst = e as FamilyInstance;
                        if (famInst == null) continue;

                        if (famInst == null || e == null || famInst.Category == null) continue;

                        // Only instances whose own spatial element has the same UniqueId as the
                        // scanned room are kept, which removes those caught by overlapping boxes
                        // of adjacent rooms.
                        SpatialElement roomTest = famInst.GetSpatialElement(false);
                        if (roomTest != null && roomTest.UniqueId == roomId)
                        {
                            // A null group list means no group restriction; an empty list, by
                            // contrast, matches nothing because Contains is always false.
                            if (uniqueGroupIds == null)
                            {
                                if (filter.AllowElement(e))
                                    famInstances.Add(famInst);
                            }
                            else
                            {
                                // The group id is matched by exact string equality against the
                                // given list.
                                string groupId = RvtGroup.GetGroupID(famInst);
                                if (uniqueGroupIds != null && uniqueGroupIds.Contains(groupId))
                                {
                                    if (filter.AllowElement(e))
                                        famInstances.Add(famInst);
                                }
                            }
                        }
                    }
                }

            }

            // A room listed twice in foundSpatialElements contributes its instances twice, since
            // nothing removes duplicates.
            return famInstances;
        }


        /// <summary>
        /// Runs the same room scan as the method above, but applies no selection filter and
        /// resolves the group id differently.
        /// </summary>
        public static List<FamilyInstance> GetAllGroupingElementsInSpatialElements(List<SpatialElement> foundSpatialElements, List<string> uniqueGroupIds, ICollection<int> categoryIds)
        {
            ElementFilter catFilter = new LogicalOrFilter(
                ElementFilterUtils.GetCategoryFilter(categoryIds));

            List<FamilyInstance> famInstances = new List<FamilyInstance>();
            foreach (SpatialElement se in foundSpatialElements)
            {
                string roomId = se.UniqueId;
                BoundingBoxXYZ bb = se.get_BoundingBox(null);
                if (bb == null)
                    continue;

                Outline roomOutline = new Outline(bb.Min, bb.Max);
                if (roomOutline == null)
                    return null;

                //set up the filter.
                BoundingBoxIntersectsFilter roomFilter = new BoundingBoxIntersectsFilter(roomOutline);
                //increase the tolerance to 0.1 feet.
                roomFilter.Tolerance = 0.1;

                //set up the collector.
                FilteredElementCollector collector = new FilteredElementCollector(se.Document);
                collector.WherePasses(roomFilter);

                if (collector != null)
                {
                    collector.OfClass(typeof(FamilyInstance))
                        .WhereElementIsNotElementType()
                        .WherePasses(catFilter);
                    foreach (Element e in collector)
                    {
                        FamilyInstance famInst = e as FamilyInstance;
                        if (famInst == null) continue;

                        if (famInst == null || e == null || famInst.Category == null) continue;

                        SpatialElement roomTest = famInst.GetSpatialElement(false);
                        if (roomTest != null && roomTest.UniqueId == roomId)
                        {
                            if (uniqueGroupIds == null)
                            {
                                // With no group list, every instance of an allowed category whose
                                // spatial element is this room is returned.
                                famInstances.Add(famInst);
                            }
                            else
                            {
                                // When GetGroup yields either of the two invalid marker strings,
                                // the id from GetGroupID is used instead, so an instance is
                                // matched by whichever lookup gives a usable value.
                                string groupId = RvtGroup.GetGroup(famInst);
                                if (groupId == "--INVALID--" || groupId == "-INVALID_GROUP-")
                                    groupId = RvtGroup.GetGroupID(famInst);
                                if (uniqueGroupIds != null && uniqueGroupIds.Contains(groupId))
                                {
                                    famInstances.Add(famInst);
                                }
                            }
                        }
                    }
                }

            }

            return famInstances;
        }

        /// <summary>
        /// returns virtual grid element from selection or
        /// if no virtual grid was selected prompt to select it instead.
        /// </summary>
        /// <param name="doc">current model</param>
        /// <param name="vgFilter">filter that allows only selection of virtual grid elements.</param>
        /// <returns>virtual grid object</returns>
        public static FamilyInstance GetVirtualGridFromSelectionOrPrompt(Document doc, ISelectionFilter vgFilter)
        {
            List<Element> selected = SelectionUtils.GetElementsSelected(doc);
            FamilyInstance vGridFi = null;
            if (selected != null && selected.Count > 0)
            {
                foreach (Element e in selected)
                {
                    // Returns on the first selected element that passes the filter, so further
                    // selected grids are ignored.
                    if (vgFilter.AllowElement(e))
                    {
                        vGridFi = e as FamilyInstance;
                        return vGridFi;
                    }
                }
            }
            vGridFi = null;
            // The prompt runs only when no selected element passed the filter; a cancelled pick or
            // a non-instance leaves the result null.
            Element pickedVg = SelectionUtils.PromptUserToSelectInModel(
                new UIDocument(doc),
                ObjectType.Element,
                vgFilter,
                Localization.GetString("globalCaptionSelectVirtuallGrid"),
                true);
            if (pickedVg != null)
                vGridFi = pickedVg as FamilyInstance;
            return vGridFi;
        }

        /// <summary> 
        /// trys to find return instance inside RACK space virtual grid.
        /// </summary>
        /// <param name="doc">document to search in.</param>
        /// <param name="selectedFI">subcomponent to find it's virtual grid.</param>
        /// <returns></returns>
        public static FamilyInstance GetVGSubComponentFromElement(Document doc, FamilyInstance selectedFI)
        {
            // get the room id
            SpatialElement room = selectedFI.GetSpatialElement(false);

            // Without a spatial element the method returns null, because the group's elements are
            // looked up per room.
            if (room != null)
            {
                // Reads the grouping entity, not the VGridSchema entity used further below; a
                // missing schema ends the search with null.
                Schema schema = GroupingSchema.GetSchema();
                if (schema == null) return null;

                Entity ent = selectedFI.GetEntity(schema);
                // An invalid entity means the instance carries no grouping data, so nothing can be
                // followed.
                if (ent.IsValid())
                {
                    // The "TypeName" field holds XML that is deserialized into MepSchemaSubclass;
                    // if the result is not of that type, the method returns null.
                    string xml = ent.Get<string>("TypeName");
                    MepSchemaSubclass mepSchema = Serializer.DeserializeXml(xml, typeof(MepSchemaSubclass))
                        as MepSchemaSubclass;
                    if (mepSchema != null)
                    {
                        // check that really the grouping is realated to virtual grid, might not be necessary, but who wants
                        // an null exception.
                        GroupToGroupBinding hg = mepSchema.binding;
                        if (hg != null)
                        {
                            // The binding's BindsToGroup names the group to look up in the same
                            // room, and only the first element found is returned.
                            List<FamilyInstance> items = RvtGroup.GetGroupElementsVG(room, hg.BindsToGroup);
                            if (items.Count > 0)
                            {
                                return items[0];
                            }
                        }
                    }
                      

                }
                
            }

            // Null is the single answer for every step that fails.
            return null;
        }

        /// <summary>
        /// returns unique group ids for given virutal grid subcomponents.
        /// </summary>
        /// <param name="vgSubcomponents">virutal grid subcomponents</param>
        /// <returns>list of unique group ids from given virutal grid subcomponents.</returns>
        public static List<string> GetUniqueGroupsFromElements(List<FamilyInstance> vgSubcomponents)
        {
            // Ids keep the order in which they first appear among the given instances.
            List<string> retGIDs = new List<string>();

            if (vgSubcomponents != null)
            {
                // Uses the virtual grid schema; an instance without an entity for it adds no id.
                Schema schema = VGridSchema.GetSchema();
                if (schema != null)
                {
                    foreach (FamilyInstance fi in vgSubcomponents)
                    {
                        Entity ent = fi.GetEntity(schema);
                        if (ent.IsValid())
                        {
                            // Blank ids are skipped and repeats are dropped, so instances with ids
                            // A, B, A give the list A, B.
                            string groupID = ent.Get<string>("GroupID");
                            if (!string.IsNullOrWhiteSpace(groupID))
                                if (!retGIDs.Any(x => x == groupID))
                                    retGIDs.Add(groupID);
                        }
                    }
                }
            }

            return retGIDs;
        }

        #endregion
    }


    /// <summary>
    /// Classifies a grid family symbol as Supply, Return or Sprinkler from its type parameters.
    /// </summary>
    public static class VirtualGridTypeUtilities
    { 
        /// <summary>
        /// The checks run in a fixed order, Supply, then Return, then Sprinkler, and the first
        /// match wins. Each read sits in its own try with an empty catch, so a missing parameter or
        /// a failed read moves on to the next check.
        /// </summary>
        public static VirtualGridType GetGridType(FamilySymbol gridFs)
        {
            if (gridFs != null)
            {

                try
                {
                    var content1 = ParameterUtils
                  .GetParameter(gridFs, GlobalParametersVG.VirtualGridClassificationTypeParameter)
                  .AsString();

                    if (content1 == GlobalParametersVG.VirtualGridSubComponentParameterValueSupply)
                    {
                        return VirtualGridType.Supply;
                    }
                }
                catch
                { }

                try
                {
                    var content1 = ParameterUtils
                  .GetParameter(gridFs, GlobalParametersVG.VirtualGridClassificationTypeParameter)
                  .AsString();

                    if (content1 == GlobalParametersVG.VirtualGridSubComponentParameterValueReturn)
                    {
                        return VirtualGridType.Return;
                    }
                }
                catch
                { }

                // Sprinkler is tested on a different parameter from the first two checks, so a
                // Supply or Return value takes precedence over it.
                try
                {
                    var content2 = ParameterUtils
                       .GetParameter(gridFs, GlobalParametersVG.VirtualGridSubComponentParameter)
                       .AsString();

                    if (content2 == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
                    {
                        return VirtualGridType.Sprinkler;
                    } 
                }
                catch
                { }
            }

            // A null symbol, failures in every check or no matching value all end here, so Return
            // also stands for "not classified".
            return VirtualGridType.Return;
        }
    }
}
