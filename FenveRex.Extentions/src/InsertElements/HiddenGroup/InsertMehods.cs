/*
 * Provides Revit commands that place, edit, select and refresh virtual-grid "hidden groups" of
 * family instances laid out inside a room or space. To insert a group, the code resolves the space
 * from a chosen element, has the user pick a wall and a family type, and builds a VirtualGrid plus
 * VirtualGridInfo that yield the placement coordinates. SpecialGrid then places the instances,
 * RvtGroup tags them under a fresh GUID, and GroupProjectInfoPersistence stores the GUID with the
 * element ids, and sometimes a reference-plane id. VirtualGridManager, rebuilt from the first
 * placed instance, shows the parameter form. The static origin-family names are shared state that
 * SetPrefix must fill before LoadUnloadedFamilies reads them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Linq;

using NordeMex.ElementExtentions;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using Tallenex.Gui.Forms;
using Tallenex.Mui; 
using FenveRex.Extentions.BID.WallJoins;
using FenveRex.Extentions.BID.WallJoins.Enums;

using FenveRex.Extentions.Common;
using FenveRex.Extentions.Forms;
using FenveRex.Extentions.InsertElements.Grouping;
using FenveRex.Extentions.InsertElements.VirtualGrid;
using FenveRex.Extentions.InsertElements.VirtualGrid.Schemas;
using FenveRex.Extentions.Utilities;
using View = Autodesk.Revit.DB.View;

namespace FenveRex.Extentions.InsertElements.HiddenGroup
{
    public static class InsertMehods
    {
        #region Prefix
        /// <summary>
        /// Origin family name and its .rfa file name. SetPrefix builds both from the display unit
        /// system, and LoadUnloadedFamilies matches and loads by them. Being static, they hold
        /// whatever the last SetPrefix call produced.
        /// </summary>
        public static string OriginFamilyName;
        public static string OriginFileName;

        /// <summary>
        /// Picks a prefix from the unit system: METRIC gives "M_Planning_Origin" and
        /// "M_Planning_Origin.rfa", IMPERIAL gives "I_…", and any other value keeps the empty
        /// prefix, giving plain "Planning_Origin".
        /// </summary>
        public static void SetPrefix(Document doc)
        {            
            string prefix = "";
            switch (doc.DisplayUnitSystem)
            {
                case DisplayUnit.METRIC: prefix = "M_"; break;
                case DisplayUnit.IMPERIAL: prefix = "I_"; break;
            }
            OriginFamilyName = prefix + "Planning_Origin";
            OriginFileName = prefix + "Planning_Origin.rfa";
        }
        #endregion        
        #region Loading families

        /// <summary>
        /// Loads the origin family from the library only when no acceptable copy is already in the
        /// project. Every exception is written to the debug log and swallowed, so the caller gets
        /// no failure signal.
        /// </summary>
        public static void LoadUnloadedFamilies(UIApplication uiApp, string libraryPath)
        {
            try
            {
                Document doc = uiApp.ActiveUIDocument.Document;
                // Every family is checked and the loop does not stop at the first match, so all
                // same-named families run the check below.
                List<Element> allFamilies = new FilteredElementCollector(doc).OfClass(typeof(Family)).ToList();
                bool originFound = false;
                foreach (Element family in allFamilies)
                {
                    if (family != null && family.Name == OriginFamilyName)
                    {
                        // A family counts as present only when its hosting-behaviour parameter
                        // reads 0 (-1 is passed as the fallback when it cannot be read) and
                        // IsValidOriginFamily accepts it. That check opens the family document, so
                        // this test is costly per match.
                        int placement = family.GetParameterValueAsInteger(BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, -1);
                        if ((placement == 0) && (family as Family) != null && IsValidOriginFamily(family as Family))
                        {
                            originFound = true;
                        }
                    }
                }
                string libraryLocation = FenveRex.Extentions.Utilities.LibraryUtilities.GetLibraryLocation(doc.DisplayUnitSystem, libraryPath);
                libraryLocation = libraryPath;
                bool overrideExisting = false;
                LoadFamilyResult loadFamilyResult = LoadFamilyResult.Loaded;
                if (!originFound)
                {
                    // The file path is built by plain string concatenation, so libraryLocation
                    // must already end with a directory separator. overrideExisting is false, and
                    // the load result is written to loadFamilyResult but not read afterwards.
                    FamilyLoaderUtilities.LoadFamilyOverwriteExisting(uiApp, libraryLocation + OriginFileName, overrideExisting, out loadFamilyResult, ConfigAppDomain.GetComponentDisplayName());
                }
            }
            catch (Exception e1)
            {
                DebugUtils.WriteLine(e1);
            }
        }
        #endregion
        #region Insert hidden group
        /// <summary>
        /// Runs the full room-based insertion: space lookup, wall pick, type pick, grid
        /// computation, temporary floor, placement, grouping, persistence, then the edit form.
        /// Cancelled is returned only for a missing space or unbounded space. Other early exits,
        /// such as no element, no wall or no type, fall through to Succeeded.
        /// </summary>
        public static Result InsertHiddenGroup(UIApplication uiApp, string libraryPath, string formCaption = "")
        {
            Document doc = uiApp.ActiveUIDocument.Document;
            // Refreshes the static origin names for this document before any work.
            SetPrefix(doc);
            SpatialElement roomEl = null;
            // When this returns null, none of the steps below run and the method returns
            // Succeeded.
            Element elementInSpace = SelectionUtils.GetElementInSpace(uiApp.ActiveUIDocument);
            if (elementInSpace != null)
            {
                roomEl = elementInSpace.GetSpatialElement();
                if (roomEl == null)
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), MessageBoxIcon.Information, true, false);
                    return Result.Cancelled;
                }

                if (!roomEl.SpatialElementHasBounds())
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageVGNoSpaceBoundary"), MessageBoxIcon.Information, true, false);
                    return Result.Cancelled;
                }

                ObjectType objectType = ObjectType.Element;
                // The user is first asked to pick a wall element. If that yields nothing, a wall
                // is picked by point at the room location's Z height.
                Wall pickedWall = SelectionUtils.PromptUserToSelectInModel(uiApp.ActiveUIDocument, objectType, new NordeMex.ElementUtils.SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false), Localization.GetString("messageSelectWall")) as Wall;
                if (pickedWall == null)
                {
                    pickedWall = VGSelectionUtilities.PickWallByPoint(uiApp.ActiveUIDocument, LocationUtils.GetLocationPointPoint(roomEl).Z);
                }
                if (pickedWall != null)
                {
                // Selection is cleared before the type prompt, so the picked wall does not stay
                // selected.
                uiApp.ActiveUIDocument.Selection.Elements.Clear();
                List<int> visibleBic = new List<int>();
                HashSet<ElementId> availableTypes = new HashSet<ElementId>();
                // FillCategories fills availableTypes. Passing null as the category set differs
                // from the wall variant, which passes an empty set.
                Forms.CategoryBrowserForm.FillCategories(uiApp.ActiveUIDocument.Document, ref availableTypes, null, visibleBic);
                // The candidate types are narrowed with the extension's default hosting-behaviour
                // filter before the user chooses one.
                FamilySymbol fs = FamilySymbolSelectionUtils.PromptToSelectFamilySymbol(uiApp, Localization.GetString("FormSelectFamilyType"), availableTypes.FilterOutByFamilyHostingBehaviour(doc));
                if (fs != null)
                {
                    // The order of these four steps matters. The bounding rectangle is computed
                    // into the info, the info is then handed to the grid, the elevation is
                    // recomputed from the info origin, and the result is copied back so the info
                    // persisted later holds that elevation.
                    VirtualGrid.VirtualGrid virtualGrid = new VirtualGrid.VirtualGrid(doc, roomEl, pickedWall, fs);
                    VirtualGridInfo virtualGridInfo = new VirtualGridInfo(pickedWall);

                    virtualGrid.CalculateBoundingRectangle(doc, virtualGridInfo);
                    virtualGrid.SetInfo(virtualGridInfo);
                    virtualGrid.RecalculateDiffuserElevation(virtualGridInfo.Origin);
                    virtualGridInfo.Diffuser_Elevation = virtualGrid.Diffuser_Elevation;

                    // A temporary floor is created at the diffuser elevation, hidden in the active
                    // view, and handed to the insert manager through TmpFloor before placement. It
                    // is null when creation failed.
                    Floor tmpFloor = CreteTmpFloor(roomEl, virtualGridInfo.Diffuser_Elevation);

                    XYZ[,] coordinates = virtualGrid.CalculateCoordinates();
                    DiffuserInsertManager diffuserInsertManager = new DiffuserInsertManager();
                    diffuserInsertManager.TmpFloor = tmpFloor;
                    // Despite its name, viewPlan is a Level. It is looked up at the room level's
                    // elevation plus the diffuser elevation, and stays null when the room has no
                    // level. Example: level at 3.0 and diffuser elevation 2.7 looks up a level at
                    // 5.7.
                    Level viewPlan = null;
                    Level baseLevel = LevelUtils.GetLevel(roomEl);

                    if (baseLevel != null)
                    {
                        viewPlan = LevelUtils.GetLevelByElevation(baseLevel.Elevation + virtualGrid.Diffuser_Elevation, true, doc);
                    }
                    // An empty result means nothing could be placed, which leads to the
                    // hosting-behaviour message branch below.
                    List<InsertedElement> lstInsertedElement = SpecialGrid.PlaceOnCoords(diffuserInsertManager, doc, coordinates, fs, roomEl, viewPlan);
                    if (lstInsertedElement.Count > 0)
                    {
                        // The new GUID string is the single key that ties the group tag written on
                        // each subcomponent to the id list stored in project info, so both calls
                        // must receive the same value.
                        string refPlaneIndentificator = Guid.NewGuid().ToString();

                        RvtGroup.MakeGroupSubcomponents(lstInsertedElement, refPlaneIndentificator, virtualGridInfo, roomEl, null, new LockedGroupExtendInfo());

                        // Group ids are stored in project-level persistence and written with
                        // Serialize. UpdateAllVirtualGroups later enumerates the groups from this
                        // store.
                        GroupProjectInfoPersistence gsi = GroupProjectInfoPersistence.Init(doc);
                        gsi.SetGroupIds(refPlaneIndentificator, InsertedElement.ToElementIds(lstInsertedElement));
                        gsi.Serialize();

                        if (lstInsertedElement[0].Fi != null)
                        {
                            // The manager is rebuilt from the first placed instance, so its
                            // GridInfo comes from what was stored on that instance, not from the
                            // local virtualGridInfo.
                            VirtualGridManager hiddenGridManager = new VirtualGridManager(lstInsertedElement[0].Fi, diffuserInsertManager, roomEl);
                            if (hiddenGridManager.GridInfo != null)
                            {
                                if (tmpFloor != null)
                                {
                                    // Marks the grid as needing a replacement floor.
                                    // ManageHiddenGroup checks this flag to recreate a temporary
                                    // floor when the group is edited later.
                                    hiddenGridManager.GridInfo.FaceBasedReplaceWithFloor = true;
                                }
                                try
                                {
                                    // The elevation is recomputed from the instance's actual
                                    // location point. A failure here is ignored and the form is
                                    // still shown.
                                    hiddenGridManager.RecalculateDiffuserElevation(LocationUtils.GetLocationPointPoint(lstInsertedElement[0].Fi));
                                }
                                catch
                                {
                                }
                                // On this path the temporary floor is not deleted here; it stays
                                // with diffuserInsertManager, which the manager was built with.
                                // The delete below runs only when no form is shown.
                                return hiddenGridManager.ShowChangeParametersForm("");                               
                            }
                        }
                    }
                    else
                    {
                        // Chooses the message by the type's hosting behaviour, for example "no
                        // ceiling found" for ceiling-hosted types. Behaviours not listed show
                        // nothing.
                        FamilyHostingBehavior curHostBehavior = fs.GetFamilyHostingBehavior();
                        switch (curHostBehavior)
                        {
                            case FamilyHostingBehavior.None:
                                MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoElementsInserted"), MessageBoxIcon.Exclamation, true, false);
                                break;
                            case FamilyHostingBehavior.Wall:
                                MessageBoxUtilities.ShowMessage1("Can't insert wall based elements with this tool.", MessageBoxIcon.Exclamation, true, false);
                                break;
                            case FamilyHostingBehavior.Floor:                                
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoFloorFound"), MessageBoxIcon.Exclamation, true, false);                                
                                break;
                            case FamilyHostingBehavior.Ceiling:                                
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoCeilingFound"), MessageBoxIcon.Exclamation, true, false);                                
                                break;
                            case FamilyHostingBehavior.Roof:                                
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoRoofFound"), MessageBoxIcon.Exclamation, true, false);                                
                                break;
                            case FamilyHostingBehavior.Face:
                                MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoElementsInserted"), MessageBoxIcon.Exclamation, true, false);
                                break;
                        }
                    }
                    // Removes the temporary floor when nothing was placed or no grid info could be
                    // read back.
                    if (tmpFloor != null)
                    {
                        tmpFloor.DeleteElement();
                    }
                }
                }
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Creates a floor at the given elevation inside its own transaction and hides it in the
        /// active view when that view allows it. Any exception is swallowed and the floor, or null,
        /// is returned, and a transaction that was started is still committed.
        /// </summary>
        public static Floor CreteTmpFloor(SpatialElement spatialElement, double elevation)
        {
            Floor tmpFloor = null;
            // started records whether the catch still owns an open transaction.
            bool started = false;
            try
            {
                GlobalTransaction.StartTransaction();
                started = true;
                tmpFloor = SpecialGrid.CreateFloors(spatialElement, elevation);
                if (tmpFloor != null)
                {
                    // Hiding is attempted only when the floor is still visible and the view allows
                    // hiding it, so HideElements is not called needlessly or on a view that
                    // rejects it.
                    if (!tmpFloor.IsHidden(tmpFloor.Document.ActiveView) && tmpFloor.CanBeHidden(tmpFloor.Document.ActiveView))
                    {
                        View view = tmpFloor.Document.ActiveView;
                        List<ElementId> eids = new List<ElementId>();
                        eids.Add(tmpFloor.Id);
                        view.HideElements(eids);
                    }
                }
                // Cleared before the commit, so a commit that throws is not committed a second
                // time in the catch.
                started = false;
                GlobalTransaction.CommitTransaction();
            }
            catch
            {
                // The catch commits rather than rolling back, so a floor created before the
                // failure stays in the model and is returned.
                if (started)
                {
                    try
                    {
                        GlobalTransaction.CommitTransaction();
                    }
                    catch
                    {
                    }
                }
            }
            return tmpFloor;
        }
        #endregion
        #region Manage hidden group




        /// <summary>
        /// Opens the edit form for an existing hidden-group element, taken from the current
        /// selection or prompted for. It returns Cancelled when nothing is chosen, when no space is
        /// found, or when the space has no boundary.
        /// </summary>
        public static Result ManageHiddenGroup(UIApplication uiApp, string formCaption = "")
        {
            Document doc = uiApp.ActiveUIDocument.Document;
            FamilyInstance selHiddenGroup = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPrompt(doc, new VirtualGrid.HiddenGroupElementSelectionFilter());
            if (selHiddenGroup == null)
            {
                return Result.Cancelled;
            }

            // The refresh may return a different instance than the one selected, so the variable
            // is reassigned before anything else reads it. The view is then regenerated so later
            // geometry queries see the refreshed state.
            selHiddenGroup = UpdateRefreshBeforModifying(uiApp.ActiveUIDocument.Document, selHiddenGroup);
            DocumentRefreshUtils.RegenerateWithRefreshActiveView(uiApp.ActiveUIDocument.Document);

            try
            {
                // This probes the refreshed instance. If reading its category id throws, for
                // instance because Category is null, the command ends quietly with Succeeded.
                int cateIdInt = selHiddenGroup.Category.Id.IntegerValue;
            }
            catch
            {
                return Result.Succeeded;
            }
            SpatialElement roomEl = selHiddenGroup.GetSpatialElement();
            if (roomEl != null)
            {
                if (!roomEl.SpatialElementHasBounds())
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageVGmodifyNoBoundry"), MessageBoxIcon.Information, true, false);
                    return Result.Cancelled;
                }

                DiffuserInsertManager diffuserInsertManager = new DiffuserInsertManager();
                // The manager reads its GridInfo from the instance. Null grid info skips the form
                // and falls through to Succeeded.
                VirtualGridManager hiddenGridManager = new VirtualGridManager(selHiddenGroup, diffuserInsertManager, roomEl);
                if (hiddenGridManager.GridInfo != null)
                {

                    try
                    {
                        hiddenGridManager.RecalculateDiffuserElevation(LocationUtils.GetLocationPointPoint(selHiddenGroup));
                        // Mirrors InsertHiddenGroup. A grid flagged FaceBasedReplaceWithFloor gets
                        // a fresh temporary floor at its stored elevation, attached to the
                        // manager's insert manager. Any failure in this block is ignored and the
                        // form is still shown.
                        if (hiddenGridManager.GridInfo.FaceBasedReplaceWithFloor)
                        {
                            Floor tmpFloor = CreteTmpFloor(roomEl, hiddenGridManager.GridInfo.Diffuser_Elevation);
                            hiddenGridManager.InsertManager.TmpFloor = tmpFloor;
                        }
                    }
                    catch
                    {
                    }

                    return hiddenGridManager.ShowChangeParametersForm(formCaption);
                }
            }
            else
            {
                MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), MessageBoxIcon.Exclamation, true, false);
                return Result.Cancelled;
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Builds a detached VirtualGridManager, initialises it from the instance, and lets it
        /// rebuild the grid when the space changed, returning the instance to use afterwards.
        /// Exceptions are swallowed; if the refresh step throws, the input instance is returned
        /// unchanged. A null fi is returned as is.
        /// </summary>
        public static FamilyInstance UpdateRefreshBeforModifying(Document doc, FamilyInstance fi, bool checkBinding = true)
        {
            try
            {
                if (fi != null)
                {
                    VirtualGridManager vgManager = new VirtualGridManager(false);
                    vgManager.InintAndUpdateRefreshBeforeModifying(doc, fi);
                    fi = vgManager.RefreshVGridIfSpaceChanged(doc, vgManager, checkBinding);
                }
            }
            catch
            {
            }
            return fi;
        }

        /// <summary>
        /// Reads the "SpaceInfo" string from the instance's VGridSchema entity. It returns an empty
        /// string for a null instance, a missing schema, an invalid entity or any exception.
        /// </summary>
        public static string GetOriginalSpaceUID(FamilyInstance fi)
        {
            string spaceUID = "";
            try
            {
                if (fi != null)
                {
                    Schema schem = VGridSchema.GetSchema();
                    if (schem != null)
                    {
                        Autodesk.Revit.DB.ExtensibleStorage.Entity entity = fi.GetEntity(schem);
                        if ((entity != null) && entity.IsValid())
                        {
                            spaceUID = entity.Get<string>("SpaceInfo");
                        }
                    }
                }
            }
            catch
            {
            }
            return spaceUID;
        }

        /// <summary>
        /// Same lookup as GetOriginalSpaceUID, but against GroupingSchema, so it reads the space id
        /// stored by the grouping data instead of the virtual-grid data.
        /// </summary>
        public static string GetOriginalSpaceUID2(FamilyInstance fi)
        {
            string spaceUID = "";
            try
            {
                if (fi != null)
                {
                    Schema schem = GroupingSchema.GetSchema();
                    if (schem != null)
                    {
                        Autodesk.Revit.DB.ExtensibleStorage.Entity entity = fi.GetEntity(schem);
                        if ((entity != null) && entity.IsValid())
                        {
                            spaceUID = entity.Get<string>("SpaceInfo");
                        }
                    }
                }
            }
            catch
            {
            }
            return spaceUID;
        }

        /// <summary>
        /// Resolves integer element ids and keeps, in input order, those that pass the hidden-group
        /// filter and are family instances. Null or empty input gives an empty list. An exception
        /// stops the scan and returns what was collected so far.
        /// </summary>
        public static List<FamilyInstance> GetGroupElements(Document _doc, List<int> groupIds)
        {
            List<FamilyInstance> elList = new List<FamilyInstance>();
            try
            {
                if (_doc != null && groupIds != null && groupIds.Count > 0)
                {
                    ISelectionFilter sf = new VirtualGrid.HiddenGroupElementSelectionFilter();
                    foreach (int gid in groupIds)
                    {
                        Element groupMember = CollectorUtils.GetElement(_doc, gid);
                        if (sf.AllowElement(groupMember))
                        {
                            FamilyInstance fi = groupMember as FamilyInstance;
                            if (fi != null)
                            {
                                elList.Add(fi);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return elList;
        }

        /// <summary>
        /// Selects every hidden-group element in the chosen element's space that belongs to the
        /// same group and category. Nothing chosen returns Succeeded without changing the
        /// selection.
        /// </summary>
        public static Result SelectHddenGroupElementsInSpatialElementsSameGroup(UIApplication uiApp)
        {
            Document docRvt = uiApp.ActiveUIDocument.Document;

            ISelectionFilter filter = new VirtualGrid.HiddenGroupElementSelectionFilter();
            FamilyInstance fi = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPrompt(docRvt, filter);
            List<FamilyInstance> fiList = new List<FamilyInstance>();
            if (fi != null)
            {
                fiList.Add(fi);
            }

            if (fiList.Count > 0)
            {
                // Pairs each picked instance with its spatial element, drops those without one,
                // and reduces the spaces to distinct UniqueIds. Each space is then resolved once,
                // so duplicates never reach the collector. With one picked element, at most one
                // space results.
                var orderedSt = (from item in fiList select new { item, roomEl = item.GetSpatialElement() });
                var orderedWithNoNullRooms = (from item in orderedSt where item.roomEl != null select new { item.item, item.roomEl, uid = item.roomEl.UniqueId });
                var distinctByUidSpatialElements = orderedWithNoNullRooms.Select(b => b.uid).Distinct();

                List<SpatialElement> selectedSpatialElements = new List<SpatialElement>();
                foreach (var uidS in distinctByUidSpatialElements)
                {
                    SpatialElement maSE = CollectorUtils.GetElement(docRvt, uidS) as SpatialElement;
                    if (maSE != null)
                    {
                        selectedSpatialElements.Add(maSE);
                    }
                }
                // The current selection is cleared before the new one is set, even when the branch
                // below ends with the no-space message.
                uiApp.ActiveUIDocument.Selection.Elements.Clear();                

                if (selectedSpatialElements.Count > 0)
                {
                    #region same virtual grid possitions
                    // Restricts the result to the picked element's groups and to the category of
                    // the first picked element.
                    List<string> uniqueGroups = RvtGroup.GetUniqueGroupsFromElements(fiList);

                    List<FamilyInstance> subcomponents = VirtualGridSubcomponent.GetAllVGSubcomponentsInSpatialElements(selectedSpatialElements, uniqueGroups, new List<int>() { fiList[0].Category.Id.IntegerValue }, filter);
                    NordeMex.ElementUtils.SelectionUtils.SelectElements(uiApp.ActiveUIDocument, subcomponents, true);
                    #endregion
                }
                else
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), MessageBoxIcon.Exclamation, true, false);
                    return Result.Cancelled;
                }
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Multi-element version of the command above. It accepts any family instance through
        /// FamilyInstanceFilter and uses that same filter for the search.
        /// </summary>
        public static Result SelectHddenGroupElementsInSpatialElements(UIApplication uiApp)
        {
            Document docRvt = uiApp.ActiveUIDocument.Document;

            ISelectionFilter filter = new NordeMex.ElementUtils.SelectionFilter.FamilyInstanceFilter();
            List<FamilyInstance> fiList = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPromptMulti(docRvt, filter);

            if (fiList.Count > 0)
            {
                var orderedSt = (from item in fiList select new { item, roomEl = item.GetSpatialElement() });
                var orderedWithNoNullRooms = (from item in orderedSt where item.roomEl != null select new { item.item, item.roomEl, uid = item.roomEl.UniqueId });
                var distinctByUidSpatialElements = orderedWithNoNullRooms.Select(b => b.uid).Distinct();

                List<SpatialElement> selectedSpatialElements = new List<SpatialElement>();
                foreach (var uidS in distinctByUidSpatialElements)
                {
                    SpatialElement maSE = CollectorUtils.GetElement(docRvt, uidS) as SpatialElement;
                    if (maSE != null)
                    {
                        selectedSpatialElements.Add(maSE);
                    }
                }
                uiApp.ActiveUIDocument.Selection.Elements.Clear();                

                if (selectedSpatialElements.Count > 0)
                {
                    #region same virtual grid possitions
                    // Passes null in the group argument where the single-element command passes
                    // the picked elements' groups.
                    List<string> minMax = null;

                    // Collects the distinct category ids of all picked elements, so one pick per
                    // category is enough to include that category.
                    List<int> catIds = (from item in fiList where item != null select item.Category.Id.IntegerValue).Distinct().ToList();
                    List<FamilyInstance> subcomponents = VirtualGridSubcomponent.GetAllVGSubcomponentsInSpatialElements(selectedSpatialElements, minMax, catIds, filter);

                    NordeMex.ElementUtils.SelectionUtils.SelectElements(uiApp.ActiveUIDocument, subcomponents, true);
                    #endregion
                }
                else
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), MessageBoxIcon.Exclamation, true, false);
                    return Result.Cancelled;
                }
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Wall-hosted counterpart of InsertHiddenGroup. It records the clicked point to decide
        /// which wall end the grid starts from, sets up the insert manager for wall hosting, and
        /// stores the grid's reference-plane id with the group. No temporary floor is created here,
        /// and exceptions anywhere end in Succeeded.
        /// </summary>
        public static Result InsertVirtualGroupOnWall(UIApplication uiApp, string formCaption)
        {
            try
            {
                Document doc = uiApp.ActiveUIDocument.Document;
                SpatialElement roomEl = null;
                Element elementInSpace = SelectionUtils.GetElementInSpace(uiApp.ActiveUIDocument);
                if (elementInSpace != null)
                {
                    roomEl = elementInSpace.GetSpatialElement();
                    if (roomEl == null)
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), MessageBoxIcon.Information, true, false);
                        return Result.Cancelled;
                    }

                    if (!roomEl.SpatialElementHasBounds())
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageVGNoSpaceBoundary"), MessageBoxIcon.Information, true, false);
                        return Result.Cancelled;
                    }

                    XYZ pickedPoint = null;

                    ObjectType objectType = ObjectType.Element;
                    // This overload also returns the clicked point through pickedPoint. The
                    // fallback pick below supplies it as an out value.
                    Wall pickedWall = SelectionUtils.PromptUserToSelectInModel(uiApp.ActiveUIDocument, objectType, new NordeMex.ElementUtils.SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false), Localization.GetString("messageSelectWall"), ref pickedPoint) as Wall;

                    if (pickedWall == null)
                    {
                        pickedWall = VGSelectionUtilities.PickWallByPoint(uiApp.ActiveUIDocument, LocationUtils.GetLocationPointPoint(roomEl).Z, out pickedPoint);
                    }

                    if (pickedWall != null)
                    {
                        uiApp.ActiveUIDocument.Selection.Elements.Clear();
                        List<int> visibleBic = new List<int>();
                        HashSet<ElementId> availableTypes = new HashSet<ElementId>();
                        HashSet<BuiltInCategory> filterByCategories = new HashSet<BuiltInCategory>();

                        CategoryBrowserForm.FillCategories(uiApp.ActiveUIDocument.Document, ref availableTypes, filterByCategories, visibleBic);
                        // Passes an explicit list of hosting behaviours (Wall, Face, None) to the
                        // filter, where the room variant uses the default.
                        FamilySymbol fs = FamilySymbolSelectionUtils.PromptToSelectFamilySymbol(uiApp, formCaption, availableTypes.FilterOutByFamilyHostingBehaviour(doc, new List<FamilyHostingBehavior> { FamilyHostingBehavior.Wall, FamilyHostingBehavior.Face, FamilyHostingBehavior.None }));
                        if (fs != null)
                        {
                            VirtualGrid.VirtualGrid virtualGrid = new VirtualGrid.VirtualGrid(doc, roomEl, pickedWall, fs);
                            virtualGrid.wallEnd = WallEndType.Start;
                            virtualGrid.WallBased = true;
                            // The end is derived from the clicked point, overriding the Start
                            // value set just above. It is then copied into the info so the grid
                            // and its persisted data agree.
                            virtualGrid.wallEnd = WallUtilities.GetWallEndFromClickedPoint(pickedWall, pickedPoint);

                            VirtualGridInfo virtualGridInfo = new VirtualGridInfo(pickedWall, true);
                            virtualGridInfo.WallEnd = virtualGrid.wallEnd;
                            // Uses the wall-specific rectangle calculation and the info created
                            // with its wall flag set. Otherwise the same order as the room
                            // insertion applies: rectangle, SetInfo, elevation, copy back.
                            virtualGrid.CalculateBoundingRectangleWall(doc, virtualGridInfo);
                            virtualGrid.SetInfo(virtualGridInfo);
                            virtualGrid.RecalculateDiffuserElevation(virtualGridInfo.Origin);
                            virtualGridInfo.Diffuser_Elevation = virtualGrid.Diffuser_Elevation;

                            XYZ[,] coordinates = virtualGrid.CalculateCoordinates();
                            DiffuserInsertManager diffuserInsertManager = new DiffuserInsertManager();
                            diffuserInsertManager.WallBased = true;
                            diffuserInsertManager.Host = pickedWall;
                            // The insert manager is marked wall-based and given the wall as host,
                            // plus the direction from the wall into the space.
                            diffuserInsertManager.VectorToSpace = virtualGrid.GetVectorFromWallToSpatialElement();
                            FamilyHostingBehavior curHostBehavior = fs.GetFamilyHostingBehavior();
                            // Compares document paths to detect a wall from a linked model. Hosted
                            // types are refused on such walls, while unhosted types (None)
                            // continue.
                            if ((doc.PathName != pickedWall.Document.PathName) && (curHostBehavior != FamilyHostingBehavior.None))
                            {
                                MessageBoxUtilities.ShowMessage1("Can't insert elements on linked wall.\nThis is an Autodesk bug in Revit 2013.\nTo insert elements on linked wall please use 2012 version of Revit and this tool, or wait for bugfix from Autodesk.", MessageBoxIcon.Information, true, false);
                                return Result.Cancelled;
                            }
                            try
                            {
                                #region Get the level for the new diffusers
                                Level viewPlan = null;
                                Level baseLevel = LevelUtils.GetLevel(roomEl);
                                if (baseLevel != null)
                                {
                                    viewPlan = LevelUtils.GetLevelByElevation(baseLevel.Elevation + virtualGrid.Diffuser_Elevation, true, doc);
                                }
#endregion
                                List<InsertedElement> lstInsertedElement = SpecialGrid.PlaceOnCoords(diffuserInsertManager, doc, coordinates, fs, roomEl, viewPlan);
                                if (lstInsertedElement.Count > 0)
                                {
                                    // The elevation is refreshed from the first placed instance
                                    // before grouping, so the info stored on the group holds the
                                    // real placed height rather than the computed one.
                                    virtualGrid.RecalculateDiffuserElevation(LocationUtils.GetLocationPointPoint(lstInsertedElement[0].Fi));
                                    virtualGridInfo.Diffuser_Elevation = virtualGrid.Diffuser_Elevation;
                                    string refPlaneIndentificator = Guid.NewGuid().ToString();
                                    RvtGroup.MakeGroupSubcomponents(lstInsertedElement, refPlaneIndentificator, virtualGridInfo, roomEl, null, new LockedGroupExtendInfo());
                                    GroupProjectInfoPersistence gsi = GroupProjectInfoPersistence.Init(doc);
                                    // Unlike the room insertion, the reference-plane id is stored
                                    // with the group. UpdateAllVirtualGroups uses it to delete the
                                    // plane once none of the group's elements remain.
                                    gsi.SetGroupIds(refPlaneIndentificator, InsertedElement.ToElementIds(lstInsertedElement), virtualGridInfo.ReferencePlaneId);
                                    gsi.Serialize();
                                    if (lstInsertedElement[0].Fi != null)
                                    {
                                        VirtualGridManager hiddenGridManager = new VirtualGridManager(lstInsertedElement[0].Fi, diffuserInsertManager, roomEl);
                                        if (hiddenGridManager.GridInfo != null)
                                        {
                                            try
                                            {
                                                hiddenGridManager.RecalculateDiffuserElevation(LocationUtils.GetLocationPointPoint(lstInsertedElement[0].Fi));
                                            }
                                            catch
                                            {
                                            }
                                            return hiddenGridManager.ShowChangeParametersForm("");
                                        }
                                    }
                                }
                                else
                                {
                                    // Wall-hosted types produce no message here, and every case
                                    // returns Cancelled.
                                    FamilyHostingBehavior curHostBehavior2 = fs.GetFamilyHostingBehavior();
                                    switch (curHostBehavior2)
                                    {
                                        case FamilyHostingBehavior.None:
                                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoElementsInserted"), MessageBoxIcon.Exclamation, true, false);
                                            break;
                                        case FamilyHostingBehavior.Wall:
                                            break;                                        
                                        case FamilyHostingBehavior.Floor:
                                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoFloorFound"), MessageBoxIcon.Exclamation, true, false);
                                            break;
                                        case FamilyHostingBehavior.Ceiling:
                                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoCeilingFound"), MessageBoxIcon.Exclamation, true, false);
                                            break;
                                        case FamilyHostingBehavior.Roof:
                                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoRoofFound"), MessageBoxIcon.Exclamation, true, false);
                                            break;
                                        case FamilyHostingBehavior.Face:
                                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoElementsInserted"), MessageBoxIcon.Exclamation, true, false);
                                            break;
                                    }
                                    return Result.Cancelled;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Walks every group in project persistence under a progress bar. For each group, it
        /// refreshes through the first surviving member. When no member survives, it deletes the
        /// group's stored reference plane. Failures inside one group are swallowed and the loop
        /// moves on, and the bar advances once per group.
        /// </summary>
        public static Result UpdateAllVirtualGroups(UIApplication uiApp, string progressMessage)
        {
            try
            {
                if (uiApp != null)
                {
                    Document doc = uiApp.ActiveUIDocument.Document;
                    GroupProjectInfoPersistence gili = GroupProjectInfoPersistence.Init(doc);
                    Dictionary<string, Tuple<List<int>, int>> groups = gili.GetAllGroups();
                    var hiddenGroupFilter = new HiddenGroupElementSelectionFilter();
                    if (groups != null && groups.Count > 0)
                    {
                        Progress.Show(progressMessage, true);
                        Progress.ProgressInit(groups.Count);
                        foreach (KeyValuePair<string, Tuple<List<int>, int>> item in groups)
                        {
                            try
                            {
                                int notFoundCount = 0;
                                // Members are checked in stored order. The loop stops after the
                                // first member that exists and passes the filter, so that one
                                // member is refreshed for the whole group.
                                foreach (var elemId in item.Value.Item1)
                                {
                                    Element fiEl = CollectorUtils.GetElement(doc, elemId);
                                    if (fiEl != null && hiddenGroupFilter.AllowElement(fiEl))
                                    {
                                        try
                                        {
                                            UpdateRefreshBeforModifying(uiApp.ActiveUIDocument.Document, fiEl as FamilyInstance);
                                            break;
                                        }
                                        catch
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        notFoundCount++;
                                    }
                                }
                                try
                                {
                                    // Because the loop breaks on the first found member,
                                    // notFoundCount can equal the member count only when no member
                                    // was found. Example: ids [10, 11, 12] with none resolving
                                    // gives 3 == 3, and the plane is removed. If 11 resolves, the
                                    // count stops at 1. Groups stored without a plane carry the
                                    // invalid id and are skipped.
                                    if (notFoundCount == item.Value.Item1.Count && item.Value.Item2 != ElementId.InvalidElementId.IntegerValue)
                                    {
                                        try
                                        {
                                            Element re = CollectorUtils.GetElement(doc, item.Value.Item2);
                                            // Only a reference plane is deleted, so a reused id
                                            // pointing at another element type is left alone.
                                            if (re is ReferencePlane)
                                            {
                                                re.DeleteElement();
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                            catch
                            {
                            }
                            Progress.ProgressNext();
                        }
                        Progress.Hide();
                    }
                    else
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoVirtualGroupsInProject"), MessageBoxIcon.Information, true, false);
                    }
                }
            }
            catch
            {
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Accepts a family only if its family document has a family parameter named exactly
        /// "Wall". Any exception gives false.
        /// </summary>
        public static bool IsValidOriginFamily(Family family)
        {
            bool valid = false;
            try
            {
                if (family != null)
                {
                    // EditFamily opens a separate family document. Revit does not allow this while
                    // the project has an open transaction, so a call from inside one fails, the
                    // exception is swallowed, and the result is false.
                    Document doc = (family as Element).Document.EditFamily(family);
                    try
                    {
                        if (doc != null && doc.IsFamilyDocument)
                        {
                            foreach (FamilyParameter item in doc.FamilyManager.Parameters)
                            {
                                if (item != null && item.Definition.Name == "Wall")
                                {
                                    valid = true;
                                    break;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The opened family document is always closed without saving, including
                        // after a match or an exception during the parameter scan.
                        doc.Close(false);
                    }
                }
            }
            catch
            {
            }
            return valid;
        }

        #endregion
    }
}
