/*
 * Reads and writes group membership that Revit elements carry in extensible storage, and rebuilds
 * grid-shaped groups of family instances. Two schemas are used: the grouping schema, holding
 * GroupName and XML in TypeName, and the virtual grid schema (VGridSchema), holding GroupID,
 * ElementInfo and SpaceInfo. The lookup methods gather candidate elements, usually those whose
 * bounding box meets a spatial element's box in every document from DocumentUtils.GetAllDocuments,
 * and keep the ones whose stored string matches. UpdateGroupElementsXYAuto is the main path: it
 * compares the wanted count with the current group and adds or deletes cells. It then aligns
 * symbols and parameters, rewrites the schema data through MakeGroupXY and MakeGroupSubcomponents,
 * and saves the member ids in GroupProjectInfoPersistence. Grid cells use 1-based X/Y indexes, so
 * index (x, y) maps to coords[x - 1, y - 1].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Reflection;
using NordeMex.ElementUtils;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils.ExtensibleStorageUtils;
using NordeMex.DebugUtilities;
using NordeMex.Utilities.SerializationUtils;
using NordeMex.Geometry;
using FenveRex.Extentions.InsertElements.VirtualGrid.Schemas;
using FenveRex.Extentions.InsertElements.VirtualGrid.Binding;
using FenveRex.Extentions.InsertElements.VirtualGrid;
using FenveRex.Extentions.InsertElements.VirtualGrid.Elements;

namespace FenveRex.Extentions.InsertElements.Grouping
{
    /// <summary>
    /// Static helpers only; no instance state is kept, so every call re-reads the schemas and the
    /// model.
    /// </summary>
    public class RvtGroup
    {
        /// <summary>
        /// Used when a Group is not found, with group name as passed parameter
        /// </summary>
        public const string invalidGroup = "-INVALID_GROUP-";

        /// <summary>
        /// checks GroupID field - string, this is virtual group identifier (this field is 
        /// present only on subscomponents). If it has value, that means that this element belongs to virtual group.
        /// <para>Second variant of groups are groups identified by GroupName field - string</para>
        /// </summary>
        /// <param name="el"></param>
        /// <returns></returns>
        public static bool IsElementBelongingToAnyGroup(Element el)
        {
            // The virtual grid GroupID is checked first, so an element with a valid VGridSchema
            // entity counts as grouped even if it has no grouping-schema entity.
            if (RvtGroup.GetGroupID(el) != "--INVALID--")
            {
                return true;
            }

            // Falls back to the grouping schema: any element that has a valid grouping entity
            // returns its stored name, which differs from invalidGroup, so it counts as grouped.
            if (RvtGroup.GetGroup(el) != RvtGroup.invalidGroup)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads GroupID field of the virtual grid schema, returns "--INVALID--" when it is not available
        /// </summary>
        /// <param name="groupElement"></param>
        /// <returns></returns>
        public static string GetGroupID(Element groupElement)
        {
            // Starts as the sentinel, which is returned on three paths: no VGridSchema, no valid
            // entity on the element, or an exception while reading the field.
            string groupID = "--INVALID--";

            Schema vgSchema = VGridSchema.GetSchema();
            if (null == vgSchema)
            {
                return groupID;
            }

            // IsValid is false when the element carries no entity of this schema, which is the
            // normal case for elements outside any virtual group.
            Entity entity = groupElement.GetEntity(vgSchema);
            if (entity.IsValid())
            {
                // The empty catch turns a failed read, for example a schema version without a
                // GroupID field, into the sentinel instead of an exception.
                try
                {
                    groupID = entity.Get<string>("GroupID");
                }
                catch
                {
                }
            }

            return groupID;
        }

        /// <summary>
        /// Reads GroupName field of the grouping schema, returns invalidGroup when it is not available
        /// </summary>
        /// <param name="el"></param>
        /// <returns></returns>
        public static string GetGroup(Element el)
        {
            // Uses the grouping schema from GetSchema, not VGridSchema, so this reads a different
            // store than GetGroupID.
            Schema schema = RvtGroup.GetSchema();
            if (null != schema)
            {
                Entity entity = el.GetEntity(schema);
                if (entity.IsValid())
                {
                    // Unlike GetGroupID this read has no try block, so any exception from GetField
                    // or Get reaches the caller.
                    string groupName = entity.Get<string>(schema.GetField("GroupName"));
                    return groupName;
                }
            }

            return RvtGroup.invalidGroup;
        }

        /// <summary>
        /// Collects distinct group identifiers of passed elements, GroupID is used first and GroupName when GroupID is invalid
        /// </summary>
        /// <param name="vgSubcomponents"></param>
        /// <returns></returns>
        public static List<string> GetUniqueGroupsFromElements(List<FamilyInstance> vgSubcomponents)
        {
            // Identifiers are kept in first-seen order and each appears once. Example: elements
            // with GroupID A, GroupID A, then no GroupID but GroupName N give [A, N]. A null list
            // gives an empty list.
            List<string> groups = new List<string>();

            if (null != vgSubcomponents)
            {
                foreach (FamilyInstance fi in vgSubcomponents)
                {
                    string groupID = RvtGroup.GetGroupID(fi);

                    // GroupID wins per element; GroupName is looked at only when GroupID is the
                    // sentinel. Both kinds go into one list, so a GroupName equal to an existing
                    // GroupID is not added twice.
                    if (groupID != "--INVALID--")
                    {
                        if (!groups.Any(x => x == groupID))
                        {
                            groups.Add(groupID);
                        }
                    }
                    else
                    {
                        groupID = RvtGroup.GetGroup(fi);

                        if (groupID != RvtGroup.invalidGroup)
                        {
                            if (!groups.Any(x => x == groupID))
                            {
                                groups.Add(groupID);
                            }
                        }
                    }
                }
            }

            return groups;
        }

        /// <summary>
        /// Gets grouping schema
        /// </summary>
        /// <returns></returns>
        public static Schema GetSchema()
        {
            // The same GUID literal is repeated in GetGroupElementsFromExtensibleStorageUsingSpace
            // and in UpdateGroupParametersXY, so all three must change together. Callers treat a
            // null result as "schema not available".
            Schema schema = SchemaUtils.GetSchema(new Guid("AC2D1A6E-012E-487D-A751-B81D63F92ADC"));
            return schema;
        }

        /// <summary>
        /// Checks entity of grouping schema, TypeName field - string for X and Y indexes.
        /// </summary>
        /// <param name="groupFi"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        internal static bool GetXYIndex(FamilyInstance groupFi, out int x, out int y)
        {
            // Both outputs are -1 on every failure path; true is returned only when both stored
            // indexes are set.
            x = -1;
            y = -1;

            try 
            {
                // Reads the grouping schema from RvtGroup.GetSchema and takes the index XML from
                // its TypeName field; GetXYIndex_VG is the VGridSchema counterpart.
                Schema vgSchema = RvtGroup.GetSchema();
                if (null != vgSchema)
                {
                    Entity entity = groupFi.GetEntity(vgSchema);
                    if ((entity != null) && entity.IsValid())
                    {
                        string typeValue = entity.Get<string>("TypeName");
                        // The field holds XML for MepSchemaSubclass. The as cast gives null for
                        // another type, and a missing field or bad XML throws into the empty
                        // catch, so all of these end in false.
                        MepSchemaSubclass mepElementInfo = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(typeValue, typeof(MepSchemaSubclass)) as MepSchemaSubclass;

                        if (null != mepElementInfo)
                        {
                            // -1 marks an unset index. Example: XIndex 3 with YIndex -1 returns
                            // false and leaves x and y at -1.
                            if (mepElementInfo.XIndex != -1 && mepElementInfo.YIndex != -1)
                            {
                                x = mepElementInfo.XIndex;
                                y = mepElementInfo.YIndex;

                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
           
            return false;
        }

        /// <summary>
        /// Checks entity of VGridSchema, ElementInfo field - string for X and Y indexes. 
        /// </summary>
        /// <param name="groupFi"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        internal static bool GetXYIndex_VG(FamilyInstance groupFi, out int x, out int y)
        {
            // Same steps as GetXYIndex, but the entity comes from VGridSchema and the XML from its
            // ElementInfo field.
            x = -1;
            y = -1;

            try
            {
                Schema vgSchema = VGridSchema.GetSchema();
                if (null != vgSchema)
                {
                    Entity entity = groupFi.GetEntity(vgSchema);
                    if ((entity != null) && entity.IsValid())
                    {
                        string typeValue = entity.Get<string>("ElementInfo");
                        MepSchemaSubclass mepElementInfo = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(typeValue, typeof(MepSchemaSubclass)) as MepSchemaSubclass;

                        if (null != mepElementInfo)
                        {
                            if (mepElementInfo.XIndex != -1 && mepElementInfo.YIndex != -1)
                            {
                                x = mepElementInfo.XIndex;
                                y = mepElementInfo.YIndex;

                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Retrieves group subcomponents located in spatial element using VGridSchema - SpaceInfo string field
        /// </summary>
        /// <param name="spatialElement"></param>
        /// <param name="additionalFilter"></param>
        /// <returns></returns>
        public static List<FamilyInstance> GetGroupElementsSubComp(SpatialElement spatialElement, ISelectionFilter additionalFilter = null)
        {
            // Unlike the bounding-box lookups, this scans the whole of the spatial element's own
            // document and decides membership by the stored SpaceInfo value alone.
            List<FamilyInstance> groupElements = new List<FamilyInstance>();

            Schema vgSchema = VGridSchema.GetSchema();

            if (null == vgSchema)
            {
                return groupElements;
            }

            List<ElementFilter> elementFilters = new List<ElementFilter>();
            elementFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_GenericModel));
            // With its inverted argument set to true, this filter passes elements that are not
            // curve-driven.
            elementFilters.Add(new ElementIsCurveDrivenFilter(true));
            elementFilters.Add(new ElementClassFilter(typeof(FamilyInstance)));
            // An element must pass all three filters: generic model category, not curve-driven,
            // and of class FamilyInstance.
            LogicalAndFilter lf = new LogicalAndFilter(elementFilters);

            // Only spatialElement.Document is searched; linked or other documents from
            // GetAllDocuments are not.
            FilteredElementCollector collector = new FilteredElementCollector(spatialElement.Document);

            IList<Element> foundElements = collector.WherePasses(lf).ToElements();

            if (foundElements.Count <= 0)
            {
                return groupElements;
            }

            foreach (Element elem in foundElements)
            {
                if (null == elem)
                {
                    continue;
                }

                // Elements without a VGridSchema entity are skipped without reading any field.
                Entity entity = elem.GetEntity(vgSchema);
                if (entity.IsValid())
                {
                    try
                    {
                        // SpaceInfo stores a spatial element UniqueId; an element belongs here
                        // only when it equals this spatial element's UniqueId exactly.
                        string spaceUniqueId = entity.Get<string>("SpaceInfo");
                        if (spaceUniqueId == spatialElement.UniqueId)
                        {
                            // The optional selection filter is applied only after the space match,
                            // so it can narrow the result but never widen it.
                            if (null != additionalFilter)
                            {
                                if (additionalFilter.AllowElement(elem) == true)
                                {
                                    // The class filter above admits only FamilyInstance, so this
                                    // cast yields an instance.
                                    groupElements.Add(elem as FamilyInstance);
                                }
                            }
                            else
                            {
                                groupElements.Add(elem as FamilyInstance);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return groupElements;
        }

        /// <summary>
        /// Gets group elements that are using GroupingSchema to saved groupID
        /// </summary>
        /// <param name="spatialElement"></param>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public static List<FamilyInstance> GetGroupElements(SpatialElement spatialElement, string groupID)
        {
            List<FamilyInstance> groupElements = new List<FamilyInstance>();

            // Matches GroupName on the schema from GroupingSchema.GetSchema; GetGroupElementsVG is
            // the variant that matches GroupID on VGridSchema.
            Schema groupingSchema = GroupingSchema.GetSchema();
            if (null == groupingSchema)
            {
                return groupElements;
            }

            if (null != spatialElement)
            {
                BoundingBoxXYZ bb = spatialElement.get_BoundingBox(null);
                if (null != bb)
                {
                    // The search box is the spatial element's box grown by one internal unit below
                    // and above, with X and Y unchanged. Example: a room from Z 0 to 10 searches Z
                    // -1 to 11, so elements just under a floor or above a ceiling still meet it.
                    Outline outline = new Outline(new XYZ(bb.Min.X, bb.Min.Y, bb.Min.Z - 1),
                        new XYZ(bb.Max.X, bb.Max.Y, bb.Max.Z + 1));

                    BoundingBoxIntersectsFilter bbFilter = new BoundingBoxIntersectsFilter(outline);
                    // Every document returned for the spatial element's document is searched with
                    // the same box, so members in those documents are found as well.
                    List<Document> documents = DocumentUtils.GetAllDocuments(spatialElement.Document);

                    foreach (Document doc in documents)
                    {
                        var collector = new FilteredElementCollector(doc);
                        // Element types and view-specific elements are dropped before the schema
                        // check, so only model instances are examined.
                        var foundElements = collector.WherePasses(bbFilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                        foreach (Element elem in foundElements)
                        {
                            if (null == elem)
                            {
                                continue;
                            }

                            Entity entity = elem.GetEntity(groupingSchema);
                            if (entity.IsValid())
                            {
                                // Exact, case-sensitive string comparison of the stored GroupName
                                // with the requested groupID.
                                string groupingVal = entity.Get<string>(groupingSchema.GetField("GroupName"));
                                if (groupingVal == groupID)
                                {
                                    groupElements.Add(elem as FamilyInstance);
                                }
                            }
                        }
                    }
                }
            }

            return groupElements;
        }

        /// <summary>
        /// Retrieves group elements from extensible storage using GroupName or GroupID parameters as identifier 
        /// and bounding box of space in which element is located as location area. When Group name is invalid GroupID is used.
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="categoryFilter"></param>
        /// <returns></returns>
        public static List<FamilyInstance> GetGroupElementsFromExtensibleStorageUsingSpace(FamilyInstance fi, List<ElementFilter> categoryFilter)
        {
            List<FamilyInstance> groupElements = new List<FamilyInstance>();

            Schema schema = null;
            // This fixed literal is only a starting value. If neither GroupName nor GroupID is
            // found, schema stays null and the method returns before the literal is ever compared.
            string validIdentifier = "*/*--//-*--**/754921";

            string groupName = RvtGroup.GetGroup(fi);
            // GroupName takes precedence here, which is the reverse of
            // IsElementBelongingToAnyGroup and GetUniqueGroupsFromElements, where GroupID is
            // checked first.
            if (RvtGroup.GetGroup(fi) != RvtGroup.invalidGroup)
            {
                validIdentifier = RvtGroup.GetGroup(fi);
                // Same GUID as GetSchema, so the elements are then searched in the grouping
                // schema.
                schema = SchemaUtils.GetSchema(new Guid("AC2D1A6E-012E-487D-A751-B81D63F92ADC"));
            }
            else if (RvtGroup.GetGroupID(fi) != "--INVALID--")
            {
                validIdentifier = RvtGroup.GetGroupID(fi);
                // When matching by GroupID, the search switches to VGridSchema.
                schema = VGridSchema.GetSchema();
            }
          
            if (null == schema)
            {
                return groupElements;
            }

            // The area searched is the spatial element that contains fi; without one the method
            // returns an empty list.
            SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(fi, false);
            if (null != spatialElement)
            {
                BoundingBoxXYZ bb = spatialElement.get_BoundingBox(null);
                if (null != bb)
                {
                    // Only the top of the box is raised by one unit; the bottom stays at the
                    // room's minimum, unlike the other lookups that also lower it.
                    Outline outline = new Outline(bb.Min, new XYZ(bb.Max.X, bb.Max.Y, bb.Max.Z + 1));
                    BoundingBoxIntersectsFilter bbFilter = new BoundingBoxIntersectsFilter(outline);

                    List<Document> documents = DocumentUtils.GetAllDocuments(fi.Document);

                    foreach (Document doc in documents)
                    {
                        // The category filters are ORed and then ANDed with the box filter. They
                        // are rebuilt for each document but are the same every time.
                        LogicalOrFilter logiFilter = new LogicalOrFilter(categoryFilter);
                        LogicalAndFilter roofAndFilter = new LogicalAndFilter(logiFilter, bbFilter);

                        var collector = new FilteredElementCollector(doc);
                        var foundElements = collector.WherePasses(roofAndFilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                        foreach (Element elem in foundElements)
                        {
                            if (null == elem)
                            {
                                continue;
                            }

                            Entity entity = elem.GetEntity(schema);
                            if (entity.IsValid())
                            {
                                // Each candidate matches on GroupName first and then on GroupID.
                                // The GroupName read has no guard, but the GroupID read sits in a
                                // try, so a schema without GroupID simply skips the second check.
                                string groupVal = entity.Get<string>(schema.GetField("GroupName"));
                                if (groupVal == validIdentifier)
                                {
                                    groupElements.Add(elem as FamilyInstance);
                                }
                                else
                                {
                                    try
                                    {
                                        groupVal = entity.Get<string>(schema.GetField("GroupID"));
                                        if (groupVal == validIdentifier)
                                        {
                                            groupElements.Add(elem as FamilyInstance);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return groupElements;
        }

        /// <summary>
        /// Sorts group elements based on GroupID parameter
        /// </summary>
        /// <param name="groupElements"></param>
        /// <param name="additionalFilter"></param>
        /// <returns></returns>
        public static Dictionary<string, List<FamilyInstance>> SortToGroups(List<FamilyInstance> groupElements, ISelectionFilter additionalFilter = null)
        {
            // Keys are GroupID values, so every element without a GroupID is collected under the
            // "--INVALID--" key.
            Dictionary<string, List<FamilyInstance>> sortedElements = new Dictionary<string, List<FamilyInstance>>();
            List<List<FamilyInstance>> duplicatedElements = new List<List<FamilyInstance>>();

            // The schema is fetched only to return early when VGridSchema is absent; GetGroupID
            // looks it up again for each element.
            Schema schema = VGridSchema.GetSchema();

            if (null == schema)
            {
                return sortedElements;
            }

            if (groupElements.Count > 0)
            {
                foreach (FamilyInstance fi in groupElements)
                {
                    if (null != fi)
                    {
                        string uniqueID = RvtGroup.GetGroupID(fi);

                        // The key is created before the filter runs. A group whose elements are
                        // all rejected therefore still appears, with an empty list.
                        if (!sortedElements.ContainsKey(uniqueID))
                        {
                            sortedElements.Add(uniqueID, new List<FamilyInstance>());
                        }

                        if (null != additionalFilter)
                        {
                            if (additionalFilter.AllowElement(fi) == true)
                            {
                                sortedElements[uniqueID].Add(fi);
                            }
                        }
                        else
                        {
                            sortedElements[uniqueID].Add(fi);
                        }
                    }
                }
            }

            return sortedElements;
        }

        /// <summary>
        /// Gets group elements using VGNewGrid schema
        /// </summary>
        /// <param name="spatialElement"></param>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public static List<FamilyInstance> GetGroupElementsVG(SpatialElement spatialElement, string groupID)
        {
            List<FamilyInstance> groupElements = new List<FamilyInstance>();

            // Same box search as GetGroupElements, but with VGridSchema, matching the GroupID
            // field instead of GroupName.
            Schema groupingSchema = VGridSchema.GetSchema();
            if (null == groupingSchema)
            {
                return groupElements;
            }

            if (null != spatialElement)
            {
                BoundingBoxXYZ bb = spatialElement.get_BoundingBox(null);
                if (null != bb)
                {
                    Outline outline = new Outline(new XYZ(bb.Min.X, bb.Min.Y, bb.Min.Z - 1),
                        new XYZ(bb.Max.X, bb.Max.Y, bb.Max.Z + 1));

                    BoundingBoxIntersectsFilter bbFilter = new BoundingBoxIntersectsFilter(outline);
                    // Sets a tolerance of 0.1 on the intersection test, which GetGroupElements
                    // does not do, so the two lookups can return different sets near the box
                    // edges.
                    bbFilter.Tolerance = 0.1;
                    List<Document> documents = DocumentUtils.GetAllDocuments(spatialElement.Document);

                    foreach (Document doc in documents)
                    {
                        var collector = new FilteredElementCollector(doc);
                        var foundElements = collector.WherePasses(bbFilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                        foreach (Element elem in foundElements)
                        {
                            if (null == elem)
                            {
                                continue;
                            }

                            Entity entity = elem.GetEntity(groupingSchema);
                            if (entity.IsValid())
                            {
                                string groupingVal = entity.Get<string>(groupingSchema.GetField("GroupID"));
                                if (groupingVal == groupID)
                                {
                                    groupElements.Add(elem as FamilyInstance);
                                }
                            }
                        }
                    }
                }
            }

            return groupElements;
        }

        /// <summary>
        /// Saves specified data to entities to virtual grid info and sets GroupID based on uniqueID of spatial element.
        /// </summary>
        /// <param name="insertedElements"></param>
        /// <param name="groupName"></param>
        /// <param name="gridInfo"></param>
        /// <param name="spatialElement"></param>
        /// <param name="binding"></param>
        /// <param name="extendInfo"></param>
        public static void MakeGroupSubcomponents(List<InsertedElement> insertedElements, string groupName,
            VirtualGridInfo gridInfo, SpatialElement spatialElement, FenveRex.Extentions.InsertElements.VirtualGrid.Binding.GroupToGroupBinding binding, FenveRex.Extentions.InsertElements.VirtualGrid.Schemas.LockedGroupExtendInfo extendInfo)
        {
            // Every element gets the same group name, grid info, spatial element, binding and
            // extend info, plus its own X/Y indexes. The grid info is serialized to XML again for
            // each element.
            foreach (InsertedElement el in insertedElements)
            {
                VGridSchema.SetSchemaFieldsSubComponents(el.Fi, groupName, el.XIndex, el.YIndex,  Utilities.Serializer.SerializeXml(gridInfo), spatialElement, binding, extendInfo);
            }
        }

        /// <summary>
        /// Saves specified data to entities to grouping schema and sets unique group name if group name is null or empty string. In new version of
        /// virtual grid this method will replace VG one.
        /// </summary>
        /// <param name="duplicatedElements"></param>
        /// <param name="xParameterName"></param>
        /// <param name="binding"></param>
        /// <param name="spatialElement"></param>
        /// <param name="groupName"></param>
        public static void MakeGroupXY(List<InsertedElement> duplicatedElements, 
            SpatialElement spatialElement, string xParameterName, FenveRex.Extentions.InsertElements.VirtualGrid.Binding.GroupToGroupBinding binding, string groupName = "",
            IVirtualGridManager vgManager = null)
        {
            // A blank name, including the default empty string, is replaced with a new GUID
            // string, so each call without a name starts a new, distinct group.
            if (string.IsNullOrWhiteSpace(groupName))
            {
                Guid uid = Guid.NewGuid();
                groupName = uid.ToString();
            }

            foreach (InsertedElement el in duplicatedElements)
            {
                
                // The name, binding, spatial element and manager are shared by all elements; only
                // the X/Y indexes differ per element.
                GroupingSchema.SetSchemaFieldsXY(el.Fi, xParameterName, el.XIndex, el.YIndex, binding, spatialElement, 
                    groupName, vgManager);
            }
        }

        /// <summary>
        /// Adds elements (by adding subcomponent) or removes elements to existing group so it would fit the shape of selected space
        /// </summary>
        /// <param name="insertManager"></param>
        /// <param name="fi"></param>
        /// <param name="elementsToAdd"></param>
        /// <param name="groupElements"></param>
        /// <param name="coords"></param>
        /// <param name="doc"></param>
        /// <param name="l"></param>
        private static void AddElementsToGroupXY(
            IElementInsertion insertManager, 
            ref FamilyInstance fi, 
            int elementsToAdd, 
            ref List<InsertedElement> groupElements, 
            XYZ[,] coords, 
            Document doc, 
            Level l = null)
        {
            // The containing spatial element gives both the level for non-hosted families and the
            // outline passed to floor, ceiling and roof insertion.
            SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(fi, false);
            Outline bbSpace = null;

            if (null != spatialElement)
            {
                BoundingBoxXYZ bb = spatialElement.get_BoundingBox(null);
                if (null != bb)
                {
                    // bbSpace stays null when there is no spatial element or no bounding box, and
                    // is passed on as null in that case.
                    bbSpace = BoundingBoxUtils.GetOutline(bb);
                }
            }

            // The symbol's hosting behavior picks the insertion routine for every new cell. A
            // behavior with no case below adds nothing.
            FamilyHostingBehavior hostingBehavior = HostUtils.GetFamilyHostingBehavior(fi.Symbol);
            int result = 0;

            // Cell (i, j) of coords is grid index (i + 1, j + 1). Example: a 3 by 2 array covers X
            // 1 to 3 and Y 1 to 2.
            for (int i = 0; i < coords.GetLength(0); i++)
            {
                for (int j = 0; j < coords.GetLength(1); j++)
                {
                    // A cell with no group member and a non-null coordinate gets a new element. A
                    // cell that already has a member and whose coordinate is null gets that member
                    // deleted.
                    if (!groupElements.Any(x => x.XIndex == i + 1 && x.YIndex == j + 1))
                    {
                        if (null != coords[i, j])
                        {
                            List<InsertedElement> insertedElement = new List<InsertedElement>();

                            // Hosted families use a point one unit below the cell coordinate as
                            // the host point; the None case replaces it with the exact coordinate.
                            XYZ adjustedHostPoint = new XYZ(coords[i, j].X, coords[i, j].Y, coords[i, j].Z - 1);

                            switch (hostingBehavior)
                            {
                                case FamilyHostingBehavior.None:
                                    // With no spatial element the level stays null and is passed
                                    // to AddNoneSingle as such.
                                    Level level = null;

                                    if (null != spatialElement)
                                    {
                                        level = LevelUtils.GetLevel(spatialElement);
                                    }

                                    adjustedHostPoint = new XYZ(coords[i, j].X, coords[i, j].Y, coords[i, j].Z);
                                    InsertedElement ie = insertManager.AddNoneSingle(doc, 
                                        adjustedHostPoint, fi.Symbol, i + 1, j + 1, level);

                                    if (null != ie)
                                    {
                                        insertedElement.Add(ie);
                                    }

                                    break;
                                case FamilyHostingBehavior.Wall:
                                    // Wall-hosted symbols are placed only when the insert manager
                                    // is wall based; otherwise the cell gets no element.
                                    if (insertManager.WallBased == true)
                                    {
                                        // The midpoint of the spatial element's box is passed to
                                        // AddWallSingle together with the host wall.
                                        XYZ spaceFpMidPoint = BoundingBoxUtils.GetBoundingBoxMidPoint(spatialElement);
                                        insertManager.AddWallSingle(doc, fi.Symbol, insertedElement, true, doc, coords[i, j], adjustedHostPoint, i + 1, j + 1, insertManager.Host as Wall, spaceFpMidPoint, l);
                                    }
                                    break;
                                case FamilyHostingBehavior.Floor:
                                    // Floor, ceiling and roof insertion append into the local
                                    // list, and its count is read after the switch.
                                    insertManager.AddFloorSingle(doc, fi.Symbol, insertedElement, true, doc, coords[i, j], adjustedHostPoint, i + 1, j + 1, l, bbSpace);
                                    break;
                                case FamilyHostingBehavior.Ceiling:
                                    insertManager.AddCeilingSingle(doc, fi.Symbol, insertedElement, true, doc, coords[i, j], adjustedHostPoint, i + 1, j + 1, l, bbSpace);
                                    break;
                                case FamilyHostingBehavior.Roof:
                                    insertManager.AddRoofSingle(doc, fi.Symbol, insertedElement, true, doc, coords[i, j], adjustedHostPoint, i + 1, j + 1, l, bbSpace);
                                    break;
                                case FamilyHostingBehavior.Face:
                                    // Face-hosted symbols go on the manager's wall when it is wall
                                    // based; otherwise they are placed on ceilings found near the
                                    // point.
                                    if (insertManager.WallBased == true)
                                    {
                                        XYZ spaceFpMidPoint = BoundingBoxUtils.GetBoundingBoxMidPoint(spatialElement);
                                        insertManager.AddWallSingle(doc, fi.Symbol, insertedElement, true, doc, coords[i, j], adjustedHostPoint, i + 1, j + 1, insertManager.Host as Wall, spaceFpMidPoint, l);
                                    }
                                    else
                                    {
                                        // The search reaches from the host point to one unit above
                                        // the top of the space, or 2 units when there is no
                                        // outline. Example: space top at Z 10 and host point at Z
                                        // 7 give 10 - 7 + 1 = 4.
                                        double searchDepth = 2;

                                        if (null != bbSpace)
                                        {
                                            searchDepth = bbSpace.MaximumPoint.Z - adjustedHostPoint.Z;
                                            searchDepth = searchDepth + 1;
                                        }

                                        FilteredElementCollector ceilingCollector = FilteredElementCollectorUtils.GetFilteredElementCollectorByPoint(doc, adjustedHostPoint, searchDepth);
                                        // Only non-type elements in the ceiling category are
                                        // offered as faces to AddFaceSingle.
                                        ceilingCollector = ceilingCollector.OfCategory(BuiltInCategory.OST_Ceilings).WhereElementIsNotElementType();
                                        insertManager.AddFaceSingle(doc, fi.Symbol, insertedElement, true, doc, coords[i, j], adjustedHostPoint, i + 1, j + 1, l, ceilingCollector);
                                    }

                                    break;
                            }

                            // result counts only elements actually created, so cells where
                            // insertion produced nothing do not count.
                            result += insertedElement.Count;
                                
                                // New elements are appended at once, so later cells in this loop
                                // see them through the Any check.
                                groupElements.AddRange(insertedElement);
                        }
                    }
                    else // Remove elements
                    {
                        if (null == coords[i, j])
                        {
                            try
                            {
                                // The Any check above proved a member exists at this index, so
                                // Find returns one; with duplicates it returns the first.
                                FamilyInstance toDelete = groupElements.Find(x => x.XIndex == i + 1 && x.YIndex == j + 1).Fi;
                                int index = -1;

                                // Searches from the end for an entry with the same element Id, so
                                // the last entry referring to that element is the one removed.
                                for (int k = groupElements.Count - 1; k >= 0; k--)
                                {
                                    if (groupElements[k].Fi.Id == toDelete.Id)
                                    {
                                        index = k;
                                        break;
                                    }
                                }

                                if (-1 != index)
                                {
                                    // If the element being deleted is the caller's fi, the ref fi
                                    // moves to the first entry, or to the second when the first is
                                    // the one deleted. With a single entry fi is left as is.
                                    if (toDelete.Id == fi.Id)
                                    {
                                        if (index != 0)
                                        {
                                            fi = groupElements[0].Fi;
                                        }

                                        else if (groupElements.Count > 1)
                                        {
                                            fi = groupElements[1].Fi;
                                        }
                                    }

                                    // The element is deleted from the document and then removed
                                    // from the list. Any exception in this block is swallowed and
                                    // the cell is left as it was.
                                    DocumentUtils.DeleteElement(doc, toDelete);
                                    groupElements.RemoveAt(index);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }

            // Trimming runs only when more elements were created than requested, and it removes
            // members whose indexes lie outside the current grid size.
            if (result > elementsToAdd)
            {
                //Delete redundand elements
                int xCount = coords.GetLength(0);
                int yCount = coords.GetLength(1);

                // Walking backwards keeps RemoveAt from shifting entries that have not been
                // visited yet.
                for (int i = groupElements.Count - 1; i >= 0; i --)
                {
                    if (groupElements[i].XIndex > xCount || groupElements[i].YIndex > yCount)
                    {
                        // If fi is about to be deleted, it moves to the previous entry, or to the
                        // second entry when it sits at index 0.
                        if (groupElements[i].Fi.Id == fi.Id)
                        {
                            if (i != 0)
                            {
                                fi = groupElements[i - 1].Fi;
                            }
                            else if (groupElements.Count > 1)
                            {
                                fi = groupElements[1].Fi;
                            }
                        }

                        DocumentUtils.DeleteElement(doc, groupElements[i].Fi);
                        groupElements.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes at most elementsToDelete members in two backward passes. It never deletes the
        /// element that fi holds at deletion time, and it deletes each member through that
        /// element's own Document.
        /// </summary>
        private static void RemoveElementsFromGroupXYAuto(
            ref FamilyInstance fi,
            int elementsToDelete, 
            ref List<InsertedElement> groupElements, 
            XYZ[,] coords)
        {
            int deleted = 0;

            int xLength = coords.GetLength(0);
            int yLength = coords.GetLength(1);

            // The first pass walks backwards so RemoveAt does not shift entries still to be
            // visited.
            for (int i = groupElements.Count - 1; i >= 0 ; i--)
            {
                InsertedElement ie = groupElements[i];

                // Entries without an index (-1) are never removed by either pass.
                if (null == ie || ie.XIndex == -1 || ie.YIndex == -1)
                {
                    continue;
                }

                // Remove out of bounds
                if (ie.XIndex > xLength || ie.YIndex > yLength)
                {
                    // If the current entry is fi, fi is first moved to the first or second entry.
                    // The check below then deletes the entry only if fi actually moved, so a lone
                    // fi survives.
                    if (fi.Id == groupElements[i].Fi.Id && groupElements.Count > 0)
                    {
                        if (groupElements[0].Fi.Id != fi.Id)
                        {
                            fi = groupElements[0].Fi;
                        }
                        else if (groupElements.Count > 1)
                        {
                            fi = groupElements[1].Fi;
                        }
                    }

                    if (fi.Id != groupElements[i].Fi.Id)
                    {
                        DocumentUtils.DeleteElement(groupElements[i].Fi.Document, groupElements[i].Fi);
                        groupElements.RemoveAt(i);

                        deleted += 1;

                        // The pass stops once the quota is met. Example: a quota of 2 with three
                        // out-of-grid members removes the two nearest the end of the list.
                        if (deleted == elementsToDelete)
                        {
                            return;
                        }
                    }
                }
                else if (null == coords[ie.XIndex - 1, ie.YIndex - 1])
                {
                    //remove not at proper position
                    if (fi.Id == groupElements[i].Fi.Id && groupElements.Count > 0)
                    {
                        // This branch covers in-grid members whose cell is now null. They get the
                        // same fi handover as out-of-grid ones before deletion.
                        if (groupElements[0].Fi.Id != fi.Id)
                        {
                            fi = groupElements[0].Fi;
                        }
                        else if (groupElements.Count > 1)
                        {
                            fi = groupElements[1].Fi;
                        }
                    }

                    if (fi.Id != groupElements[i].Fi.Id)
                    {
                        DocumentUtils.DeleteElement(groupElements[i].Fi.Document, groupElements[i].Fi);
                        groupElements.RemoveAt(i);

                        deleted += 1;

                        if (deleted == elementsToDelete)
                        {
                            return;
                        }
                    }
                }
            }

            // The second pass removes in-grid members with a null cell that are not fi. The
            // deleted count carries over from the first pass, so the quota applies to both passes
            // together.
            try
            {
                //remove unwanted
                for (int i = groupElements.Count - 1; i >= 0; i--)
                {
                    InsertedElement ie = groupElements[i];

                    if (null == ie || ie.XIndex == -1 || ie.YIndex == -1)
                    {
                        continue;
                    }

                    if (ie.XIndex <= xLength && ie.YIndex <= yLength)
                    {
                        if (fi.Id != groupElements[i].Fi.Id && null == coords[ie.XIndex - 1, ie.YIndex - 1])
                        {
                            DocumentUtils.DeleteElement(groupElements[i].Fi.Document, groupElements[i].Fi);
                            groupElements.RemoveAt(i);

                            deleted += 1;

                            if (deleted == elementsToDelete)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // Any exception in this pass is logged, not rethrown, so the caller goes on with
                // the list as modified so far.
                DebugUtils.WriteLine("private static void RemoveElementsFromGroupXYAuto(FamilyInstance fi, int elementsToDelete, ref List<InsertedElement> groupElements, XYZ[,] coords)", e);
            }
        }

        /// <summary>
        /// Updates group using information from extended schemas, (works on INSERTED elements, they are casted to FIs in operation)
        /// </summary>
        /// <param name="insertManager"></param>
        /// <param name="fi"></param>
        /// <param name="groupElements"></param>
        /// <param name="nrOfItems"></param>
        /// <param name="coords"></param>
        /// <param name="doc"></param>
        /// <param name="bindsToGroup"></param>
        /// <param name="l"></param>
        /// <param name="ungroupElements"></param>
        /// <param name="createHiddenGroup"></param>
        /// <param name="diffusers"></param>
        /// <param name="vgManager"></param>
        /// <param name="createVGGroup"></param>
        /// <returns></returns>
        public static List<InsertedElement> UpdateGroupElementsXYAuto(
            IElementInsertion insertManager,
            ref FamilyInstance fi, 
            List<InsertedElement> groupElements, 
            int nrOfItems, 
            XYZ[,] coords, 
            Document doc,
            string bindsToGroup,
            Level l = null,
            bool ungroupElements = false,
            bool createHiddenGroup = true,
            bool diffusers = false,
            IVirtualGridManager vgManager = null,
            bool createVGGroup = false)
        {
            // groupElements is modified in place through ref by the add and remove helpers, and
            // the same list is returned.
            int elementsInGroup = groupElements.Count;

            int addNumber = 0;
            int reduceNumber = 0;

            // change is the wanted count minus the current count. Example: 6 wanted with 4 present
            // adds 2; 3 wanted with 4 present removes 1.
            int change = nrOfItems - elementsInGroup;

            if (change > 0)
            {
                addNumber = change;
            }
            else if (change < 0)
            {
                reduceNumber = Math.Abs(change);
            }

            // always call to recalculate element since even if no items change the "pull" point can change location and then it has to be recalculated
            if (change == 0)
            {
                UpdateFamilySymbolIfNeededXY(fi, groupElements);
                UpdateGroupParametersXY(fi, groupElements);
            }
            else if (addNumber != 0)
            {
                // Adding may also delete members whose cell became null, and both helpers may move
                // fi to another member.
                AddElementsToGroupXY(insertManager, ref fi, addNumber, ref groupElements, coords, doc, l);

                // has to be called in any case of groups recalculation - copy params
                UpdateFamilySymbolIfNeededXY(fi, groupElements);
                // The symbol is aligned before parameters are copied, and both use fi as it stands
                // after the helper ran.
                UpdateGroupParametersXY(fi, groupElements);
            }
            else if (reduceNumber != 0)
            {
                RemoveElementsFromGroupXYAuto(ref fi, reduceNumber, ref groupElements, coords);

                // has to be called in any case of groups recalculation - copy params
                UpdateFamilySymbolIfNeededXY(fi, groupElements);
                UpdateGroupParametersXY(fi, groupElements);
            }

            //apply to schema group name
            string groupUniqueName = string.Empty;

            // With ungroupElements set, no grouping-schema data is written, and the virtual grid
            // and persistence steps still run.
            if (!ungroupElements)
            {
                if (createHiddenGroup)
                {
                    GroupToGroupBinding binding = new GroupToGroupBinding(GroupToGroupBindingType.ObjectToPalceHolder, bindsToGroup);
                
                    try
                    {
                        // The first member's existing GroupName is reused. An empty list throws
                        // into the catch and leaves an empty name, and MakeGroupXY then creates a
                        // new GUID name.
                        groupUniqueName = RvtGroup.GetGroup(groupElements[0].Fi);
                    }
                    catch
                    {
                    }

                    // The spatial element is looked up again from fi, which may have changed
                    // during the add or remove step.
                    RvtGroup.MakeGroupXY(groupElements, ElementInfoCS.GetSpatialElement(fi, false), string.Empty, binding, groupUniqueName, vgManager);
                }
            }

            // Works on subcomponents
            if (createVGGroup)
            {
                GroupToGroupBinding binding = new GroupToGroupBinding(GroupToGroupBindingType.PlaceHolderToObject, bindsToGroup);
                try
                {
                    // Reads the first member's GroupID. On failure groupUniqueName keeps the value
                    // set in the grouping step above, or empty.
                    groupUniqueName = RvtGroup.GetGroupID(groupElements[0].Fi);
                }
                catch
                {
                }

                // Subcomponent data is written only when a grid manager is given, because grid
                // info and extended info come from it.
                if (null != vgManager)
                {

                    RvtGroup.MakeGroupSubcomponents(groupElements, groupUniqueName, vgManager.GridInfo, ElementInfoCS.GetSpatialElement(fi, false), binding, vgManager.ExtendedInfo);
                }
            }

            // Persistence
            if (groupElements.Count > 0)
            {
                // The persistence record is keyed by GroupID for ordinary groups and by GroupName
                // when diffusers is set. It stores the ids of every current member and is then
                // serialized.
                if (!diffusers)
                {
                    GroupProjectInfoPersistence entity = GroupProjectInfoPersistence.Init(doc, true);
                    entity.SetGroupIds(RvtGroup.GetGroupID(groupElements[0].Fi), InsertedElement.ToElementIds(groupElements));
                    entity.Serialize(false);
                }
                else
                {
                    GroupProjectInfoPersistence entity = GroupProjectInfoPersistence.Init(doc, true);
                    entity.SetGroupIds(RvtGroup.GetGroup(groupElements[0].Fi), InsertedElement.ToElementIds(groupElements));
                    entity.Serialize(false);
                }
            }

            return groupElements;
        }

        /// <summary>
        /// Updates group elements so that all use the same symbol as selected FamilyInstance
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="groupElements"></param>
        public static void UpdateFamilySymbolIfNeededXY(FamilyInstance fi, IEnumerable<InsertedElement> groupElements)
        {
            // Each element whose type differs from fi's is changed in its own global transaction.
            // A failed change is swallowed and the transaction is still committed.
            foreach(InsertedElement element in groupElements)
            {
                if (element.Fi.Symbol.Id != fi.Symbol.Id)
                {
                    GlobalTransaction.StartTransaction();

                    try
                    {
                        element.Fi.ChangeTypeId(fi.Symbol.Id);
                    }
                    catch
                    {
                    }

                    GlobalTransaction.CommitTransaction();
                }
            }
        }

        /// <summary>
        /// Changes group element symbol based on passed symbol
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="groupElements"></param>
        public static void UpdateFamilySymbolIfNeeded(FamilyInstance fi, List<FamilyInstance> groupElements)
        {
            // Same type alignment as UpdateFamilySymbolIfNeededXY, for plain FamilyInstance lists.
            foreach (FamilyInstance element in groupElements)
            {
                if (element.Symbol.Id != fi.Symbol.Id)
                {
                    GlobalTransaction.StartTransaction();

                    try
                    {
                        element.ChangeTypeId(fi.Symbol.Id);
                    }
                    catch
                    {
                    }

                    GlobalTransaction.CommitTransaction();
                }
            }
        }

        /// <summary>
        /// Copies parameters from selected FamilyInstance to solected group
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="groupElements"></param>
        public static void UpdateGroupParametersXY(FamilyInstance fi, List<InsertedElement> groupElements)
        {
            // fi's parameters are captured once and restored onto every member, including fi
            // itself if it is in the list.
            List<ParameterInformation> info = ParameterInformation.SaveParameters(fi);

            foreach (InsertedElement element in groupElements)
            {
                ParameterInformation.RestoreParameters(element.Fi, info);
            }

            try
            {
                // All of fi's entities are copied to the members. The grouping schema's GUID, the
                // same one used by GetSchema, and one other GUID are passed as exceptGuids to
                // SetEntities.
                List<Entity> entities = EntityUtils.GetAllEntities(fi);
                List<FamilyInstance> instances = InsertedElement.ToFamilyInstances(groupElements);
                List<string> exceptGuids = new List<string>();
                exceptGuids.Add("580F22B8-8B8D-4C39-B7D4-88547D14CA57");
                exceptGuids.Add("AC2D1A6E-012E-487D-A751-B81D63F92ADC");

                EntityUtils.SetEntities(instances, entities, exceptGuids);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies parameters form selected FamilyInstance to selected group
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="groupElements"></param>
        public static void UpdateGroupParameters(FamilyInstance fi, List<FamilyInstance> groupElements)
        {
            // Copies only parameters; unlike UpdateGroupParametersXY, no extensible storage
            // entities are copied.
            List<ParameterInformation> info = ParameterInformation.SaveParameters(fi);

            foreach (FamilyInstance element in groupElements)
            {
                ParameterInformation.RestoreParameters(element, info);
            }
        }

        /// <summary>
        /// Converts FamilyInstance selected group to list of InsertedElement that at the same time has X/Y index saved as object variable
        /// </summary>
        /// <param name="groupElements"></param>
        /// <returns></returns>
        public static List<InsertedElement> GetGroupElementsXY(List<FamilyInstance> groupElements)
        {
            // Only instances whose grouping-schema XML holds both indexes are kept; the others are
            // dropped from the result.
            List<InsertedElement> elements = new List<InsertedElement>();

            int x;
            int y = -1;

            foreach (FamilyInstance fi in groupElements)
            {
                if (RvtGroup.GetXYIndex(fi, out x, out y))
                {
                    elements.Add(new InsertedElement(fi, 
                        LocationUtils.GetLocationPointPoint(fi), x, y));
                }
            }

            return elements;
        }

        /// <summary>
        /// Converts FamilyInstane selected group to list of InsertedElement that at the same time has X/Y index saved as object variable
        /// </summary>
        /// <param name="groupElements"></param>
        /// <returns></returns>
        public static List<InsertedElement> GetGroupElementsXY_VGGrid(List<FamilyInstance> groupElements)
        {
            // Same conversion as GetGroupElementsXY, but the indexes come from VGridSchema's
            // ElementInfo field through GetXYIndex_VG.
            List<InsertedElement> elements = new List<InsertedElement>();

            int x;
            int y = -1;

            foreach (FamilyInstance fi in groupElements)
            {
                if (RvtGroup.GetXYIndex_VG(fi, out x, out y))
                {
                    elements.Add(new InsertedElement(fi,
                        LocationUtils.GetLocationPointPoint(fi), x, y));
                }
            }

            return elements;
        }
    }
}
