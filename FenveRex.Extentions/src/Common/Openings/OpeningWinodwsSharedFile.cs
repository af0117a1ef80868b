/*
 * Creates hosted rectangular wall openings in the current Revit document for windows, which may
 * come from linked models, and finds which window and wall pairs still lack one. Both methods
 * share the same search: take the window's bounding box, move it into host coordinates when a link
 * transform applies, enlarge it, and collect the intersecting walls and the existing rectangular
 * wall openings. FindNewNeededOpeningsInCurrentDoc only builds pending OpeningInfo records with
 * placeholder GUIDs and changes no elements. InsertOpening runs inside its own transaction, places
 * one opening per qualifying wall, and replaces the caller's record in
 * OpeningsProjectInfoPersistence before serializing it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using FenveRex.UnitUtilities;
using FenveRex.Extentions.Forms;
using NordeMex.ElementUtils;
using NordeMex.Utilities;
using NordeMex.ElementExtentions;
using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using Autodesk.Revit.UI.Selection;


namespace FenveRex.Extentions.Common.Openings
{
    /// <summary>
    /// Holds only static members and no state of its own, so all shared data comes in through the
    /// arguments and the OpeningsProjectInfoPersistence object.
    /// </summary>
    public class OpeningWinodwsSharedFile
    {
        /// <summary>
        /// Returns the last opening created, or null if none was placed. When
        /// LinkedDocumentInformationData is null, the window is treated as an element of
        /// currentDocument, and link transforms and the link instance UniqueId are not used. The
        /// ref openingInfo ends up as the record written for the last wall that received an
        /// opening. lastSymbol is passed by ref through CreateNewType when a new opening type has
        /// to be made.
        /// </summary>
        public static FamilyInstance InsertOpening(Document currentDocument, List<DocumentInfo> LinkedDocumentInformationData, FamilySymbol openingFs,
            NewTypeNaming ntn, ref string lastSymbol, OpeningsProjectInfoPersistence openingsPersistance, Element linkedWindow, ref OpeningInfo openingInfo)
        {
            // Stays null until a NewFamilyInstance call succeeds. It is compared with its value
            // before each attempt to tell whether that attempt produced a new element.
            FamilyInstance createdOpening = null;
            // The transaction is committed at the end even if an exception stops the work partway.
            // Whatever was created before the failure is then kept.
            Transaction mainTransaction = new Transaction(currentDocument, "Insert Opening");
            mainTransaction.Start();
            try
            {
                // A null bounding box skips all work, and the method still commits the empty
                // transaction and returns null.
                BoundingBoxXYZ linkedWindowBB = linkedWindow.get_BoundingBox(null);

                if (linkedWindowBB != null)
                {
                    #region all documents
                    // The linked path is chosen by whether link data was given at all, not by
                    // which document the window element belongs to.
                    if (LinkedDocumentInformationData!=null)
                    {
                        // Set to true after the first successful placement, so the caller's
                        // incoming record is removed from persistence once across every link
                        // instance and wall.
                        bool previousInfoRemoved = false;
                        // Each DocumentInfo returned supplies an instance whose transform maps the
                        // window's linked coordinates into this document. The same window can
                        // therefore be handled once per returned instance.
                        List<DocumentInfo> lDI = DocumentInfo.GetLinkedDocumentEPP(LinkedDocumentInformationData, linkedWindow);
                        foreach (DocumentInfo docnfo in lDI)
                        {
                            XYZ linkedWindowLocP = linkedWindow.GetLocationPointPoint();
                            // Only the location point and the two box corners are transformed.
                            // Later geometry, such as the projection onto a wall, works in host
                            // coordinates.
                            XYZ transWindowLocP = docnfo.instance.GetTransform().OfPoint(linkedWindowLocP);
                            XYZ tPointMin = docnfo.instance.GetTransform().OfPoint(linkedWindowBB.Min);
                            XYZ tPointMax = docnfo.instance.GetTransform().OfPoint(linkedWindowBB.Max);
                            // After a rotation the transformed corners can have Min greater than
                            // Max on an axis. For example, a 180 degree turn about Z maps a max of
                            // (2,1,3) to (-2,-1,3). The corners go through FixBBoxMinMax before
                            // the Outline is built from them.
                            BoundingBoxUtils.FixBBoxMinMax(ref tPointMin, ref tPointMax);
                            XYZ dir1 = (linkedWindow as FamilyInstance).FacingOrientation;
                            Outline newOutline = new Outline(tPointMin, tPointMax);
                            // The outline is expanded along the reverse of the window's facing
                            // direction, with the link instance passed in, so that walls next to
                            // the window in the host fall inside the filter.
                            BoundingBoxUtils.ExpandBBoxTwoTimes(ref newOutline, dir1.Negate(),docnfo.instance);
                                
                            BoundingBoxIntersectsFilter boundingBoxFilter = new BoundingBoxIntersectsFilter(newOutline);
                            FilteredElementCollector collectorWalls = new FilteredElementCollector(currentDocument);
                            IList<Wall> wallsFilter = collectorWalls.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().
                                WherePasses(boundingBoxFilter).Cast<Wall>().ToList();
                            // The raw bounding-box hits are narrowed by a check that uses both the
                            // link instance and the window.
                            wallsFilter = CommonOpening.GetValidWallsForLinkedWindow(wallsFilter,docnfo.instance, linkedWindow);
                            FilteredElementCollector collectorOpenings = new FilteredElementCollector(currentDocument);
                            // Existing rectangular wall openings are gathered with the same
                            // expanded outline. They are used only to decide whether a wall
                            // already has a suitable opening.
                            IList<Element> openingsFilter = collectorOpenings.OfCategory(BuiltInCategory.OST_SWallRectOpening).
                                WherePasses(boundingBoxFilter).ToList();

                            // A starting value of 1 is kept for each dimension if GetDimensions
                            // does not replace it. The dimensions are read from the window's own
                            // document, which may be the linked one.
                            double openingWdim = 1;
                            double openingHdim = 1;
                            CommonOpening.GetDimensions(linkedWindow, ref openingWdim, ref openingHdim, linkedWindow.Document);
                            // Computed once per link instance and stored in each record written
                            // for it.
                            bool hasWidthHeight = CommonOpening.HasValidBuiltinWidthAndHeigthParameters(linkedWindow);

                            foreach (var wallFilter in wallsFilter)
                            {
                                if (!CommonOpening.IsWallValid(wallFilter))
                                    continue;

                                // A wall that already holds a matching opening for this window is
                                // skipped without creating anything.
                                if(CommonOpening.CheckIfExistsGoodOpening(linkedWindow, wallFilter, openingsFilter))
                                    continue;
                                FamilySymbol fs = null;
                                // The symbol is chosen in order: the given symbol if its size is
                                // not set by type parameters, the given symbol if its size already
                                // matches the window, an existing type of the same family with the
                                // window's width and height, and finally a newly created type.
                                if (!CommonOpening.IsDimensionsTypeParam(openingFs))
                                {
                                    fs = openingFs;
                                }
                                else
                                {
                                    if (CommonOpening.IsDimensionsEqual(openingFs, linkedWindow))
                                        fs = openingFs;
                                    else
                                    {
                                        // A null result here leads to the CreateNewType fallback
                                        // below.
                                        fs = CommonOpening.FindFamilySymbolInFamily(openingFs.Family, openingWdim, openingHdim, currentDocument);
                                    }
                                }
                                if (fs == null)
                                {
                                    CommonOpening.CreateNewType(currentDocument, openingFs, ntn, ref lastSymbol, linkedWindow, openingWdim,
                                    openingHdim, ref fs);
                                }
                                // If no type could be found or made, the wall is skipped. In this
                                // branch the type is resolved before the projection check, so a
                                // new type can exist even when the wall is then skipped for a
                                // failed projection.
                                if (fs == null)
                                    continue;
                                LocationCurve h1CurveWall = wallFilter.GetLocationCurve();
                                // Projects the host-space window point onto the wall's location
                                // curve. A null result, or one without a point, skips the wall.
                                var p1 = h1CurveWall.Curve.Project(transWindowLocP);
                                if (p1 == null || p1.XYZPoint == null)
                                    continue;

                                // Takes the plan position from the wall curve and the height from
                                // the window. For example, a window at (10,5,3) and a wall curve
                                // along y=0 give p = (10,0,3).
                                XYZ p = new XYZ(p1.XYZPoint.X, p1.XYZPoint.Y, transWindowLocP.Z);
                                try
                                {
                                    // Keeping the prior reference lets the check after the
                                    // subtransaction detect whether this iteration actually
                                    // created an element.
                                    FamilyInstance previousOpening = createdOpening;
                                    SubTransaction subtransMove = new SubTransaction(currentDocument);
                                    // Creation and the first placement fix happen inside a
                                    // subtransaction that is always committed. Exceptions inside
                                    // it are swallowed, so a failed NewFamilyInstance just leaves
                                    // createdOpening unchanged.
                                    subtransMove.Start();
                                    try
                                    {
                                        createdOpening = currentDocument.Create.NewFamilyInstance(p, fs, wallFilter, LevelUtils.Level(wallFilter), Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                                        try
                                        {
                                            // After MoveElement, the instance's location point is
                                            // set back to p so the hosted insert sits exactly at
                                            // the projected position.
                                            createdOpening.MoveElement(XYZ.Zero);
                                            ((createdOpening.Location as LocationPoint).Point) = p;
                                        }
                                        catch
                                        {

                                        }
                                    }
                                    catch
                                    {

                                    }
                                    subtransMove.Commit();
                                    // This is false when NewFamilyInstance threw, because
                                    // createdOpening still holds the previous opening or null. The
                                    // post-processing and record writing are then skipped for this
                                    // wall.
                                    if (createdOpening != null && createdOpening != previousOpening)
                                    {
                                        try
                                        {
                                            createdOpening.MoveElement(XYZ.Zero);
                                            currentDocument.Regenerate();
                                            // The two flipFacing calls cancel each other in
                                            // orientation. FlipFacingIfNeeded then decides the
                                            // final facing relative to the wall, and any failure
                                            // in this block is ignored.
                                            createdOpening.flipFacing();
                                            createdOpening.flipFacing();
                                            CommonOpening.FlipFacingIfNeeded(createdOpening, wallFilter);
                                        }
                                        catch
                                        {

                                        }
                                        // The window's width and height go through
                                        // MyUnit.CovertToAPI as lengths before being written to
                                        // the instance's built-in width and height parameters.
                                        double width = MyUnit.CovertToAPI(openingWdim, currentDocument, UnitType.UT_Length);
                                        double height = MyUnit.CovertToAPI(openingHdim, currentDocument, UnitType.UT_Length);
                                        ParameterUtils.SetParameterValue(createdOpening, BuiltInParameter.FAMILY_HEIGHT_PARAM, height);
                                        ParameterUtils.SetParameterValue(createdOpening, BuiltInParameter.FAMILY_WIDTH_PARAM, width);
                                        try
                                        {
                                            createdOpening.MoveElement(XYZ.Zero);
                                        }
                                        catch { }
                                        // The incoming record is removed once, before the first new
                                        // one is stored under the created opening's UniqueId. Its
                                        // newOpeningUID is carried into the new record.
                                        if (!previousInfoRemoved)
                                            openingsPersistance.RemoveOpeningInfo(openingInfo);
                                        // Stays true for the rest of the call, including the
                                        // remaining link instances. Later openings only add
                                        // records and never remove the one written just before.
                                        previousInfoRemoved = true;
                                        // The new record uses the real element UniqueId and
                                        // integer Id in place of any placeholder. For example, a
                                        // pending record built by
                                        // FindNewNeededOpeningsInCurrentDoc, with a GUID in both
                                        // UID fields and Id -1, becomes one with the element's
                                        // UniqueId and Id while the same newOpeningUID is kept.
                                        openingInfo = new OpeningInfo(createdOpening.UniqueId, linkedWindow.UniqueId, docnfo.instance.UniqueId,
                                        wallFilter.UniqueId, openingInfo.newOpeningUID, createdOpening.Id.IntegerValue,
                                        hasWidthHeight);
                                        openingInfo.FillOpeningInfo(createdOpening);
                                        // Records are keyed by the created opening's UniqueId, so
                                        // each wall's opening gets its own entry.
                                        openingsPersistance.SetOpeningInfo(createdOpening.UniqueId, openingInfo);
                                    }

                                }
                                catch
                                {

                                }
                            }
                        }
                        // Persistence is written once after all link instances are processed. An
                        // exception earlier in the try block skips this write, although the main
                        // transaction is still committed.
                        openingsPersistance.Serialize();
                    }
                    #endregion
                    #region local document
                    else
                    {
                        // No transform is applied in this branch, so the window's own coordinates
                        // are used as host coordinates.
                        XYZ linkedWindowLocP = linkedWindow.GetLocationPointPoint();
                        XYZ transWindowLocP = linkedWindowLocP;
                        XYZ tPointMin = linkedWindowBB.Min;
                        XYZ tPointMax = linkedWindowBB.Max;
                        XYZ dir1 = (linkedWindow as FamilyInstance).FacingOrientation;
                        Outline newOutline = new Outline(tPointMin, tPointMax);
                        // This ExpandBBoxTwoTimes overload is called without a link instance.
                        BoundingBoxUtils.ExpandBBoxTwoTimes(ref newOutline, dir1.Negate());
                        BoundingBoxIntersectsFilter boundingBoxFilter = new BoundingBoxIntersectsFilter(newOutline);
                        FilteredElementCollector collectorWalls = new FilteredElementCollector(currentDocument);
                        IList<Wall> wallsFilter = collectorWalls.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().
                            WherePasses(boundingBoxFilter).Cast<Wall>().ToList();
                        // Local windows use their own wall-validity check, which takes no
                        // instance.
                        wallsFilter = CommonOpening.GetValidWallsForLocalWindow(wallsFilter, linkedWindow);

                        FilteredElementCollector collectorOpenings = new FilteredElementCollector(currentDocument);
                        IList<Element> openingsFilter = collectorOpenings.OfCategory(BuiltInCategory.OST_SWallRectOpening).
                            WherePasses(boundingBoxFilter).ToList();

                        XYZ midPoint = linkedWindowBB.GetBoundingBoxMidPoint();
                        // Builds an unbound line through the box centre along the facing
                        // direction. A wall is kept only if this line hits it, which is an extra
                        // test the linked branch does not make.
                        Line line = LineUtils.NewLineUnbound(midPoint, (linkedWindow as FamilyInstance).FacingOrientation);
                        double openingWdim = 1;
                        double openingHdim = 1;
                        CommonOpening.GetDimensions(linkedWindow, ref openingWdim, ref openingHdim, linkedWindow.Document);

                        bool previousInfoRemoved = false;
                        foreach (var wallFilter in wallsFilter)
                        {
                            if (!CommonOpening.IsWallValid(wallFilter))
                                continue;

                            LocationCurve h1CurveWall = wallFilter.GetLocationCurve();

                            // A wall that the facing line misses is skipped before any type
                            // selection or creation.
                            if (midPoint != null && wallFilter.GetType() != typeof(FamilyInstance))
                            {
                                List<XYZ> intersection = line.FindIntersectionsMethod(wallFilter);
                                if (intersection.Count == 0)
                                    continue;
                            }


                            if (CommonOpening.CheckIfExistsGoodOpening(linkedWindow, wallFilter, openingsFilter))
                                continue;

                            // Here the projection check comes before the type is chosen, so no
                            // type is created for a wall that cannot be projected onto.
                            var p1 = h1CurveWall.Curve.Project(transWindowLocP);
                            if (p1 == null || p1.XYZPoint == null)
                                continue;

                            FamilySymbol fs = null;
                            // Uses the same four-step symbol choice as the linked branch.
                            if (!CommonOpening.IsDimensionsTypeParam(openingFs))
                            {
                                fs = openingFs;
                            }
                            else
                            {
                                if (CommonOpening.IsDimensionsEqual(openingFs, linkedWindow))
                                    fs = openingFs;
                                else
                                {
                                    fs = CommonOpening.FindFamilySymbolInFamily(openingFs.Family, openingWdim, openingHdim, currentDocument);
                                }

                            }
                            if (fs == null)
                            {
                                CommonOpening.CreateNewType(currentDocument, openingFs, ntn, ref lastSymbol, linkedWindow,
                                    openingWdim, openingHdim, ref fs);
                            }

                            if (fs == null)
                                continue;
                            XYZ p = new XYZ(p1.XYZPoint.X, p1.XYZPoint.Y, transWindowLocP.Z);
                            try
                            {
                                // Uses the same creation, change detection and post-processing
                                // sequence as the linked branch.
                                FamilyInstance previousOpening = createdOpening;
                                SubTransaction subtransMove = new SubTransaction(currentDocument);
                                subtransMove.Start();
                                try
                                {
                                    createdOpening = currentDocument.Create.NewFamilyInstance(p, fs, wallFilter, LevelUtils.Level(wallFilter), Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                                    try
                                    {
                                        createdOpening.MoveElement(XYZ.Zero);
                                        ((createdOpening.Location as LocationPoint).Point) = p;
                                    }
                                    catch
                                    {

                                    }

                                }
                                catch
                                {

                                }
                                subtransMove.Commit();
                                // False when creation failed in this iteration, in which case no
                                // parameters or records are touched for this wall.
                                if (createdOpening != null && createdOpening != previousOpening)
                                {
                                    try
                                    {
                                        createdOpening.MoveElement(XYZ.Zero);
                                        currentDocument.Regenerate();
                                        createdOpening.flipFacing();
                                        createdOpening.flipFacing();
                                        CommonOpening.FlipFacingIfNeeded(createdOpening, wallFilter);
                                    }
                                    catch
                                    {

                                    }
                                    double width = MyUnit.CovertToAPI(openingWdim, currentDocument, UnitType.UT_Length);
                                    double height = MyUnit.CovertToAPI(openingHdim, currentDocument, UnitType.UT_Length);
                                    ParameterUtils.SetParameterValue(createdOpening, BuiltInParameter.FAMILY_HEIGHT_PARAM, height);
                                    ParameterUtils.SetParameterValue(createdOpening, BuiltInParameter.FAMILY_WIDTH_PARAM, width);
                                    try
                                    {
                                        createdOpening.MoveElement(XYZ.Zero);
                                    }
                                    catch { }
                                    // The incoming record is removed once, before the first new
                                    // record is stored.
                                    if (!previousInfoRemoved)
                                        openingsPersistance.RemoveOpeningInfo(openingInfo);
                                    previousInfoRemoved = true;
                                    // "-1" fills the link instance field for a window in this
                                    // document, and the width and height flag is always passed as
                                    // true in this branch.
                                    openingInfo = new OpeningInfo(createdOpening.UniqueId, linkedWindow.UniqueId, "-1",
                                    wallFilter.UniqueId, openingInfo.newOpeningUID, createdOpening.Id.IntegerValue,true);
                                    openingInfo.FillOpeningInfo(createdOpening);
                                    openingsPersistance.SetOpeningInfo(createdOpening.UniqueId, openingInfo);
                                }

                            }
                            catch
                            {

                            }

                        }
                        // Written once after every candidate wall, and skipped if an exception
                        // reaches the outer catch.
                        openingsPersistance.Serialize();
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, and execution continues to the commit below.
                DebugUtils.WriteLine(ex);
            }
            // Commits whatever state was reached, including no changes at all.
            mainTransaction.Commit();
            return createdOpening;
        }

        #region FindNewNeededOpenings
        /// <summary>
        /// Returns one pending record for each window and wall pair that still needs an opening. It
        /// changes no elements. A window is treated as covered as soon as any record in
        /// existingOpenings that points to it still resolves to an element, regardless of which
        /// wall that element is on.
        /// </summary>
        public static List<OpeningInfo> FindNewNeededOpeningsInCurrentDoc(List<OpeningInfo> existingOpenings, 
            Document currentDocument, List<DocumentInfo> LinkedDocumentInformationData,
            List<Element> allLinkedWindows)
        {
            // Receives pending records only. Each one carries a fresh GUID and element Id -1 until
            // InsertOpening replaces it.
            List<OpeningInfo> newOpenings = new List<OpeningInfo>();
            #region all documents
            if (LinkedDocumentInformationData != null)
            {
                // Each window is wrapped in its own try block, so a failure is logged and the loop
                // moves on to the next window.
                foreach (var linkedWindow in allLinkedWindows)
                {
                    try
                    {
                        BoundingBoxXYZ linkedWindowBB = linkedWindow.get_BoundingBox(null);
                        if (linkedWindowBB != null)
                        {
                            // Called again for every window that has a bounding box, before the
                            // link instances are looked up.
                            OpeningsProjectInfoPersistence.Init(currentDocument, true);
                            List<DocumentInfo> lDI = DocumentInfo.GetLinkedDocumentEPP(LinkedDocumentInformationData, linkedWindow);
                            foreach (DocumentInfo docnfo in lDI)
                            {
                                XYZ linkedWindowLocP = linkedWindow.GetLocationPointPoint();
                                XYZ transWindowLocP = docnfo.instance.GetTransform().OfPoint(linkedWindowLocP);
                                XYZ tPointMin = docnfo.instance.GetTransform().OfPoint(linkedWindowBB.Min);
                                XYZ tPointMax = docnfo.instance.GetTransform().OfPoint(linkedWindowBB.Max);
                                BoundingBoxUtils.FixBBoxMinMax(ref tPointMin, ref tPointMax);
                                XYZ dir1 = (linkedWindow as FamilyInstance).FacingOrientation;
                                Outline newOutline = new Outline(tPointMin, tPointMax);
                                // Curtain wall panels keep the transformed box as it is. Every
                                // other category is enlarged, which differs from InsertOpening,
                                // where the linked branch always enlarges.
                                if(linkedWindow.Category.Id.IntegerValue!= (int)BuiltInCategory.OST_CurtainWallPanels)
                                BoundingBoxUtils.ExpandBBoxTwoTimes(ref newOutline, dir1.Negate(), docnfo.instance);

                                BoundingBoxIntersectsFilter boundingBoxFilter = new BoundingBoxIntersectsFilter(newOutline);
                                FilteredElementCollector collectorWalls = new FilteredElementCollector(currentDocument);
                                IList<Wall> wallsFilter = collectorWalls.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().
                                    WherePasses(boundingBoxFilter).Cast<Wall>().ToList();
                                wallsFilter = CommonOpening.GetValidWallsForLinkedWindow(wallsFilter, docnfo.instance, linkedWindow);

                                FilteredElementCollector collectorOpenings = new FilteredElementCollector(currentDocument);
                                IList<Element> openingsFilter = collectorOpenings.OfCategory(BuiltInCategory.OST_SWallRectOpening).
                                    WherePasses(boundingBoxFilter).ToList();

                                double openingWdim = 1;
                                double openingHdim = 1;
                                CommonOpening.GetDimensions(linkedWindow, ref openingWdim, ref openingHdim, linkedWindow.Document);

                                foreach (var wallFilter in wallsFilter)
                                {
                                    if (!CommonOpening.IsWallValid(wallFilter))
                                        continue;

                                    // Walls that already hold a matching opening produce no
                                    // record.
                                    if (CommonOpening.CheckIfExistsGoodOpening(linkedWindow, wallFilter, openingsFilter))
                                        continue;

                                    LocationCurve h1CurveWall = wallFilter.GetLocationCurve();
                                    var p1 = h1CurveWall.Curve.Project(transWindowLocP);
                                    if (p1 == null || p1.XYZPoint == null)
                                        continue;
                                    try
                                    {
                                        bool needsOpening = true;
                                        // The check runs per window, not per wall. Once any stored
                                        // opening for this window still exists, no wall near it
                                        // gets a new record in this pass.
                                        if (existingOpenings.Any(x => x.formOpeningFromUID == linkedWindow.UniqueId))
                                        {
                                            var windowOpenings = existingOpenings.FindAll(x => x.formOpeningFromUID == linkedWindow.UniqueId);
                                            foreach (var info in windowOpenings)
                                            {
                                                // A stored record whose element has since been
                                                // deleted does not count as coverage.
                                                var opening = NordeMex.ElementUtils.CollectorUtils.GetElement(currentDocument, info.openingUID);
                                                if (opening != null)
                                                {
                                                    needsOpening = false;

                                                    break;
                                                }
                                            }
                                        }
                                        else
                                            needsOpening = true;

                                        if (needsOpening)
                                        {
                                            // The same GUID fills both the opening UID and the
                                            // newOpeningUID. This keeps pending records distinct
                                            // from one another and from real element UniqueIds.
                                            string myUuidAsString = Guid.NewGuid().ToString();
                                            bool hasWidthHeight= CommonOpening.HasValidBuiltinWidthAndHeigthParameters(linkedWindow);
                                            // The link instance UniqueId ties the record to one
                                            // placement of the linked model.
                                            newOpenings.Add(new OpeningInfo(myUuidAsString, linkedWindow.UniqueId, docnfo.instance.UniqueId,
                                                        wallFilter.UniqueId, myUuidAsString, -1, hasWidthHeight));
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only failures outside the per-wall try reach here, and they end the work
                        // for this window.
                        DebugUtils.WriteLine(ex);
                    }
                }
            }
            #endregion
            #region local document
            else
            {
                foreach (var linkedWindow in allLinkedWindows)
                {
                    try
                    {
                        BoundingBoxXYZ linkedWindowBB = linkedWindow.get_BoundingBox(null);
                        if (linkedWindowBB != null)
                        {
                            // Called for every window that has a bounding box, the same as in the
                            // linked branch.
                            OpeningsProjectInfoPersistence.Init(currentDocument, true);
                            XYZ linkedWindowLocP = linkedWindow.GetLocationPointPoint();
                            XYZ transWindowLocP = linkedWindowLocP;
                            XYZ tPointMin = linkedWindowBB.Min;
                            XYZ tPointMax = linkedWindowBB.Max;
                            XYZ dir1 = (linkedWindow as FamilyInstance).FacingOrientation;
                            Outline newOutline = new Outline(tPointMin, tPointMax);
                            // Local windows are always enlarged, including curtain wall panels.
                            BoundingBoxUtils.ExpandBBoxTwoTimes(ref newOutline, dir1.Negate());

                            BoundingBoxIntersectsFilter boundingBoxFilter = new BoundingBoxIntersectsFilter(newOutline);
                            FilteredElementCollector collectorWalls = new FilteredElementCollector(currentDocument);
                            IList<Wall> wallsFilter = collectorWalls.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().
                                WherePasses(boundingBoxFilter).Cast<Wall>().ToList();
                            wallsFilter = CommonOpening.GetValidWallsForLocalWindow(wallsFilter, linkedWindow);

                            FilteredElementCollector collectorOpenings = new FilteredElementCollector(currentDocument);
                            IList<Element> openingsFilter = collectorOpenings.OfCategory(BuiltInCategory.OST_SWallRectOpening).
                                WherePasses(boundingBoxFilter).ToList();

                            XYZ midPoint = linkedWindowBB.GetBoundingBoxMidPoint();
                            // A wall that this facing line misses is skipped, as in
                            // InsertOpening's local branch.
                            Line line = LineUtils.NewLineUnbound(midPoint, (linkedWindow as FamilyInstance).FacingOrientation);
                            double openingWdim = 1;
                            double openingHdim = 1;
                            CommonOpening.GetDimensions(linkedWindow, ref openingWdim, ref openingHdim, linkedWindow.Document);

                            foreach (var wallFilter in wallsFilter)
                            {
                                if (!CommonOpening.IsWallValid(wallFilter))
                                    continue;

                                LocationCurve h1CurveWall = wallFilter.GetLocationCurve();

                                // The facing-line test runs before the existing-opening and
                                // projection checks.
                                if (midPoint != null && wallFilter.GetType() != typeof(FamilyInstance))
                                {
                                    List<XYZ> intersection = line.FindIntersectionsMethod(wallFilter);
                                    if (intersection.Count == 0)
                                        continue;
                                }


                                if (CommonOpening.CheckIfExistsGoodOpening(linkedWindow, wallFilter, openingsFilter))
                                    continue;

                                var p1 = h1CurveWall.Curve.Project(transWindowLocP);
                                if (p1 == null || p1.XYZPoint == null)
                                    continue;



                                try
                                {
                                    bool needsOpening = true;
                                    // Coverage is decided per window from existing records whose
                                    // element can still be found, as in the linked branch.
                                    if (existingOpenings.Any(x => x.formOpeningFromUID == linkedWindow.UniqueId))
                                    {
                                        var windowOpenings = existingOpenings.FindAll(x => x.formOpeningFromUID == linkedWindow.UniqueId);
                                        foreach (var info in windowOpenings)
                                        {
                                            var opening = NordeMex.ElementUtils.CollectorUtils.GetElement(currentDocument, info.openingUID);
                                            if (opening != null)
                                            {
                                                needsOpening = false;

                                                break;
                                            }
                                        }
                                    }
                                    else
                                        needsOpening = true;

                                    if (needsOpening)
                                    {
                                        string myUuidAsString = Guid.NewGuid().ToString();
                                        bool hasWidthHeight = CommonOpening.HasValidBuiltinWidthAndHeigthParameters(linkedWindow);
                                        // "-1" stands in for the link instance. Unlike
                                        // InsertOpening's local branch, the width and height flag
                                        // here comes from the window's parameters.
                                        newOpenings.Add(new OpeningInfo(myUuidAsString, linkedWindow.UniqueId, "-1",
                                                    wallFilter.UniqueId, myUuidAsString, -1, hasWidthHeight));
                                    }
                                }
                                catch
                                {

                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged, and the window is left out of the result.
                        DebugUtils.WriteLine(ex);
                    }
                }
            }
            #endregion

            // An empty list means every window was found covered, had no bounding box, had no
            // valid wall, or failed.
            return newOpenings;
        }
        #endregion
    }
}
