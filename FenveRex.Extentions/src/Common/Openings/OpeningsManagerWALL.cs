/*
 * Compares the opening records kept in a project store with the walls, windows, doors and opening
 * instances in the Revit model, and then applies the changes chosen in an element browser.
 * CollectInitailDataComareWithReal resolves each stored record to its elements and flags it as
 * deleted, resized, moved or rehosted. It also finds windows that still lack an opening and
 * returns browser rows together with a relations table and an additional-info table. The three
 * Proccess methods act on the records the user chose: they insert missing openings, delete
 * orphaned ones, and correct host, size and position, or restore stored values in the Undo
 * variant. All methods share the store loaded in the constructor, which the processing methods
 * write back with Serialize(false). IsValidPosition is the position test used by both the collect
 * and process steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NordeMex.GlobalConstants;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Tallenex.Gui.Forms;
using Tallenex.Mui;
using Tallenex.Products;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Openings.Controllers;
using FenveRex.UnitUtilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using NordeMex.Utilities;

namespace FenveRex.Extentions.Common.Openings
{


    /// <summary>
    /// Class which manages openings
    /// </summary>
    public class OpeningsManagerWALL
    {
        /// <summary>
        /// Record store loaded once per manager. Every method reads records from it and resolves
        /// them to elements through GetElements. The processing methods update and remove records
        /// in it and then persist it, so a caller that swaps it through the property changes what
        /// all later calls see.
        /// </summary>
        private OpeningsProjectInfoPersistence _openingsPersistance;
        /// <summary>
        /// Host document. Wall collectors run against it, FixDimension converts units against it,
        /// and its PathName is compared with a window's document to tell local windows from linked
        /// ones.
        /// </summary>
        private Document _currentDocument;
        /// <summary>
        /// Return opening manager
        /// </summary>
        public OpeningsProjectInfoPersistence OpeningsPersistance
        {
            get { return _openingsPersistance; }
            // Replacing the store here affects every later collect or process call. None of them
            // checks for null before using it.
            set { _openingsPersistance = value; }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="currentDocument"></param>
        public OpeningsManagerWALL(Document currentDocument)
        {
            // The store is initialised before the document is kept. Every method dereferences it
            // without a null check, so construction must succeed before any collect or process
            // call.
            _openingsPersistance = OpeningsProjectInfoPersistence.Init(currentDocument, true);
            _currentDocument = currentDocument;
        }

        #region Collect Information

        /// <summary>
        /// For each stored record it resolves the wall, window, opening and link instance, and
        /// flags the opening Delete, ChangeDimension, ChangePosition or ChangeHost. It emits an
        /// opening row and at most one row per wall. It then asks for windows that still need an
        /// opening and emits Add rows for them. Any exception escaping the per-record handling ends
        /// collection, and the rows gathered up to that point are returned.
        /// </summary>
        public List<Tuple<ElementInfoCS, DataRow>> CollectInitailDataComareWithReal(
            List<DocumentInfo> SelectedLinkedDocumentInformationData, out List<OpeningInfo> allChangedOpenings,
            out DataTable ElementRelations, out DataTable AditionalInfo)

        {
            // The out tables are built before the try block, so the caller always gets them with
            // their columns, even when collection stops early. AditionalInfo gets one row per
            // opening, keyed by UniqueId, or by openingUID for rows not yet placed.
            AditionalInfo = new DataTable();
            AditionalInfo.Columns.Add(GlobalConstantsBid.ColumnName_ElementID);
            AditionalInfo.Columns.Add(GlobalConstantsBid.ColumnName_JoinsToElementID);
            AditionalInfo.Columns.Add(GlobalConstantsBid.ColumnName_OpeningInfo, typeof(OpeningInfo));
            AditionalInfo.Columns.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName, typeof(ElementChangeType));
            AditionalInfo.Columns.Add(GlobalConstantsBid.ColumnName_UNIQUE_ID, typeof(string));
            AditionalInfo.Columns.Add(GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW, typeof(bool));
            // Each relation row pairs an opening UID with the UniqueId of the wall it cuts.
            // Existing openings and proposed new ones both add a pair.
            ElementRelations = new DataTable();
            ElementRelations.Columns.Add(GlobalConstantsBid.ColumnName_ElementID);
            ElementRelations.Columns.Add(GlobalConstantsBid.ColumnName_JoinsToElementID);
            List<OpeningInfo> allOpenings = new List<OpeningInfo>();
            List<Tuple<ElementInfoCS, DataRow>> result = new List<Tuple<ElementInfoCS, DataRow>>();
            // This table only serves as a schema and row factory. Rows made with NewRow are handed
            // out inside the result tuples and are never added to its Rows collection.
            DataTable DataTableXml = new DataTable();
            allChangedOpenings = new List<OpeningInfo>();
            try
            {
                DataTableXml.Columns.Add(GlobalConstantsBid.ColumnName_OpeningInfo, typeof(OpeningInfo));
                DataTableXml.Columns.Add(GlobalConstantsBid.ColumnName_ElementUID, typeof(string));
                DataTableXml.Columns.Add(GlobalConstantsBid.ColumnName_WindowUID, typeof(string));
                DataTableXml.Columns.Add(GlobalConstantsBid.ColumnName_OpeningUID, typeof(string));
                DataTableXml.Columns.Add(GlobalConstantsBid.ColumnName_OpeningCutsUID, typeof(string));
                DataTableXml.Columns.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName, typeof(ElementChangeType));
                DataTableXml.Columns.Add(GlobalConstantsBid.ColumnName_ChangeTypeWindow, typeof(ElementChangeType));
                DataTableXml.Columns.Add(GlobalConstantsBid.ColumnName_UNIQUE_ID, typeof(string));
                DataTableXml.Columns.Add(GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW, typeof(bool));
                DataTableXml.Columns.Add(GlobalConstantsBid.ColumnName_PelreLiaHasWHParam, typeof(bool));
                DataTableXml.Columns.Add(GlobalConstantsBid.ZALTEZARowVisible_ParameterName, typeof(bool));
                List<string> undoDeleted = new List<string>();
                List<string> undoAdded = new List<string>();

                //collect all alone standing openings from the current document
                List<Element> candidateWindows = new List<Element>();
                // Collects every placed window and door instance in the host document. Element
                // types are excluded so that only instances can be matched against records.
                FilteredElementCollector collector = new FilteredElementCollector(_currentDocument);
                ElementMulticategoryFilter multiCategoryFilterOpening = new ElementMulticategoryFilter(new List<BuiltInCategory>()
                {
                    BuiltInCategory.OST_Windows,
                    BuiltInCategory.OST_Doors
                });
                List<Element> standingOpenings = collector
                    .WherePasses(multiCategoryFilterOpening)
                    .WhereElementIsNotElementType()
                    .ToList();
                candidateWindows.AddRange(standingOpenings);
                // Nested windows are dropped, so only free-standing instances remain. This list is
                // both the lookup set for local records and the pool from which windows without an
                // opening are later proposed.
                candidateWindows = CommonOpening.FilterOutNestedWindows(candidateWindows);


                // With links selected, records are looked up from the linked documents. Otherwise
                // they come from the local candidate windows, plus the records whose window is
                // local. The two local lists are merged by openingUID, so a record returned by
                // both calls is added once.
                if(SelectedLinkedDocumentInformationData != null)
                {
                    allOpenings = _openingsPersistance.GetAllOpeningInfo(SelectedLinkedDocumentInformationData);
                }
                else
                {
                    allOpenings = _openingsPersistance.GetAllOpeningInfo(candidateWindows);

                    List<OpeningInfo> ListAllLocal = _openingsPersistance.GetAllOpeningInfoWithLocalWindow();
                    foreach (var opInfo in ListAllLocal)
                    {
                        if (!allOpenings.Any(x=>x.openingUID==opInfo.openingUID))
                        {
                            allOpenings.Add(opInfo);
                        }
                    }
                }
                

                // Holds windows whose recorded opening no longer exists. They are added back to
                // the local window pool further down, so that a new opening can be proposed for
                // them.
                List<Element> toRemoveOpenings = new List<Element>();
                foreach (OpeningInfo item in allOpenings)
                {
                    Element opening = null;
                    Instance linkInstance = null;
                    Element window = null;
                    Element wall = null;

                    // For the stored info this resolves the host wall, the source window or door,
                    // the opening instance, and the link instance whose transform maps linked
                    // coordinates into this document. Any of the four may come back null.
                    _openingsPersistance.GetElements(item, out wall, out window, out opening, out linkInstance);
                    // These two rows are replaced by fresh NewRow calls further down before
                    // anything reads them. Only the values written in the later try blocks reach
                    // the result.
                    DataRow row = DataTableXml.NewRow();
                    DataRow rowOpeningCuttingFace = DataTableXml.NewRow();

                    row[GlobalConstantsBid.ColumnName_OpeningInfo] = item;
                    row[GlobalConstantsBid.ColumnName_ElementUID] = item.openingUID;
                    row[GlobalConstantsBid.ColumnName_WindowUID] = item.formOpeningFromUID;
                    row[GlobalConstantsBid.ColumnName_OpeningUID] = item.openingUID;
                    row[GlobalConstantsBid.ColumnName_OpeningCutsUID] = item.openingCutsUID;

                    row[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.None;
                    row[GlobalConstantsBid.ColumnName_ChangeTypeWindow] = ElementChangeType.None;

                    rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_OpeningInfo] = item;
                    rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_ElementUID] = item.formOpeningFromUID;
                    rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_WindowUID] = item.formOpeningFromUID;
                    rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_OpeningUID] = item.openingUID;
                    rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_OpeningCutsUID] = item.openingCutsUID;

                    rowOpeningCuttingFace[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.None;
                    rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_ChangeTypeWindow] = ElementChangeType.None;

                    rowOpeningCuttingFace[GlobalConstantsBid.ZALTEZARowVisible_ParameterName] = false;

                    // Change types default to None. They become Delete/None only for a record
                    // whose opening still exists but whose window is gone.
                    ElementChangeType isRemoved = ElementChangeType.None;
                    ElementChangeType isRemovedWin = ElementChangeType.None;
                    // Cases: opening missing, which skips the record and queues its window if that
                    // still exists; opening present but window missing, which marks Delete and
                    // still emits rows; both present, which runs the size, position and host
                    // checks below. For example, a record whose opening was deleted by hand but
                    // whose window remains ends up in toRemoveOpenings and reappears as an Add
                    // row.
                    if (window == null || opening == null)
                    {
                        if (opening == null)
                        {
                            if (window != null && opening == null)
                            {
                                toRemoveOpenings.Add(window);
                            }
                            undoDeleted.Add(item.openingUID);
                            continue;
                        }

                        // The window UID is collected for an opening whose window has vanished.
                        // Its rows go out with the Delete mark, and the checks below are skipped
                        // because window is null.
                        isRemoved = ElementChangeType.Delete;
                        isRemovedWin = ElementChangeType.None;
                        undoAdded.Add(item.formOpeningFromUID);

                    }

                    // Browser wrappers for the opening and its wall. The wall may be null here, so
                    // the wall row is emitted only after wallInfo.Element is checked.
                    ElementInfoCS oppening = new ElementInfoCS(opening, true);
                    ElementInfoCS wallInfo = new ElementInfoCS(wall, true);
                    try
                    {
                        // Opening row: keyed by openingUID, visible (the ZALTEZA column is true)
                        // and carrying the change types chosen above. Later checks may overwrite
                        // the opening change type.
                        row = DataTableXml.NewRow();
                        row[GlobalConstantsBid.ColumnName_OpeningInfo] = item;
                        row[GlobalConstantsBid.ColumnName_ElementUID] = item.openingUID;
                        row[GlobalConstantsBid.ColumnName_WindowUID] = item.formOpeningFromUID;
                        row[GlobalConstantsBid.ColumnName_OpeningUID] = item.openingUID;
                        row[GlobalConstantsBid.ColumnName_OpeningCutsUID] = item.openingCutsUID;

                        row[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = isRemoved;
                        row[GlobalConstantsBid.ColumnName_ChangeTypeWindow] = isRemovedWin;

                        row[GlobalConstantsBid.ZALTEZARowVisible_ParameterName] = true;

                        row[GlobalConstantsBid.VIRTUAL_ROW] = false;
                    }
                    catch { }
                    try
                    {
                        // Wall row: it shares the record's UIDs, but its ElementUID is
                        // openingCutsUID and it is hidden. It enters the result only if no row for
                        // that wall is listed yet.
                        rowOpeningCuttingFace = DataTableXml.NewRow();
                        rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_OpeningInfo] = item;
                        rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_ElementUID] = item.openingCutsUID;
                        rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_WindowUID] = item.formOpeningFromUID;
                        rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_OpeningUID] = item.openingUID;
                        rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_OpeningCutsUID] = item.openingCutsUID;

                        rowOpeningCuttingFace[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = isRemoved;
                        rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_ChangeTypeWindow] = isRemovedWin;

                        rowOpeningCuttingFace[GlobalConstantsBid.ZALTEZARowVisible_ParameterName] = false;
                    }
                    catch { }

                    

                    try
                    {
                        // The checks run only when the window exists. For a Delete-marked record
                        // this block is skipped and the rows are emitted with the Delete mark.
                        if (window != null)
                        {
                            // If no suitably sized opening exists for the window, the opening is
                            // flagged ChangeDimension. Later position or host checks can overwrite
                            // this flag in the same row.
                            bool sizeStatus = CommonOpening.CheckIfExistsGoodOpening(window, new List<Element>() { opening });
                            if (!sizeStatus)
                            {
                                row[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.ChangeDimension;
                            }

                            // The window's insertion point is mapped through the link transform
                            // into host coordinates. Openings and walls live in the host document,
                            // so both comparisons need one coordinate system.
                            XYZ windowLoc = LocationUtils.GetLocationPointPoint(window);
                            XYZ windowLocationPoint = windowLoc;
                            if (linkInstance != null)
                                windowLocationPoint = linkInstance.GetTransform().OfPoint(windowLoc);
                            // The window's bounding box is taken in its own document and, for a
                            // linked window, transformed corner by corner. After a rotation the
                            // transformed Min can exceed Max on some axes: a 180° turn about Z
                            // maps Min (0,0,0) and Max (1,1,1) to (0,0,0) and (-1,-1,1). So the
                            // pair is fixed before it forms an Outline.
                            var sz = window.get_BoundingBox(null);
                            var mi = sz.Min;
                            var ma = sz.Max;
                            var face = (window as FamilyInstance).FacingOrientation;
                            if (linkInstance != null)
                            {
                                mi = linkInstance.GetTransform().OfPoint(sz.Min);
                                ma = linkInstance.GetTransform().OfPoint(sz.Max);
                                BoundingBoxUtils.FixBBoxMinMax(ref mi, ref ma);
                            }
                            // With no recorded wall, the candidates are walls whose boxes meet the
                            // window box, expanded against the facing direction and then narrowed
                            // by the linked or local validity filter. Each wall where the opening
                            // is off the projected window point sets ChangePosition and writes
                            // that wall's UniqueId into OpeningCutsUID, so the last such wall
                            // wins.
                            if (wall == null)
                            {
                                face = (window as FamilyInstance).FacingOrientation;
                                var box = new Outline(mi, ma);
                                BoundingBoxUtils.ExpandBBoxTwoTimes(ref box, face.Negate(),linkInstance);
                                var filter = new BoundingBoxIntersectsFilter(box);
                                var fecw = new FilteredElementCollector(_currentDocument);
                                IList<Wall> walls = fecw.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType()
                                    .WherePasses(filter).Cast<Wall>().ToList();

                                if(SelectedLinkedDocumentInformationData != null)
                                {
                                    walls = CommonOpening.GetValidWallsForLinkedWindow(walls, linkInstance, window);
                                }
                                else
                                {
                                    walls = CommonOpening.GetValidWallsForLocalWindow(walls, window);
                                }

                                foreach (var wall1 in walls)
                                {
                                    if (!IsValidPosition(opening, windowLocationPoint, wall1, out XYZ offset))
                                    {
                                        row[GlobalParametersOpenings.ChangeTypeOpeningFiledName] =
                                                ElementChangeType.ChangePosition;
                                        row[GlobalConstantsBid.ColumnName_OpeningCutsUID] = wall1.UniqueId;
                                    }
                                }
                            }
                            else
                            {
                                try
                                {
                                    // Any candidate with the opening's Id is taken out of the pool
                                    // that is later searched for windows lacking an opening.
                                    candidateWindows.RemoveAll(x => x.Id == opening.Id);
                                }
                                catch
                                {

                                }

                                // The opening's location point is compared with the window point
                                // projected onto the recorded wall's location curve. Any
                                // difference over the tolerance in IsValidPosition flags
                                // ChangePosition.
                                if (!IsValidPosition(opening, windowLocationPoint, wall as Wall, out XYZ offset))
                                {
                                    row[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.ChangePosition;
                                    row[GlobalConstantsBid.ColumnName_OpeningCutsUID] = wall.UniqueId;
                                }
                            }
                            

                            //check for host change
                            var hostOppening = ElementInfoCS.GetHostData(opening);
                            // The opening's actual Revit host is compared with the recorded wall
                            // by integer Id. A mismatch flags ChangeHost, which overrides any
                            // earlier flag in the row.
                            if (hostOppening != null &&
                                hostOppening.HostElement != null && wall != null && hostOppening.HostElement.Id.IntegerValue != wall.Id.IntegerValue)
                            {
                                row[GlobalParametersOpenings.ChangeTypeOpeningFiledName] =
                                    ElementChangeType.ChangeHost;
                            }

                            // The wall search is repeated for every record, this time to check
                            // that the recorded wall still meets the window box. If the recorded
                            // wall is missing from the filtered candidates, the opening is flagged
                            // ChangeHost.
                            face = (window as FamilyInstance).FacingOrientation;
                            var boxf = new Outline(mi, ma);
                            BoundingBoxUtils.ExpandBBoxTwoTimes(ref boxf, face.Negate(),linkInstance);
                            var filterf = new BoundingBoxIntersectsFilter(boxf);
                            var fecwf = new FilteredElementCollector(_currentDocument);
                            IList<Wall> wallf = fecwf.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType()
                                .WherePasses(filterf).Cast<Wall>().ToList();

                            if (SelectedLinkedDocumentInformationData != null)
                            {
                                wallf = CommonOpening.GetValidWallsForLinkedWindow(wallf, linkInstance, window);
                            }
                            else
                            {
                                wallf = CommonOpening.GetValidWallsForLocalWindow(wallf, window);
                            }


                            // The flag starts true only when a recorded wall exists, so a record
                            // without a wall is never flagged here. For example, with candidates A
                            // and B and recorded wall B, the loop reaches B and clears the flag.
                            // With candidates A and C it stays true and ChangeHost is written.
                            bool hostChanged = wall != null;
                            foreach (var wall1 in wallf)
                            {
                                if (wall1 != null && wall != null)
                                {
                                    if (wall1.Id == wall.Id)
                                    {
                                        hostChanged = false;
                                        break;
                                    }
                                }
                            }

                            if (hostChanged)
                            {
                                row[GlobalParametersOpenings.ChangeTypeOpeningFiledName] =
                                  ElementChangeType.ChangeHost;
                            }
                        }

                        // Every record that reaches this point is added, including those whose
                        // change type is still None. This list is the caller's input for the
                        // processing methods.
                        allChangedOpenings.Add(item);

                        row[GlobalConstantsBid.ColumnName_UNIQUE_ID] = opening.UniqueId;
                        // The additional-info row copies the final change type from the opening
                        // row after all checks. Because each check overwrites the last, ChangeHost
                        // beats ChangePosition, and ChangePosition beats ChangeDimension.
                        DataRow r = AditionalInfo.NewRow();
                        r[GlobalConstantsBid.ColumnName_ElementID] = opening.UniqueId;
                        r[GlobalConstantsBid.ColumnName_OpeningInfo] = item;
                        r[GlobalParametersOpenings.ChangeTypeOpeningFiledName] =
                                    row[GlobalParametersOpenings.ChangeTypeOpeningFiledName];
                        r[GlobalConstantsBid.ColumnName_UNIQUE_ID] = opening.UniqueId;
                        r[GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW] = false;
                        AditionalInfo.Rows.Add(r);

                        // The column records whether the opening itself has valid width and height
                        // parameters, each above 0.01.
                        row[GlobalConstantsBid.ColumnName_PelreLiaHasWHParam] = HasCorrectSizeInfo(opening);


                        result.Add(new Tuple<ElementInfoCS, DataRow>(oppening, row));
                        // A relation pair is written for every opening with a wall. The wall tuple
                        // is added only if no listed element has the same UniqueId, so two
                        // openings in one wall produce a single wall row.
                        if (wallInfo != null && wallInfo.Element != null)
                        {
                            ElementRelations.Rows.Add(item.openingUID, wall.UniqueId);
                            if (!result.Any(x => x.Item1.Element.UniqueId == wall.UniqueId))
                            {
                                rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_UNIQUE_ID] = wallInfo.Element.UniqueId;
                                result.Add(new Tuple<ElementInfoCS, DataRow>(wallInfo, rowOpeningCuttingFace));
                            }
                        }
                    }
                    catch
                    {
                    }

                }

                //find and process new alone standing windows from main document - new imports
                List<Element> allCurrentlyUsedWindows = null;
                // Pool searched for windows that still need an opening. With links, it is all
                // linked windows and doors. Locally, it is the candidates minus those already
                // covered by a record, plus the windows whose opening was lost.
                if (SelectedLinkedDocumentInformationData != null)
                {
                    allCurrentlyUsedWindows = CommonOpening.GetAllLinkedWindowsAndDoors(SelectedLinkedDocumentInformationData);
                }
                else
                {
                    allCurrentlyUsedWindows = candidateWindows;
                    allCurrentlyUsedWindows = CommonOpening.FilterOutOpeningInfo(allCurrentlyUsedWindows, allOpenings);
                    allCurrentlyUsedWindows.AddRange(toRemoveOpenings);
                }

                // Returns one record for each window that needs a new opening. Each record carries
                // the window UID and the wall to be cut.
                List<OpeningInfo> newOpenings = OpeningWinodwsSharedFile.FindNewNeededOpeningsInCurrentDoc(allOpenings, _currentDocument, SelectedLinkedDocumentInformationData, allCurrentlyUsedWindows);

                #region nested windows

                // Each proposed opening yields a wall row, unless that wall is already listed, and
                // a virtual opening row. Both are flagged Add, because no opening element exists
                // yet.
                foreach (OpeningInfo item in newOpenings)
                {
                    DataRow row = DataTableXml.NewRow();
                    // No opening element exists yet, so the wall row carries the literal "New
                    // Window Opening" text in place of element and opening UIDs.
                    row[GlobalConstantsBid.ColumnName_OpeningInfo] = null;
                    row[GlobalConstantsBid.ColumnName_ElementUID] = "New Window Opening";
                    row[GlobalConstantsBid.ColumnName_WindowUID] = item.formOpeningFromUID;
                    row[GlobalConstantsBid.ColumnName_OpeningUID] = "New Window Opening";
                    row[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.Add;
                    row[GlobalConstantsBid.ColumnName_ChangeTypeWindow] = ElementChangeType.None;
                    row[GlobalConstantsBid.ColumnName_OpeningCutsUID] = item.openingCutsUID;
                    row[GlobalConstantsBid.ZALTEZARowVisible_ParameterName] = false;

                    Element opening = null;
                    Instance linkInstance = null;
                    Element window = null;
                    Element cuttingFace = null;
                    // This call resolves the wall to cut into cuttingFace. The opening usually
                    // comes back null for a proposed record.
                    _openingsPersistance.GetElements(item, out cuttingFace, out window, out opening, out linkInstance);
                    if (cuttingFace != null)
                    {
                        row[GlobalConstantsBid.ColumnName_UNIQUE_ID] = cuttingFace.UniqueId;
                    }

                    try
                    {
                        // Scans all listed rows for the same wall UniqueId. If cuttingFace is null
                        // and any listed element exists, the comparison throws and the catch skips
                        // the wall row.
                        bool isNewWall = true;
                        // The wall row is added only if no row for that wall exists yet.
                        foreach (var tuple in result)
                        {
                            if (tuple != null && tuple.Item1 != null && tuple.Item1.Element != null &&
                                tuple.Item1.Element.UniqueId == cuttingFace.UniqueId)
                            {
                                isNewWall = false;
                            }
                        }

                        if (isNewWall)
                        {
                            result.Add(new Tuple<ElementInfoCS, DataRow>(new ElementInfoCS(cuttingFace, true), row));
                        }
                    }
                    catch
                    {

                    }

                    // Virtual row for the opening to be placed: keyed by the record's openingUID,
                    // visible, with VIRTUAL_ROW true and the record's HasWHParam flag.
                    DataRow rowOpeningCuttingFace = DataTableXml.NewRow();
                    rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_UNIQUE_ID] = item.openingUID;
                    rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_OpeningInfo] = item;
                    rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_ElementUID] = "New Window Opening";
                    rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_WindowUID] = item.formOpeningFromUID;
                    rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_OpeningUID] = item.openingUID;
                    rowOpeningCuttingFace[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.Add;
                    rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_ChangeTypeWindow] = ElementChangeType.None;
                    rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_OpeningCutsUID] = cuttingFace.UniqueId;
                    rowOpeningCuttingFace[GlobalConstantsBid.ZALTEZARowVisible_ParameterName] = true;
                    rowOpeningCuttingFace[GlobalConstantsBid.VIRTUAL_ROW] = true;
                    rowOpeningCuttingFace[GlobalConstantsBid.ColumnName_PelreLiaHasWHParam] = item.HasWHParam;
                    // The row is wrapped around the source window. It is made read-only when the
                    // window belongs to a document with a different path, that is, a linked one.
                    if (window != null)
                    {
                        var cuttingFaceInfo = new ElementInfoCS(window, true);
                        try
                        {
                            if (window.Document.PathName != _currentDocument.PathName)
                            {
                                cuttingFaceInfo.ReadOnly = true;
                            }
                        }
                        catch
                        { }
                        result.Add(new Tuple<ElementInfoCS, DataRow>(cuttingFaceInfo, rowOpeningCuttingFace));
                    }

                    else
                        result.Add(new Tuple<ElementInfoCS, DataRow>(null, rowOpeningCuttingFace));

                    // The Add entry is keyed by openingUID and marked virtual.
                    // ProccessOpeningsAndAddNew later deletes browser rows keyed by newOpeningUID
                    // once an opening is inserted.
                    DataRow rAdd = AditionalInfo.NewRow();
                    rAdd[GlobalConstantsBid.ColumnName_ElementID] = item.openingUID;
                    rAdd[GlobalConstantsBid.ColumnName_OpeningInfo] = item;
                    rAdd[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.Add;
                    rAdd[GlobalConstantsBid.ColumnName_UNIQUE_ID] = item.openingUID;
                    rAdd[GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW] = true;
                    AditionalInfo.Rows.Add(rAdd);
                    ElementRelations.Rows.Add(item.openingUID, cuttingFace.UniqueId);





                }
                // Proposed records follow the existing ones, so the caller's list covers both
                // updates and insertions.
                allChangedOpenings.AddRange(newOpenings);
                #endregion nested window

            }
            catch
            {

            }
            // Order: for each stored record, its opening row and possibly its wall row; then the
            // wall and virtual rows of each proposed opening.
            return result;
        }

        #endregion Collect Information



        #region process the openings

        /// <summary>
        /// Process Openings and add new
        /// </summary>
        /// <param name="currentDoc">Current Root Doc</param>
        /// <param name="allOpenings">All opening in the file</param>
        /// <param name="selectedLinkedDocumentInformationData">The linked document</param>
        /// <param name="openingFs">The family to serach opening</param>
        /// <param name="elementBrowser">element browser</param>
        /// <returns>Number of windows without valid size information</returns>
        public int ProccessOpeningsAndAddNew(Document currentDoc, List<OpeningInfo> allOpenings,
            List<DocumentInfo> selectedLinkedDocumentInformationData, FamilySymbol openingFs, ElementBrowserModify2 elementBrowser)
        {
            // Counts windows skipped because they lack usable width or height. The caller receives
            // this count.
            int status = 0;
            // Progress runs over the number of records and is hidden after the loop, before the
            // store is saved.
            Progress.Show(Localization.GetString("menuItemProccessTree"), true);
            Progress.SetStatus(Localization.GetString("messageUpdatingOpenings"));
            Progress.ProgressInit(allOpenings.Count);

            foreach (OpeningInfo item in allOpenings)
            {
                Progress.ProgressNext();
                try
                {
                    OpeningInfo oi = item;
                    Element opening = null;
                    Instance linkInstance = null;
                    Element window = null;
                    Element cuttingFace = null;
                    // The four-out overload also resolves the recorded wall as cuttingFace. The
                    // rehost and position logic below depends on it.
                    _openingsPersistance.GetElements(oi, out cuttingFace, out window, out opening, out linkInstance);
                    // Cases: opening missing with a window present, which inserts an opening when
                    // the size is valid and otherwise counts the window; opening missing with no
                    // window, which skips the record; opening present but window gone, which
                    // deletes the opening and its record; both present, which fixes host, size and
                    // position.
                    if (window == null || opening == null)
                    {
                        if (opening == null)
                        {
                            if (window != null)
                            {
                                string lastSymbol = "";
                                if (HasCorrectSizeInfo(window)) // new window with valid size info - insert opening
                                {
                                    // InsertOpening fills oi by ref. On success, browser rows
                                    // keyed by newOpeningUID are removed and replaced by rows for
                                    // the placed instance, its host wall and their relation.
                                    FamilyInstance o = OpeningWinodwsSharedFile.InsertOpening(currentDoc, selectedLinkedDocumentInformationData, openingFs, null, ref lastSymbol,
                                        _openingsPersistance, window, ref oi);
                                    if (o != null)
                                    {
                                        elementBrowser.bidBrowser.MAIN_DATATABLE_DeleteByID(oi.newOpeningUID);
                                        elementBrowser.bidBrowser.RELATED_ELEMENT_DeleteByID(oi.newOpeningUID);
                                        elementBrowser.bidBrowser.ADDITIONAL_INFO_DeleteByID(oi.newOpeningUID);
                                        elementBrowser.MAIN_DATATABLE_Add(o);
                                        if (o.Host != null)
                                        {
                                            elementBrowser.MAIN_DATATABLE_Add(o.Host);
                                            elementBrowser.bidBrowser.RELATED_ELEMENT_Add(o.UniqueId, o.Host.UniqueId);
                                        }

                                        elementBrowser.bidBrowser.ADDITIONAL_INFO_Add(o.UniqueId, oi);
                                    }
                                }
                                else
                                {
                                    // For example, three new windows without valid width or height
                                    // leave three records untouched, and the method returns 3.
                                    status += 1;
                                }
                                
                            }
                            continue;
                        }
                        if (window == null)
                        {
                            Delete(opening);
                        }

                        // Once the element is gone, the record is dropped from the store, so it
                        // will not be listed again.
                        var openingToGo = new List<string>();
                        _openingsPersistance.DeleteElement(opening, ref openingToGo);
                        continue;
                    }
                    // As in the collect step, the window's point and box are mapped into host
                    // coordinates before any wall comparison.
                    var lp = LocationUtils.GetLocationPointPoint(window);
                    var lpWindow = lp;
                    if (linkInstance != null)
                        lpWindow = linkInstance.GetTransform().OfPoint(lp);
                    var sz = window.get_BoundingBox(null);
                    var minSz = sz.Min;
                    var maxSz = sz.Max;
                    if (linkInstance != null)
                    {
                        minSz = linkInstance.GetTransform().OfPoint(sz.Min);
                        maxSz = linkInstance.GetTransform().OfPoint(sz.Max);
                        BoundingBoxUtils.FixBBoxMinMax(ref minSz, ref maxSz);
                    }
                    IList<Wall> candidateWalls = null;
                    // Without a recorded wall, candidates come from intersecting walls after the
                    // validity filter. With one, the candidate list holds just that wall.
                    if (cuttingFace == null)
                    {

                        var box = new Outline(minSz, maxSz);
                        BoundingBoxUtils.ExpandBBoxTwoTimes(ref box, ((FamilyInstance) window).FacingOrientation.Negate(),linkInstance);
                        var filter = new BoundingBoxIntersectsFilter(new Outline(minSz, maxSz));
                        var fecw = new FilteredElementCollector(_currentDocument);
                        IList<Wall> walls = fecw.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType()
                            .WherePasses(filter).Cast<Wall>().ToList();

                        if (selectedLinkedDocumentInformationData != null)
                        {
                            walls = CommonOpening.GetValidWallsForLinkedWindow(walls, linkInstance, window);
                        }
                        else
                        {
                            walls = CommonOpening.GetValidWallsForLocalWindow(walls, window);
                        }

                        candidateWalls = walls;
                    }
                    else
                    {
                        List<Wall> walls = new List<Wall>();
                        walls.Add(cuttingFace as Wall);
                        candidateWalls = walls;
                    }

                    // Rehosting is considered only when exactly one candidate exists. With none or
                    // several, only the size and position fixes below run.
                    if (candidateWalls.Count == 1)
                    {
                        try
                        {
                            bool FixLocationAndRotation = false;

                            // An opening with no host is never rehosted here.
                            var host = ElementInfoCS.GetHostData(opening);
                            if (host != null && host.HostElement != null)
                            {
                                Element targetWall = candidateWalls[0];
                                // The opening's host differs from the single candidate, so it must
                                // be moved to a wall.
                                if (host.HostElement.Id.IntegerValue !=candidateWalls[0].Id.IntegerValue)
                                {
                                    FixLocationAndRotation = true;
                                }

                                // The search is redone, and candidateWalls is replaced by its
                                // result, so the position loop further down uses this list too.
                                var face = (window as FamilyInstance).FacingOrientation;
                                var box = new Outline(minSz, maxSz);
                                BoundingBoxUtils.ExpandBBoxTwoTimes(ref box, face.Negate(),linkInstance);
                                var filter = new BoundingBoxIntersectsFilter(box);
                                var fecw = new FilteredElementCollector(_currentDocument);
                                IList<Wall> walls = fecw.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType()
                                    .WherePasses(filter).Cast<Wall>().ToList();

                                if (selectedLinkedDocumentInformationData != null)
                                {
                                    candidateWalls = CommonOpening.GetValidWallsForLinkedWindow(walls, linkInstance, window);
                                }
                                else
                                {
                                    candidateWalls = CommonOpening.GetValidWallsForLocalWindow(walls, window);
                                }



                                // targetWall ends up as the last valid wall seen before a match.
                                // For candidates A, B and recorded wall B, the scan sets target A,
                                // then matches B and stops. With A and C and recorded B, the
                                // target becomes C and a rehost is forced.
                                bool hostChanged = true;
                                foreach (var w in candidateWalls)
                                {
                                    if (w != null)
                                    {
                                        if (cuttingFace == null || w.Id == cuttingFace.Id)
                                        {
                                            hostChanged = false;
                                            break;
                                        }

                                        targetWall = w;
                                    }
                                }

                                if (hostChanged)
                                {
                                    FixLocationAndRotation = true;
                                }

                                if (FixLocationAndRotation)
                                {
                                    // The symbol is kept so the replacement has the same type as
                                    // the deleted opening.
                                    FamilySymbol type = ((FamilyInstance) opening).Symbol;
                                    if (targetWall != null)
                                    {
                                        // The old opening is deleted and a new one is placed on
                                        // the target wall, at the window point projected onto the
                                        // wall's location line and kept at the window's height. If
                                        // the projection fails, the stored position is used
                                        // instead, or the old point if none is stored.
                                        Transaction t1 = new Transaction(currentDoc, "a");
                                        // t1 is committed in finally, so a failure after the
                                        // delete still commits whatever was done. Commit errors
                                        // are swallowed.
                                        t1.Start();
                                        try
                                        {
                                            // The fallback point is the stored position when
                                            // extended info exists, and otherwise the old
                                            // opening's location. It is read before the delete,
                                            // because the element is gone afterwards.
                                            XYZ l = item.extendedInfo != null ? item.extendedInfo.Position.GetXYZ() : LocationUtils.GetLocationPointPoint(opening);
                                            DocumentUtils.DeleteElement(opening);
                                            try
                                            {
                                                var lc = LocationUtils.GetLocationCurve(targetWall);
                                                var projection = lc.Curve.Project(lpWindow);
                                                if (projection != null && projection.XYZPoint != null)
                                                {
                                                    l = new XYZ(projection.XYZPoint.X, projection.XYZPoint.Y, lpWindow.Z);
                                                }
                                            }
                                            catch
                                            {

                                            }
                                            // The opening is hosted on targetWall at that wall's
                                            // level, as a non-structural instance.
                                            FamilyInstance newOpening =
                                                currentDoc.Create.NewFamilyInstance(
                                                    l,
                                                    type, targetWall, LevelUtils.Level(targetWall),
                                                    StructuralType.NonStructural);

                                            if (newOpening != null)
                                            {
                                                try
                                                {
                                                    // Two flips bring the facing back to its placed
                                                    // state. FlipFacingIfNeeded then aligns it with
                                                    // targetWall, and failures are ignored.
                                                    newOpening.flipFacing();
                                                    newOpening.flipFacing();
                                                    CommonOpening.FlipFacingIfNeeded(newOpening, targetWall as Wall);
                                                }
                                                catch
                                                {

                                                }

                                                try
                                                {
                                                    TransformationUtils.MoveElement(newOpening, XYZ.Zero, true);
                                                }
                                                catch
                                                {

                                                }
                                                // The record is removed while oi still carries the
                                                // old openingUID. It is then re-keyed to the new
                                                // instance, its Id and targetWall, and stored under
                                                // the new UniqueId.
                                                _openingsPersistance.RemoveOpeningInfo(oi);

                                                string prevUID = oi.openingUID;
                                                oi.openingUID = newOpening.UniqueId;
                                                oi.openingCutsUID = targetWall.UniqueId;
                                                oi.openingID = newOpening.Id.IntegerValue;
                                                _openingsPersistance.SetOpeningInfo(newOpening.UniqueId, oi);

                                                // The rest of the method, including the size and
                                                // position fixes, acts on the replacement.
                                                opening = newOpening;
                                                try
                                                {
                                                    // Browser rows for the deleted opening are removed
                                                    // and rebuilt for the new instance and its host.
                                                    // Browser errors do not undo the rehost.
                                                    elementBrowser.bidBrowser.MAIN_DATATABLE_DeleteByID(prevUID);
                                                    elementBrowser.bidBrowser.RELATED_ELEMENT_DeleteByID(prevUID);
                                                    elementBrowser.bidBrowser.ADDITIONAL_INFO_DeleteByID(prevUID);
                                                    elementBrowser.MAIN_DATATABLE_Add(newOpening);
                                                    if (newOpening.Host != null)
                                                    {
                                                        elementBrowser.MAIN_DATATABLE_Add(newOpening.Host);
                                                        elementBrowser.bidBrowser.RELATED_ELEMENT_Add(newOpening.UniqueId, newOpening.Host.UniqueId);
                                                    }
                                                    elementBrowser.bidBrowser.ADDITIONAL_INFO_Add(newOpening.UniqueId, oi);
                                                }
                                                catch { }
                                            }

                                        }
                                        finally
                                        {
                                            try
                                            {
                                                t1.Commit();
                                            }
                                            catch
                                            {
                                            }
                                        }

                                    }
                                }
                            }
                        }
                        catch
                        {

                        }
                    }

                    // The size check runs after any rehost, so it tests the current opening. It
                    // happens outside the transaction t opened next.
                    var isGoodDimension = CommonOpening.CheckIfExistsGoodOpening(window, new List<Element>() { opening });
                    Transaction t = new Transaction(currentDoc, "a");
                    t.Start();
                    try
                    {
                        if (!isGoodDimension)
                        {
                            // After resizing, the browser row's change type is reset to None. The
                            // next refresh shows it as resolved.
                            FixDimension(opening, window);
                            DataRow r = elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueID(elementBrowser.bidBrowser.AdditionalInfo, oi.openingUID);
                            r[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.None;
                        }
                        // The opening is checked against each candidate wall in turn. With several
                        // candidates it can be moved more than once, ending at the projection onto
                        // the last wall that reports an offset.
                        foreach (var wall1 in candidateWalls)
                        {


                            if (!IsValidPosition(opening, lpWindow, wall1, out XYZ traslation))
                            {
                                // The move uses the translation from IsValidPosition, which is the
                                // projected window point minus the opening point. For an offset of
                                // 0.5 in Y, the opening moves by (0, 0.5, 0).
                                TransformationUtils.MoveElement(opening, traslation, true);
                                DataRow r = elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueID(elementBrowser.bidBrowser.AdditionalInfo, oi.openingUID);
                                r[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.None;
                            }
                            else
                            {
                                try
                                {
                                    DataRow r = elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueID(elementBrowser.bidBrowser.AdditionalInfo, oi.openingUID);
                                    // When the position is already correct, only a ChangePosition
                                    // flag is cleared. Other pending change types stay in the row.
                                    if (((ElementChangeType)r[GlobalParametersOpenings.ChangeTypeOpeningFiledName]) ==
                                        ElementChangeType.ChangePosition)
                                    {
                                       
                                        r[GlobalParametersOpenings.ChangeTypeOpeningFiledName] =
                                            ElementChangeType.None;
                                    }
                                }
                                catch
                                {

                                }
                            }
                        }


                        // correct All parameters - materials and finishes
                        item.FillOpeningInfo(opening);
                        // The record is saved under its openingUID after FillOpeningInfo has
                        // refreshed it from the opening.
                        _openingsPersistance.SetOpeningInfo(item.openingUID, item);
                    }
                    finally
                    {
                        try
                        {
                            // The commit runs in finally, so the changes are kept even if a step
                            // above threw. The outer catch then moves to the next record.
                            t.Commit();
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

            // The store is serialised once after all records. The browser is refreshed only when
            // its controller is a MenuCommandsController with a RefreshChanges handler.
            Progress.Hide();
            try
            {
                _openingsPersistance.Serialize(false);
                if (elementBrowser.controler is MenuCommandsController &&
                    (elementBrowser.controler as MenuCommandsController).RefreshChanges != null)
                {
                    (elementBrowser.controler as MenuCommandsController).RefreshChanges(true);
                }
            }
            catch
            {
            }

            // This is the count of windows with no valid size, whose records got no opening.
            return status;
        }


        /// <summary>
        /// Returns true only when the element has valid built-in width and height parameters and
        /// GetDimensions yields both above 0.01. A null element or any exception gives false. For
        /// example, width 0.9 and height 0.005 give false.
        /// </summary>
        private bool HasCorrectSizeInfo(Element window)
        {
            try
            {
                if (window != null)
                {
                    bool hasValidSizes = CommonOpening.HasValidBuiltinWidthAndHeigthParameters(window);
                    if (hasValidSizes)
                    {
                        double width = 0; double heigth = 0;
                        CommonOpening.GetDimensions(window, ref width, ref heigth, window.Document);
                        if (width > 0.01 && heigth > 0.01)
                        {
                            return true;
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
        /// Process Openings Agree
        /// </summary>
        /// <param name="currentDoc">Current Root Doc</param>
        /// <param name="allOpenings">All opening in the file</param>
        /// <param name="selectedLinkedDocumentInformationData">The linked document</param>
        /// <param name="openingFs">The family to serach opening</param>
        /// <param name="elementBrowser">element browser</param>
        public void ProccessOpeningsAndAddNewAgree(Document currentDoc, List<OpeningInfo> allOpenings,
            List<DocumentInfo> selectedLinkedDocumentInformationData, FamilySymbol openingFs, ElementBrowserModify2 elementBrowser)
        {
            // Same insert and delete cases as ProccessOpeningsAndAddNew, but there is no size
            // check before inserting, no progress display and no transaction around the parameter
            // update. For pairs that are both present, only the parameter refresh and the browser
            // reset happen.
            foreach (OpeningInfo item in allOpenings)
            {
                OpeningInfo oi = item;
                Element opening = null;
                Instance linkInstance = null;
                Element window = null;
                // The three-out overload resolves only window, opening and link instance; the wall
                // is not needed for the agree path.
                _openingsPersistance.GetElements(oi, out window, out opening, out linkInstance);
                if (window == null || opening == null)
                {
                    if (opening == null)
                    {
                        if (window != null)
                        {
                            string lastSymbol = "";
                            FamilyInstance o = OpeningWinodwsSharedFile.InsertOpening(currentDoc, selectedLinkedDocumentInformationData, openingFs, null, ref lastSymbol, _openingsPersistance, window, ref oi);
                            if (o != null)
                            {
                                elementBrowser.bidBrowser.MAIN_DATATABLE_DeleteByID(oi.newOpeningUID);
                                elementBrowser.bidBrowser.RELATED_ELEMENT_DeleteByID(oi.newOpeningUID);
                                elementBrowser.bidBrowser.ADDITIONAL_INFO_DeleteByID(oi.newOpeningUID);
                                elementBrowser.MAIN_DATATABLE_Add(o);
                                if (o.Host != null)
                                {
                                    elementBrowser.MAIN_DATATABLE_Add(o.Host);
                                    elementBrowser.bidBrowser.RELATED_ELEMENT_Add(o.UniqueId, o.Host.UniqueId);
                                }
                                elementBrowser.bidBrowser.ADDITIONAL_INFO_Add(o.UniqueId, oi);
                            }
                        }
                        continue;
                    }
                    if (window == null)
                        Delete(opening);
                    var openingToGo = new List<string>();
                    _openingsPersistance.DeleteElement(opening, ref openingToGo);
                    continue;
                }
                // Without extended info the record is not refilled from the opening, but it is
                // still saved below under its openingUID.
                if (item.extendedInfo != null)
                {
                    // correct All parameters - materials and finishes
                    item.FillOpeningInfo(opening);
                    DataRow r = elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueID(elementBrowser.bidBrowser.AdditionalInfo, oi.openingUID);
                    r[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.None;
                }
                _openingsPersistance.SetOpeningInfo(item.openingUID, item);
            }
            // The store is serialised once, after every record has been handled.
            _openingsPersistance.Serialize(false);
        }

        /// <summary>
        /// Process the opening in the free dimension order
        /// </summary>
        /// <param name="currentDoc">The current document</param>
        /// <param name="allOpenings">List of all openings which are modified</param>
        /// <param name="selectedLinkedDocumentInformationData">The selected links</param>
        /// <param name="openingFs">The family symbol for opening with free dimensions</param>
        /// <param name="elementBrowser">element browser</param>
        public void ProccessOpeningsAndAddNewUndo(Document currentDoc, List<OpeningInfo> allOpenings,
            List<DocumentInfo> selectedLinkedDocumentInformationData, FamilySymbol openingFs, ElementBrowserModify2 elementBrowser)
        {
            // Restores each opening to the host, size and position stored in its extended info. It
            // uses the same insert and delete handling for records whose elements are missing, and
            // serialises the store after each record.
            foreach (OpeningInfo item in allOpenings)
            {
                OpeningInfo oi = item;
                Element opening = null;
                Instance linkInstance = null;
                Element window = null;
                _openingsPersistance.GetElements(oi, out window, out opening, out linkInstance);
                if (window == null || opening == null)
                {
                    if (opening == null)
                    {
                        if (window != null)
                        {
                            string lastSymbol = "";
                            FamilyInstance o = OpeningWinodwsSharedFile.InsertOpening(currentDoc, selectedLinkedDocumentInformationData, openingFs, null, ref lastSymbol,
                                _openingsPersistance, window, ref oi);
                            if (o != null)
                            {
                                elementBrowser.bidBrowser.MAIN_DATATABLE_DeleteByID(oi.newOpeningUID);
                                elementBrowser.bidBrowser.RELATED_ELEMENT_DeleteByID(oi.newOpeningUID);
                                elementBrowser.bidBrowser.ADDITIONAL_INFO_DeleteByID(oi.newOpeningUID);
                                elementBrowser.MAIN_DATATABLE_Add(o);
                                if (o.Host != null)
                                {
                                    elementBrowser.MAIN_DATATABLE_Add(o.Host);
                                    elementBrowser.bidBrowser.RELATED_ELEMENT_Add(o.UniqueId, o.Host.UniqueId);
                                }
                                elementBrowser.bidBrowser.ADDITIONAL_INFO_Add(o.UniqueId, oi);
                            }
                        }
                        continue;
                    }
                    if (window == null)
                        Delete(opening);
                    var openingToGo = new List<string>();
                    _openingsPersistance.DeleteElement(opening, ref openingToGo);
                    continue;
                }

                // Records without extended info are only re-saved; there is nothing stored to
                // restore.
                if (opening != null && item.extendedInfo != null)
                {

                    bool isHostWrong = false;
                    var hostOppening = ElementInfoCS.GetHostData(opening);
                    // The opening's current host is compared by integer Id with the host Id stored
                    // in extended info.
                    if (hostOppening != null &&
                        hostOppening.HostElement != null && hostOppening.HostElement.Id.IntegerValue != item.extendedInfo.HostId)
                    {
                        isHostWrong = true;
                    }

                    if (isHostWrong)
                    {
                        FamilySymbol type = ((FamilyInstance) opening).Symbol;
                        // If the stored host cannot be found, the opening stays on its current
                        // host, and only size and position are restored below.
                        Element cutFace = CollectorUtils.GetElement(currentDoc, item.extendedInfo.HostId);
                        if (cutFace != null)
                        {
                            DocumentUtils.DeleteElement(opening);
                            // The replacement goes on the stored host at the stored position,
                            // using the deleted opening's type and the host's level.
                            FamilyInstance newOpening = currentDoc.Create.NewFamilyInstance(
                                item.extendedInfo.Position.GetXYZ(), type, cutFace,
                                LevelUtils.Level(cutFace),
                                StructuralType.NonStructural);

                            if (newOpening != null)
                            {
                                try
                                {
                                    newOpening.flipFacing();
                                    newOpening.flipFacing();
                                    CommonOpening.FlipFacingIfNeeded(newOpening, cutFace as Wall);
                                }
                                catch
                                {

                                }
                                
                                // The record is removed under the old openingUID, re-keyed to the
                                // new instance and stored wall, and saved under the new UniqueId,
                                // as in the rehost path above.
                                _openingsPersistance.RemoveOpeningInfo(oi);

                                string prevUID = oi.openingUID;
                                oi.openingUID = newOpening.UniqueId;
                                oi.openingCutsUID = cutFace.UniqueId;
                                oi.openingID = newOpening.Id.IntegerValue;
                                _openingsPersistance.SetOpeningInfo(newOpening.UniqueId, oi);

                                opening = newOpening;
                                try
                                {
                                    elementBrowser.bidBrowser.MAIN_DATATABLE_DeleteByID(prevUID);
                                    elementBrowser.bidBrowser.RELATED_ELEMENT_DeleteByID(prevUID);
                                    elementBrowser.bidBrowser.ADDITIONAL_INFO_DeleteByID(prevUID);
                                    elementBrowser.MAIN_DATATABLE_Add(newOpening);
                                    if (newOpening.Host != null)
                                    {
                                        elementBrowser.MAIN_DATATABLE_Add(newOpening.Host);
                                        elementBrowser.bidBrowser.RELATED_ELEMENT_Add(newOpening.UniqueId, newOpening.Host.UniqueId);
                                    }
                                    elementBrowser.bidBrowser.ADDITIONAL_INFO_Add(newOpening.UniqueId, oi);
                                }
                                catch { }
                            }
                        }
                    }

                    // The stored width and height are applied first. The stored point is then set
                    // on the LocationPoint between two zero-length moves.
                    CommonOpening.SetDimensions(opening, item.extendedInfo.Width, item.extendedInfo.Heigth);
                    TransformationUtils.MoveElement(opening, XYZ.Zero, true); 
                   (opening.Location as LocationPoint).Point = item.extendedInfo.Position.GetXYZ();
                    TransformationUtils.MoveElement(opening, XYZ.Zero, true); // this us => becouse of selectors we must call again the move
                    // The browser row's change type is reset to None. Failures are ignored.
                    DataRow r = elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueID(elementBrowser.bidBrowser.AdditionalInfo, oi.openingUID);
                    try
                    {
                        r[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = ElementChangeType.None;
                    }
                    catch
                    {

                    }
                }

                // This call sits inside the loop, so the store is written once per record rather
                // than once at the end.
                _openingsPersistance.Serialize(false);

            }
        }

        #endregion process the openings

        #region Helpers

        /// <summary>
        /// Check if the opening is on the correct wall. If not calculate the needed traslation 
        /// </summary>
        /// <param name="opening"></param>
        /// <param name="lpWindow"></param>
        /// <param name="wall"></param>
        /// <param name="translation"></param>
        /// <returns></returns>
        public static bool IsValidPosition(Element opening, XYZ lpWindow, Wall wall, out XYZ translation)
        {
            // Starts at zero, so a caller gets a zero vector on every true result.
            translation = XYZ.Zero;
            if (CommonOpening.IsWallValid(wall))
            {
                LocationCurve lw = LocationUtils.GetLocationCurve(wall);
                var res = lw.Curve.Project(lpWindow);
                if (res != null && res.XYZPoint != null)
                {
                    var p = new XYZ(res.XYZPoint.X, res.XYZPoint.Y, lpWindow.Z);
                    var p1 = LocationUtils.GetLocationPointPoint(opening);
                    if (!p.IsAlmostEqualTo(p1))
                    {
                        double dd = p.DistanceTo(p1);
                        if (dd > 0.001)
                        {
                            translation = p - p1;
                            return false;
                        }
                    }
                    else
                    {
                        return true;
                    }
                    IsHostValid(opening as FamilyInstance, wall);
                }
            }

            return true;
        }

        /// <summary>
        /// If Host is wrog return false
        /// </summary>
        /// <param name="element"></param>
        /// <param name="host"></param>
        /// <returns></returns>
        private static bool IsHostValid(FamilyInstance element, Element host)
        {
            // Returns true only when the instance has a host with the same Id as the given
            // element. A missing host, a null argument or any exception gives false.
            try
            {
                if (element.Host != null && element.Host.Id == host.Id)
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Fix the dimension if needed
        /// </summary>
        /// <param name="opening"></param>
        /// <param name="window"></param>
        private void FixDimension(Element opening, Element window)
        {
            // W and H are the window's dimensions, and w and h the opening's. Both are read with
            // the host document.
            double W = 0;
            double H = 0;
            CommonOpening.GetDimensions(window, ref W, ref H, _currentDocument);
            double w = 0, h = 0;
            CommonOpening.GetDimensions(opening, ref w, ref h, _currentDocument);
            FamilySymbol symbol = null;
            // When width and height are instance parameters, the window's W and H are converted to
            // API units and written directly onto the opening's WINDOW_HEIGHT and WINDOW_WIDTH.
            if (!CommonOpening.IsDimensionsTypeParam(((FamilyInstance)opening).Symbol))
            {
                symbol = ((FamilyInstance)opening).Symbol;
                var dWidth = MyUnit.CovertToAPI(W, _currentDocument,UnitType.UT_Length);
                var dHeigth = MyUnit.CovertToAPI(H, _currentDocument, UnitType.UT_Length);
                ParameterUtils.SetParameterValue(opening,BuiltInParameter.WINDOW_HEIGHT,dHeigth);
                ParameterUtils.SetParameterValue(opening, BuiltInParameter.WINDOW_WIDTH, dWidth);
            }
            else
            {
                // When the size comes from the type, nothing changes if both dimensions already
                // match. Otherwise a type with W × H is looked up in the opening's family or
                // created, and the opening is switched to it.
                if (!(DoubleUtilities.IsDoublesEqual(W, w) && DoubleUtilities.IsDoublesEqual(H, h)))
                {
                    symbol = CommonOpening.FindFamilySymbolInFamily(((FamilyInstance)opening).Symbol.Family, W, H, _currentDocument);
                    if (symbol == null)
                    {
                        string lastSymbol = "";
                        CommonOpening.CreateNewType(_currentDocument, ((FamilyInstance)opening).Symbol, null, ref lastSymbol,
                                  window, W, H, ref symbol);
                    }
                    if (symbol != null)
                    {
                        try
                        {
                            // A failed regeneration or type change is swallowed, so the opening
                            // keeps its old type.
                            opening.Document.Regenerate();
                            opening.ChangeTypeId(symbol.Id);
                        }
                        catch
                        {
                        }
                    }
                }
            }




        }

        /// <summary>
        /// Delete the opening in its own transaction
        /// </summary>
        /// <param name="opening"></param>
        private static void Delete(Element opening)
        {
            // The delete runs in its own transaction and happens only if Start reports Started. If
            // Start throws or the delete fails, the element stays and nothing is reported.
            try
            {
                using (Transaction transaction = new Transaction(opening.Document))
                {
                    if (transaction.Start("Delete opening") == TransactionStatus.Started)
                    {
                        DocumentUtils.DeleteElement(opening.Document, opening);
                        transaction.Commit();
                    }
                }
            }
            catch
            {
            }
        }

        #endregion Helpers
    }
}
