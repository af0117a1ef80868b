/*
 * Keeps the stored record that ties a cutting element, possibly from a linked file, to the host it
 * passes through and to the opening family instance placed for them, and inserts, checks and
 * repairs that opening. Two flows share the state held in PairStateType, oElement and the stored
 * sizes, offsets and points. FindStructuralChanges or FindChanges runs first to classify the pair.
 * InsertUpdateStructuralOpening or InsertUpdatePair then acts on that state by placing, deleting,
 * fixing or accepting changes. Placement goes by host type to wall, floor, ceiling, roof or
 * framing code that sizes the opening for slanted passes. Static helpers group pairs, match XML
 * pairs against model pairs and walk joined sub-pairs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using FenveRex.Extentions.InsertElements;
using FenveRex.Extentions.Common.Controls.Modify2MenuCommands;
using FenveRex.Extentions.Common.Enums;
using FenveRex.Extentions.Common.Openings;
using FenveRex.Extentions.Common.StorageClasses;
using FenveRex.Extentions.CutOpening.HelperClasses;
using FenveRex.Extentions.IFC;
using FenveRex.Extentions.Utilities;
using FenveRex.UnitUtilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.ElementUtils.StorageClasses;
using NordeMex.Geometry;
using NordeMex.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FenveRex.Extentions.CutOpening.PersistenceData
{
    /// <summary>
    /// Holds the data of a cutting element, the host element it cuts and the opening created for them.
    /// </summary>
    public class ElementPair
    {
        /// <summary>
        /// Unwraps the ElementInfoCS and hands its Element to the Element overload. A null wrapper,
        /// a null element or any exception thrown while reading them gives false, so callers can
        /// pass entries from a mixed selection without checking them first.
        /// </summary>
        public static bool IsWindowDoor(ElementInfoCS elementInfo)
        {
            try
            {
                if (elementInfo != null && elementInfo.Element != null)
                {
                    return IsWindowDoor(elementInfo.Element);
                }
            }
            catch
            { }
            return false;
        }

        /// <summary>
        /// Returns true only when the element's category Id is in
        /// GlobalParametersOpenings.StructuralOpeningCategories. A null element, a null category or
        /// an exception while reading the category Id all give false.
        /// </summary>
        public static bool IsWindowDoor(Element element)
        {
            try
            {
                if (element != null && element.Category != null && GlobalParametersOpenings.StructuralOpeningCategories.Contains(element.Category.Id.IntegerValue))
                {
                    return true;
                }
            }
            catch
            { }
            return false;
        }

        #region FindStructuralChanges
        /// <summary>
        /// Define changes
        /// </summary>
        /// <param name="docManager"></param>
        public void FindStructuralChanges(CutDocumentManager docManager)
        {
            // Pairs in the Add state keep their state, so a pending insert is not overwritten by a
            // change check.
            if (docManager != null && PairStateType != ElementChangeType.Add)
            {
                // DefineStructuralChange returns None when the opening still matches. A pair whose
                // checks all pass is therefore reset to None here, and
                // InsertUpdateStructuralOpening then leaves it alone. A null docManager leaves the
                // previous state in place.
                PairStateType = DefineStructuralChange(docManager);
            }
        }

        /// <summary>
        /// Compares the opening with the current state of the cutting element and its host.
        /// </summary>
        /// <param name="docManager"></param>
        /// <returns></returns>
        public ElementChangeType DefineStructuralChange(CutDocumentManager docManager)
        {
            // The result only moves away from None through the branches below. An exception
            // anywhere is swallowed and the value reached so far is returned, so an interrupted
            // check can still report a dimension change found before the failure.
            ElementChangeType result = ElementChangeType.None;
            try
            {
                // Without a placed opening there is nothing to compare, and the method returns
                // None. The structural flow does not switch such a pair to Add here.
                if (oElement != null)
                {
                    Instance instance = null;
                    // A cutting element from a linked file needs its link instance. Its points are
                    // in link coordinates and have to be transformed into the host project.
                    if (!string.IsNullOrWhiteSpace(CuttingElement.LinkedDocInstancesGUID))
                    {
                        instance = docManager.GetRVTInstanceForCuttingElement(this) as Instance;
                        if (instance == null)
                        {
                            return ElementChangeType.DeletedLinkedFileInstance;
                        }
                    }
                    // The link instance is checked before the cutting element itself. A pair whose
                    // link instance has gone therefore reports DeletedLinkedFileInstance even when
                    // its cutting element reference is also empty.
                    if (CuttingElement.oElement == null)
                    {
                        return ElementChangeType.DeletedLinkedWindow;
                    }
                    // The cutting element is used in its own document's terms here. Only the
                    // location point read further down is moved into project coordinates.
                    Element element = CuttingElement.oElement;
                    List<Element> lElement = new List<Element>();
                    // CheckIfExistsGoodOpening receives a list of candidate openings. Only this
                    // pair's opening is offered, so the answer concerns that one instance and no
                    // other opening in the model.
                    lElement.Add(oElement);
                    // A missing opening of matching size marks a dimension change. Later position
                    // checks may upgrade it to ChangePositionSize.
                    var exists = CommonOpening.CheckIfExistsGoodOpening(element, lElement);
                    if (!exists)
                    {
                        result = ElementChangeType.ChangeDimension;
                    }
                    // With a known host, the host and the position are checked. With no host, the
                    // else branch searches for a wall that the cutting element still crosses.
                    if (HostElement.oElement != null)
                    {
                        // GetHostData reads the host the opening sits on in the model now. It is
                        // compared with the host stored in the pair to see whether Revit rehosted
                        // the opening.
                        var hostData = ElementInfoCS.GetHostData(oElement);
                        // UniqueIds are compared without regard to case.
                        if (hostData != null && hostData.HostElement != null && HostElement.oElement != null &&
                            hostData.HostElement.UniqueId.ToLower() != HostElement.oElement.UniqueId.ToLower())
                        {
                            // A host change overrides every other finding: the position check in
                            // the else branch is skipped, and any ChangeDimension set above is
                            // replaced by ChangeHost.
                            result = ElementChangeType.ChangeHost;
                        }
                        else
                        {
                            // The location point of the cutting element is in its own document's
                            // coordinates. For a linked element it is mapped into project
                            // coordinates by the link instance transform before it is compared
                            // with the wall.
                            XYZ newPosition = element.GetLocationPointPoint();
                            if (instance != null)
                            {
                                newPosition = instance.GetTransform().OfPoint(newPosition);
                            }
                            XYZ translation;
                            // IsValidPosition projects the cutting element's point onto the wall's
                            // location curve and compares the result with the opening. FixPosition
                            // calls it again when the change is applied and uses the translation
                            // it returns then.
                            if (!IsValidPosition(oElement, newPosition, HostElement.oElement as Wall, out translation))
                            {
                                // Example: a window that was both resized and moved first gets
                                // ChangeDimension from the size check, then fails the position
                                // check here and ends as ChangePositionSize. A window that was
                                // only moved ends as ChangePosition.
                                if (result == ElementChangeType.ChangeDimension)
                                {
                                    result = ElementChangeType.ChangePositionSize;
                                }
                                else
                                {
                                    result = ElementChangeType.ChangePosition;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With the host gone, the pair is re-hosted if a valid wall still exists.
                        // Otherwise its opening is deleted.
                        var LPointAndWalls = ModelDataAnalyzer.FindValidWallsForCuttingWindow(docManager.CurrentProjectDocument, CuttingElement.oElement, instance);
                        // IsNullOrEmptyIList covers both a null result and an empty list. Either
                        // one means that no wall is left for the cutting element, and the pair is
                        // marked Delete.
                        if (!CollectionUtils.IsNullOrEmptyIList(LPointAndWalls))
                        {
                            result = ElementChangeType.ChangeHost;
                        }
                        else
                        {
                            result = ElementChangeType.Delete;
                        }
                    }
                }
            }
            catch
            { }//end try catch
            return result;
        }//end DefineStructuralChange

        /// <param name="cutDocumentManager"></param>
        /// <param name="openingFs"></param>
        /// <returns></returns>
        public bool InsertUpdateStructuralOpening(CutDocumentManager cutDocumentManager, FamilySymbol openingFs, ref ElementChangeTypeResult changeResult)
        {
            // Only pairs in a pending state reach the switch. INVALID returns false without
            // touching the model.
            if (cutDocumentManager != null && PairStateType != ElementChangeType.None)
            {
                switch (PairStateType)
                {
                    case ElementChangeType.INVALID:
                    case ElementChangeType.None:
                        return false;
                    case ElementChangeType.Add:
                        // AddStructuralOpening stores the new instance, or null, in oElement. If
                        // no instance was created, the Add state is kept, the switch breaks and
                        // the method returns false, so a later pass can try again.
                        AddStructuralOpening(cutDocumentManager, openingFs);
                        if (oElement != null)
                        {
                            // The state is cleared at once so that the next FindStructuralChanges
                            // compares this opening instead of inserting it again.
                            PairStateType = ElementChangeType.None;
                            changeResult = ElementChangeTypeResult.Inserted;
                            // GUID and Id are copied from the new instance because oElement is
                            // excluded from XML. These two values are what the saved record keeps
                            // to find the opening again.
                            GUID = oElement.UniqueId;
                            Id = oElement.Id.IntegerValue;
                            return true;
                        }
                        break;
                    case ElementChangeType.Delete:
                    // Delete and every change type take this path, and UpdateStructuralPair
                    // chooses between deleting and repairing. Updated is reported whether or not a
                    // repair step succeeded inside it.
                    default:
                        UpdateStructuralPair(cutDocumentManager);
                        changeResult = ElementChangeTypeResult.Updated;
                        return true;
                }//end outer switch
            }//end if
            return false;
        }//end InsertUpdatePair

        /// <param name="cutDocumentManager"></param>
        /// <param name="openingFs"></param>
        public void AddStructuralOpening(CutDocumentManager cutDocumentManager, FamilySymbol openingFs)
        {
            // Exceptions from the insertion are swallowed. If openingFs is null, oElement keeps
            // its previous value.
            try
            {
                if (openingFs != null)
                {
                    // lastSymbol is passed through to CreateNewType, and its content is not read
                    // after the call.
                    string lastSymbol = "";
                    oElement = InsertStructuralOpening(cutDocumentManager, openingFs, ref lastSymbol);
                }
            }
            catch
            { }
        }//end AddOpening

        /// <param name="cutDocumentManager"></param>
        /// <param name="openingFs"></param>
        /// <param name="lastSymbol"></param>
        /// <returns></returns>
        public FamilyInstance InsertStructuralOpening(CutDocumentManager cutDocumentManager, FamilySymbol openingFs, ref string lastSymbol)
        {
            // element stays null unless a placement succeeds. When several walls are tried, it
            // ends up holding the last instance that was created successfully, and that instance
            // is the return value.
            FamilyInstance element = null;
            if (openingFs != null)
            {
                try
                {
                    Instance instance = null;
                    // A linked cutting element needs its link instance so that the wall search can
                    // apply its transform. Without the link instance, nothing is placed and null
                    // is returned.
                    if (!string.IsNullOrWhiteSpace(CuttingElement.LinkedDocInstancesGUID))
                    {
                        instance = cutDocumentManager.GetRVTInstanceForCuttingElement(this) as Instance;
                        if (instance == null)
                        {
                            return null;
                        }
                    }
                    // Each entry holds a point on a wall, the wall itself in Element, and an XYZ
                    // in AdditionalData whose Z is used as the placement height further down.
                    var lPointAndWalls = ModelDataAnalyzer.FindValidWallsForCuttingWindow(cutDocumentManager.CurrentProjectDocument, CuttingElement.oElement, instance);
                    if (!CollectionUtils.IsNullOrEmptyIList(lPointAndWalls))
                    {
                        // The sizes default to 1 and are replaced by GetDimensions from the
                        // cutting element. They are converted with MyUnit.CovertToAPI before they
                        // are written to the instance, and they are passed as they are to the
                        // symbol lookup and CreateNewType.
                        double lengthOrDiameter = 1;
                        double heightOrOuterDiameter = 1;
                        CommonOpening.GetDimensions(CuttingElement.oElement, ref lengthOrDiameter, ref heightOrOuterDiameter, CuttingElement.oElement.Document);

                        // Only the pair's own wall, where its host is known, gets an instance: the
                        // window's other walls have pairs of their own.
                        foreach (var pointAndWall in lPointAndWalls)
                        {
                            if (HostElement != null && HostElement.oElement != null && pointAndWall.Element.Id.IntegerValue != HostElement.oElement.Id.IntegerValue)
                                continue;
                            // A failure on one wall is swallowed so that the remaining walls are
                            // still tried. Only the instance from a wall that succeeds is kept in
                            // element.
                            try
                            {
                                FamilySymbol openingSmb = null;
                                // A family whose sizes are instance parameters is used as it is. A
                                // type-parameter family needs a symbol matching the sizes, which
                                // is found or else created.
                                if (!CommonOpening.IsDimensionsTypeParam(openingFs))
                                {
                                    openingSmb = openingFs;
                                }
                                else if (CommonOpening.IsDimensionsEqual(openingFs, CuttingElement.oElement))
                                {
                                    openingSmb = openingFs;
                                }
                                else
                                {
                                    openingSmb = CommonOpening.FindFamilySymbolInFamily(openingFs.Family, lengthOrDiameter, heightOrOuterDiameter, cutDocumentManager.CurrentProjectDocument);
                                }
                                // When neither the given symbol nor an existing symbol of matching
                                // size can be used, CreateNewType may build a new type. It fills
                                // openingSmb through its ref argument, and a null result skips
                                // this wall.
                                if (openingSmb == null)
                                {
                                    CommonOpening.CreateNewType(cutDocumentManager.CurrentProjectDocument, openingFs, null, ref lastSymbol, CuttingElement.oElement, lengthOrDiameter, heightOrOuterDiameter, ref openingSmb);
                                }
                                if (openingSmb != null)
                                {
                                    // The point combines the wall point's X and Y with the Z of
                                    // AdditionalData. If AdditionalData is not an XYZ, the cast
                                    // yields null and the exception is swallowed by the catch of
                                    // this wall.
                                    XYZ point = new XYZ(pointAndWall.Point.X, pointAndWall.Point.Y, (pointAndWall.AdditionalData as XYZ).Z);
                                    try
                                    {
                                        // createdBefore holds the instance from an earlier wall. A
                                        // failure in this pass can then restore it, and the
                                        // post-processing below only runs for an instance created
                                        // in this pass.
                                        FamilyInstance createdBefore = element;
                                        SubTransaction subTransaction = new SubTransaction(cutDocumentManager.CurrentProjectDocument);
                                        // A Revit sub-transaction has to run inside an open
                                        // transaction on the same document, so the caller must
                                        // already have a transaction started.
                                        subTransaction.Start();
                                        try
                                        {
                                            // The instance is hosted on the wall at its level,
                                            // with the Z value taken from the AdditionalData point
                                            // instead of the wall point.
                                            element = cutDocumentManager.CurrentProjectDocument.Create.NewFamilyInstance(point, openingSmb, pointAndWall.Element, pointAndWall.Element.Level(), Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                                            try
                                            {
                                                // A zero move followed by setting the location
                                                // forces the instance onto the exact point after
                                                // Revit's hosted placement. If either step throws,
                                                // the sub-transaction is rolled back and element
                                                // goes back to the instance of an earlier wall.
                                                TransformationUtils.MoveElement(element, XYZ.Zero, true);
                                                (element.Location as Autodesk.Revit.DB.LocationPoint).Point = point;

                                                subTransaction.Commit();
                                            }
                                            catch
                                            {
                                                subTransaction.RollBack();
                                                element = createdBefore;
                                            }//end try
                                        }
                                        catch
                                        {
                                            // When NewFamilyInstance itself throws, the
                                            // sub-transaction is rolled back if it is still open.
                                            // element keeps its earlier value because the
                                            // assignment never took place.
                                            if (subTransaction.GetStatus() == TransactionStatus.Started)
                                            {
                                                subTransaction.RollBack();
                                            }
                                        }//end try
                                        // The post-processing is limited to a new instance. If
                                        // this wall failed and element went back to an earlier
                                        // instance, that instance is not resized a second time.
                                        if (element != null && element != createdBefore)
                                        {
                                            try
                                            {
                                                TransformationUtils.MoveElement(element, XYZ.Zero, true); // to trigger regeneration
                                                // Regenerating after the zero move lets the
                                                // instance's orientation settle before the facing is
                                                // recomputed.
                                                cutDocumentManager.RegenerateDocument();

                                                // Flipping twice leaves the facing as it was but
                                                // makes Revit recompute it. FlipFacingIfNeeded then
                                                // sets the facing against the wall.
                                                element.flipFacing();
                                                element.flipFacing();
                                                CommonOpening.FlipFacingIfNeeded(element, pointAndWall.Element as Wall);
                                            }
                                            catch
                                            { }

                                            // Both sizes go through MyUnit.CovertToAPI, which
                                            // converts them into the document's API length units
                                            // before they are written to DOOR_WIDTH and
                                            // DOOR_HEIGHT.
                                            var w = MyUnit.CovertToAPI(lengthOrDiameter, cutDocumentManager.CurrentProjectDocument, UnitType.UT_Length);
                                            var h = MyUnit.CovertToAPI(heightOrOuterDiameter, cutDocumentManager.CurrentProjectDocument, UnitType.UT_Length);

                                            // Width and height are written crossed over:
                                            // DOOR_WIDTH receives the converted height value and
                                            // DOOR_HEIGHT the length. FixDimension uses the same
                                            // crossing, so the two must stay consistent.
                                            ParameterUtils.SetParameterValue(element, BuiltInParameter.DOOR_WIDTH, h);
                                            ParameterUtils.SetParameterValue(element, BuiltInParameter.DOOR_HEIGHT, w);
                                            try
                                            {
                                                // Another zero move after the size parameters are
                                                // set makes Revit regenerate the instance with its
                                                // new width and height. A failure here is ignored.
                                                TransformationUtils.MoveElement(element, XYZ.Zero, true); // to trigger regeneration
                                            }
                                            catch { }
                                        }
                                    }
                                    catch
                                    { }
                                }
                            }
                            catch
                            { }//end try
                        }
                    }
                }//end try
                catch (Exception ex)
                {
                    DebugUtils.WriteLine(ex);
                }
            }
            // The result is null when openingFs is null, when the link instance is missing, when
            // no wall was found or when every placement failed.
            return element;
        }//end multimethod

        /// <param name="cutDocumentManager"></param>
        private void UpdateStructuralPair(CutDocumentManager cutDocumentManager)
        {
            // The opening is deleted when the cutting element or its link is gone, and the state
            // is normalised to Delete.
            if (CuttingElement.oElement == null || PairStateType == ElementChangeType.Delete || PairStateType == ElementChangeType.DeletedLinkedWindow || PairStateType == ElementChangeType.DeletedLinkedFileInstance)
            {
                // Deletion also covers a cutting element that has vanished while the pair was in
                // some other change state, because the null check comes first.
                DocumentUtils.DeleteElement(oElement);
                // Every deletion reason collapses into Delete so that later passes see a single
                // state for a removed opening.
                PairStateType = ElementChangeType.Delete;
            }
            else
            {
                // All the other states are passed to UpdateStructuralOpening, which applies only
                // the fix that matches the current state.
                UpdateStructuralOpening(cutDocumentManager);
            }
        }

        /// <param name="cutDocumentManager"></param>
        private void UpdateStructuralOpening(CutDocumentManager cutDocumentManager)
        {
            try
            {
                // ChangeCutOffset breaks without action, and ChangeHost matches no case. For those
                // states the switch changes nothing in the model.
                switch (PairStateType)
                {
                    case ElementChangeType.ChangeCutOffset:
                        break;
                    case ElementChangeType.ChangePosition:
                        // FixPosition moves the opening back onto the wall line at the cutting
                        // element's point. Its boolean result is not used here.
                        FixPosition(cutDocumentManager);
                        break;
                    case ElementChangeType.ChangeDimension:
                        // FixDimension takes the opening and the cutting element and either
                        // resizes the opening through its instance parameters or switches it to a
                        // type whose sizes match.
                        FixDimension(oElement, CuttingElement.oElement);
                        break;
                    case ElementChangeType.ChangePositionSize:
                        {
                            // The size is fixed first and the position second, and both steps run
                            // even if the first one reports failure.
                            FixDimension(oElement, CuttingElement.oElement);
                            FixPosition(cutDocumentManager);
                            break;
                        }
                    case ElementChangeType.ChangeForm:
                        {
                            // A change of form cannot be patched, so the opening is deleted and
                            // reinserted with the old symbol. The host is updated only when a host
                            // was already known.
                            FamilySymbol fs = (oElement as FamilyInstance).Symbol;
                            if (fs != null)
                            {
                                DocumentUtils.DeleteElement(oElement);
                                // oElement is cleared at once. A failed reinsertion then leaves
                                // the pair without an opening instead of holding a deleted
                                // element.
                                oElement = null;
                                try
                                {
                                    string lastSymbol = "";
                                    oElement = InsertStructuralOpening(cutDocumentManager, fs, ref lastSymbol);
                                    if (oElement != null)
                                    {
                                        // The identifiers are refreshed because the reinserted
                                        // opening is a new element with a new UniqueId and Id.
                                        GUID = oElement.UniqueId;
                                        Id = oElement.Id.IntegerValue;
                                        var hostData = ElementInfoCS.GetHostData(oElement);
                                        if (hostData != null && hostData.HostElement != null && HostElement.oElement != null)
                                        {
                                            HostElement = new HostElement(hostData.HostElement);
                                        }
                                    }
                                }
                                catch
                                { }
                            }
                            break;
                        }//end case
                }//end switch
            }
            catch
            {
            }
        }// end try  catch
        #endregion

        #region data
        /// <summary>
        /// Revit element Id of the opening as an integer. The value -1 means that there is no
        /// opening, and ResetOpening sets it back to that.
        /// </summary>
        public int Id = -1;

        /// <summary>
        /// UniqueId of the opening, kept in XML so that the instance can be found again.
        /// ResetOpening clears it to an empty string.
        /// </summary>
        public string GUID;

        /// <summary>
        /// The live opening instance. It is excluded from XML, so after deserialization it stays
        /// null until it is set again from GUID or Id.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Element oElement;

        [System.Xml.Serialization.XmlIgnore]
        public bool changedInSession;

        public bool LockOpeningShape;

        /// <summary>
        /// Describes the shared parameter that receives MarkingValue in AssignMarkingValue. When it
        /// is null, no marking is written.
        /// </summary>
        public ParameterInfoBase MarkingParameter;

        /// <summary>
        /// Describes the shared parameter that CalculateElevation fills. When it is null, the
        /// elevation step is skipped and CalculateElevation returns 0.
        /// </summary>
        public ParameterInfoBase ElevationParameter;

        /// <summary>
        /// Describes the shared parameter that AssignShapeValue fills with the description of
        /// CurrentElementForm.
        /// </summary>
        public ParameterInfoBase ShapeParameter;

        /// <summary>
        /// Stored cut offset. SetCutOffset writes it to the opening, CheckForCutOffset compares the
        /// opening's value with it, and the round-opening formulas use it to enlarge the diagonal
        /// of a rectangular element.
        /// </summary>
        public double CutOffset;

        /// <summary>
        /// Stored additional top offset. SetAdditionalTopCutOffset writes it, CheckForCutOffset
        /// compares against it, and UpdatePair replaces it when a change is accepted.
        /// </summary>
        public double AdditionalTopCutOffset;

        /// <summary>
        /// Stored additional bottom offset. It is handled in the same way as the top offset,
        /// through SetAdditionalBottomCutOffser and CheckForCutOffset.
        /// </summary>
        public double AdditionalBottomCutOffset;

        /// <summary>
        /// Location of the opening as placed. CheckPosition compares the opening's current point
        /// with it, and UpdatePair moves the opening back to it on undo.
        /// </summary>
        public XYZPoint InsertedPoint;

        /// <summary>
        /// Point chosen by the insertion code before face-based placement or later moves. It is
        /// excluded from XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public XYZPoint CalculatedInsertPoint;

        /// <summary>
        /// Sizes of the cutting element that drive insertion. UpdatePair stores the height or outer
        /// diameter in Dim1 and the width in Dim2.
        /// </summary>
        public DimensionsInfo Dimentions;

        /// <summary>
        /// Sizes written to the opening at insertion: Dim1 for the h or D parameter and Dim2 for b.
        /// CheckDimenisons compares the opening with them, and SetInsertedDimmensions writes them
        /// back.
        /// </summary>
        public DimensionsInfo InsertedDimentions;

        /// <summary>
        /// Direction of the cutting element's width. CorrectRotationForOpeningIfNeeded aligns the
        /// opening's hand orientation to it, and GetHostPlane uses it as a span vector.
        /// </summary>
        public XYZPoint WidthVector;

        /// <summary>
        /// Direction of the cutting element's height. It aligns the facing orientation only when no
        /// WidthVector is stored, and GetHostPlane also needs it.
        /// </summary>
        public XYZPoint HeightVector;

        public string LevelName;

        public double LevelElementElevetion;

        /// <summary>
        /// Id of this pair, not related to Revit
        /// </summary>
        public string PairGuid;

        /// <summary>
        /// Record of the host element. Its oElement is the live host, and its GUID is compared by
        /// CheckHost and serves as the key in GroupByHost.
        /// </summary>
        public HostElement HostElement;

        /// <summary>
        /// Record of the cutting element. LinkedDocInstancesGUID marks an element from a linked
        /// file, and RvtFileName names the file the element belongs to.
        /// </summary>
        public CuttingElement CuttingElement;

        /// <summary>
        /// Pairs merged into this one when openings are joined. Null or empty means that the
        /// opening is not joined, as IsOpeningJoined tests.
        /// </summary>
        private List<ElementPair> _subPairs;

        /// <summary>
        /// Join settings. Only InsulationThicknessByConfig is read in this class, as the grouping
        /// key in GroupByInsulationThincnessElementCategoryAndHost.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public JoineryData JoinerySettings;

        [System.Xml.Serialization.XmlIgnore]
        public Outline OpeningOutlineForJoin;

        /// <summary>
        /// New pairs start in the Add state, so the first InsertUpdatePair inserts them.
        /// </summary>
        public ElementChangeType PairStateType = ElementChangeType.Add;

        [System.Xml.Serialization.XmlIgnore]
        public ElementChangeType PairStateTypeInSession = ElementChangeType.None;

        /// <summary>
        /// Text written to the marking parameter by AssignMarkingValue. It is empty by default.
        /// </summary>
        public string MarkingValue = string.Empty;

        /// <summary>
        /// Together with ElevationPosition, it selects the two-letter code that CalculateElevation
        /// passes to the elevation calculation.
        /// </summary>
        public CalculationSystem ElevationSystem = CalculationSystem.Project;

        public CalculationType ElevationPosition = CalculationType.Bottom;

        /// <summary>
        /// Shape of the cutting element's cross-section as the size formulas use it. It differs
        /// from CurrentElementForm when a round opening covers a rectangular element or the
        /// reverse.
        /// </summary>
        public OpeningShape ElementForm = OpeningShape.Rectangle;

        /// <summary>
        /// Shape of the opening family actually placed. It chooses the symbol through
        /// GetOpeningSymbolByOpeningShape and which size parameters are read and written.
        /// </summary>
        public OpeningShape CurrentElementForm = OpeningShape.Rectangle;

        [System.Xml.Serialization.XmlIgnore]
        public bool FullIntersect = true;

        [System.Xml.Serialization.XmlIgnore]
        public string ElevationCalculationCode
        {
            get
            {
                // Example: ElevationSystem Project and ElevationPosition Bottom give the code
                // "PB".
                return ElevationSystemString + ElevationPositionString;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string ElevationSystemString
        {
            get
            {
                // The first letter of each enum name forms the code, so ElevationCalculationCode
                // is two characters, system then position.
                return Enum.GetName(typeof(CalculationSystem), ElevationSystem).Substring(0, 1).ToUpper();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string ElevationPositionString
        {
            get
            {
                return Enum.GetName(typeof(CalculationType), ElevationPosition).Substring(0, 1).ToUpper();
            }
        }

        /// <summary>
        /// Plain accessor over _subPairs that returns and replaces the list itself. It is
        /// serialized under this name.
        /// </summary>
        public List<ElementPair> SubElementPairs
        {
            get
            {
                return _subPairs;
            }
            set
            {
                _subPairs = value;
            }
        }
        #endregion
        #region consturctor
        public ElementPair()
        {
            // PairGuid identifies the pair across the cutting and host records. It is copied into
            // both in the second constructor.
            PairGuid = Guid.NewGuid().ToString();
        }// end constructor

        /// <param name="pipe"></param>
        /// <param name="host"></param>
        public ElementPair(Element pipe, Element host)
            : this()
        {
            // CuttingElement and HostElement read their data from the elements given. The
            // parameter named pipe can be any cutting element.
            CuttingElement = new CuttingElement(pipe);
            CuttingElement.PairGuid = PairGuid;
            HostElement = new HostElement(host);
            HostElement.PairGuid = PairGuid;
            try
            {
                // The host Id at creation time is kept apart from later host changes. A failure
                // while reading it is ignored and leaves OriginalHostId as it was.
                HostElement.OriginalHostId = host.Id.IntegerValue;
            }
            catch
            { }
        }// end constructor

        public void ResetOpening()
        {
            // Drops the link to the opening without touching the model, so the next FindChanges
            // marks the pair Add again.
            oElement = null;
            GUID = "";
            Id = -1;
        }
        #endregion

        #region FindChanges
        /// <summary>
        /// Define changes
        /// </summary>
        /// <param name="docManager"></param>
        public void FindChanges(CutDocumentManager docManager, bool revision)
        {
            if (docManager != null)
            {
                // A pair without an opening is always scheduled for insertion, whatever its
                // previous state, and the comparison is skipped.
                if (oElement == null)
                {
                    PairStateType = ElementChangeType.Add;
                    return;
                }
                PairStateType = DefineChange(docManager, revision);
            }
        }

        /// <param name="docManager"></param>
        /// <returns></returns>
        public ElementChangeType DefineChange(CutDocumentManager docManager, bool revision)
        {
            ElementChangeType result = ElementChangeType.None;
            try
            {
                if (oElement != null)
                {
                    // In a revision, a cutting element that is missing from its own project file
                    // is treated as deleted. A missing element from another file is kept, since it
                    // may just not be loaded.
                    if (revision && CuttingElement.oElement == null && !string.IsNullOrWhiteSpace(docManager.CurrentProjectFileName) &&
                        docManager.CurrentProjectFileName.ToLower() == CuttingElement.RvtFileName.ToLower())
                    {
                        return ElementChangeType.Delete;
                    }
                    // The check methods also return the new values through their ref arguments,
                    // but DefineChange keeps only their change types. UpdatePair runs the checks
                    // again when it applies a change.
                    double newCutOffset = 0;
                    double newCutAdditionalTopOffset = 0;
                    double newCutAdditionalBottomOffset = 0;
                    ElementChangeType resultCutOffset = CheckForCutOffset(ref newCutOffset, ref newCutAdditionalTopOffset, ref newCutAdditionalBottomOffset);

                    double newWidthOrInnerDiameter = 0;
                    double newHeightOrOuterDiameter = 0;
                    double newInsulationThickness = 0;
                    ElementChangeType resultDimension = CheckDimenisons(ref newWidthOrInnerDiameter, ref newHeightOrOuterDiameter, ref newInsulationThickness);

                    var newLocationPoint = new XYZ();
                    ElementChangeType resultPosition = CheckPosition(ref newLocationPoint);

                    ElementInfoCS newHostData = null;
                    ElementChangeType resultHost = CheckHost(ref newHostData);

                    // The form starts as the current shape, so CheckForm leaves it unchanged when
                    // no swap is detected.
                    OpeningShape newOpeningForm = CurrentElementForm;
                    ElementChangeType resultForm = CheckForm(ref newOpeningForm);

                    // Precedence, highest first: position plus size, dimension, position, host,
                    // form, cut offset. Only one change type is reported even when several apply.
                    if (resultCutOffset != ElementChangeType.None || resultDimension != ElementChangeType.None || resultPosition != ElementChangeType.None || resultHost != ElementChangeType.None || resultForm != ElementChangeType.None)
                    {
                        if (resultDimension != ElementChangeType.None)
                        {
                            if (resultPosition != ElementChangeType.None)
                            {
                                result = ElementChangeType.ChangePositionSize;
                            }
                            else
                            {
                                result = ElementChangeType.ChangeDimension;
                            }
                        }
                        if (result == ElementChangeType.None)
                        {
                            if (resultPosition != ElementChangeType.None)
                            {
                                result = ElementChangeType.ChangePosition;
                            }

                            if (result == ElementChangeType.None)
                            {
                                if (resultHost != ElementChangeType.None)
                                {
                                    result = ElementChangeType.ChangeHost;
                                }

                                if (result == ElementChangeType.None)
                                {
                                    if (resultDimension != ElementChangeType.None)
                                    {
                                        result = ElementChangeType.ChangeDimension;
                                    }

                                    if (result == ElementChangeType.None)
                                    {
                                        if (resultForm != ElementChangeType.None)
                                        {
                                            result = ElementChangeType.ChangeForm;
                                        }

                                        if (result == ElementChangeType.None)
                                        {
                                            if (resultForm != ElementChangeType.None)
                                            {
                                                result = ElementChangeType.ChangeForm;
                                            }

                                            if (result == ElementChangeType.None && resultCutOffset != ElementChangeType.None)
                                            {
                                                result = ElementChangeType.ChangeCutOffset;
                                            }
                                        } // end resultForm == . . .
                                    } // end resultDimension == . . .
                                } // end resultHost == . . .
                            } // end resultPosition == . . .
                        } // end result == . . .
                    } // end aggregate condition
                }// end if null
            } // try
            catch
            {
            }// end try catch

            // An exception anywhere in the checks gives None, because result is only assigned
            // after all of them have run.
            return result;
        }

        /// <summary>
        /// Compares the cut offsets of the opening with the stored ones.
        /// </summary>
        /// <param name="newCutOffset"></param>
        /// <param name="newCutAdditionalTopOffset"></param>
        /// <param name="newCutAdditionalBottomOffset"></param>
        /// <returns></returns>
        public ElementChangeType CheckForCutOffset(ref double newCutOffset, ref double newCutAdditionalTopOffset, ref double newCutAdditionalBottomOffset)
        {
            // Nothing is compared without an opening, and the offsets passed in keep their
            // starting values.
            ElementChangeType result = ElementChangeType.None;
            try
            {
                if (oElement != null)
                {
                    // check cut offset
                    var pCutOffset = oElement.GetMultiLanguageParameter(Common.Openings.GlobalParametersOpenings.ParameterName_CutOffset);
                    // Only a Double parameter is compared. A missing parameter or another storage
                    // type leaves that offset unchecked, and its new value stays 0.
                    if (pCutOffset != null && pCutOffset.StorageType == StorageType.Double)
                    {
                        newCutOffset = pCutOffset.GetParameterValueAsDoubleNotNullable();
                        // Example: a stored CutOffset of 0.1 and an opening value of 0.2 give
                        // ChangeCutOffset, and newCutOffset returns 0.2.
                        if (CutOffset.IsDoublesEqual(newCutOffset) == false)
                        {
                            result = ElementChangeType.ChangeCutOffset;
                        }
                    }

                    // Every offset is read, also after one differs, so UpdatePair stores the
                    // current values when accepting the change.
                    if (result == ElementChangeType.None || result == ElementChangeType.ChangeCutOffset)
                    {
                        // check additional top cut offset
                        pCutOffset = oElement.GetMultiLanguageParameter(Common.Openings.GlobalParametersOpenings.ParameterName_Additional_Top_Cut_Offset);
                        if (pCutOffset != null && pCutOffset.StorageType == StorageType.Double)
                        {
                            newCutAdditionalTopOffset = pCutOffset.GetParameterValueAsDoubleNotNullable();
                            if (AdditionalTopCutOffset.IsDoublesEqual(newCutAdditionalTopOffset) == false)
                            {
                                result = ElementChangeType.ChangeCutOffset;
                            }
                        }
                    }

                    if (result == ElementChangeType.None || result == ElementChangeType.ChangeCutOffset)
                    {
                        // check additional bottom cut offset
                        pCutOffset = oElement.GetMultiLanguageParameter(Common.Openings.GlobalParametersOpenings.ParameterName_Additional_Bottom_Cut_Offset);
                        if (pCutOffset != null && pCutOffset.StorageType == StorageType.Double)
                        {
                            newCutAdditionalBottomOffset = pCutOffset.GetParameterValueAsDoubleNotNullable();
                            if (AdditionalBottomCutOffset.IsDoublesEqual(newCutAdditionalBottomOffset) == false)
                            {
                                result = ElementChangeType.ChangeCutOffset;
                            }
                        }
                    }
                }
            }
            catch
            { }
            return result;
        }

        /// <summary>
        /// Compares the dimensions of the opening with the inserted dimensions.
        /// </summary>
        /// <param name="newWidthOrInnerDiameter"></param>
        /// <param name="newHeightOrOuterDiameter"></param>
        /// <param name="newInsulationThickness"></param>
        /// <returns></returns>
        public ElementChangeType CheckDimenisons(ref double newWidthOrInnerDiameter, ref double newHeightOrOuterDiameter, ref double newInsulationThickness)
        {
            // Sizes are read for the form the opening is meant to have, so CheckForm decides
            // separately whether the family was swapped.
            ElementChangeType result = ElementChangeType.None;
            try
            {
                if (oElement != null)
                {
                    // opening dimensions
                    if (CurrentElementForm == OpeningShape.Rectangle)
                    {
                        // b and h are read with GetParameter by name, without the multi-language
                        // lookup used for the offsets and the depth.
                        var pWidth = oElement.GetParameter(Common.Openings.GlobalParametersOpenings.b_ParameterName); // width
                        var pHeight = oElement.GetParameter(Common.Openings.GlobalParametersOpenings.h_ParameterName); // height
                        // A missing or non-Double size parameter leaves its value at 0. It is then
                        // compared with the stored size just like a value that was read.
                        if (pWidth != null && pWidth.StorageType == StorageType.Double)
                        {
                            newWidthOrInnerDiameter = pWidth.GetParameterValueAsDoubleNotNullable();
                        }
                        if (pHeight != null && pHeight.StorageType == StorageType.Double)
                        {
                            newHeightOrOuterDiameter = pHeight.GetParameterValueAsDoubleNotNullable();
                        }

                        // Dim1 stores the height or outer diameter and Dim2 the width. The
                        // parameters are compared crossed over to match.
                        if (newWidthOrInnerDiameter.IsDoublesEqual(InsertedDimentions.Dim2) == false ||
                            newHeightOrOuterDiameter.IsDoublesEqual(InsertedDimentions.Dim1) == false)
                        {
                            result = ElementChangeType.ChangeDimension;
                        }
                    }
                    else if (CurrentElementForm == OpeningShape.Round)
                    {
                        var pDiameter = oElement.GetParameter(Common.Openings.GlobalParametersOpenings.D_ParameterName);
                        if (pDiameter != null && pDiameter.StorageType == StorageType.Double)
                        {
                            newHeightOrOuterDiameter = pDiameter.GetParameterValueAsDoubleNotNullable();
                        }

                        // For a round opening only Dim1 is compared, and Dim2 plays no part.
                        if (newHeightOrOuterDiameter.IsDoublesEqual(InsertedDimentions.Dim1) == false)
                        {
                            result = ElementChangeType.ChangeDimension;
                        }
                    }
                }

                // insulationThickness
                if (result == ElementChangeType.None && CuttingElement.oElement != null)
                {
                    // The insulation check runs only when the opening sizes matched. It is skipped
                    // when the cutting element has no RBS_INSULATION_THICKNESS_FOR_PIPE parameter
                    // of Double type.
                    var pInsulationThickness = CuttingElement.oElement.GetParameter(BuiltInParameter.RBS_INSULATION_THICKNESS_FOR_PIPE);
                    if (pInsulationThickness != null && pInsulationThickness.StorageType == StorageType.Double)
                    {
                        newInsulationThickness = pInsulationThickness.GetParameterValueAsDoubleNotNullable();
                        if (newInsulationThickness.IsDoublesEqual(CuttingElement.InsulationThickness) == false)
                        {
                            result = ElementChangeType.ChangeDimension;
                        }
                    }
                }
            }
            catch
            { }
            return result;
        }

        /// <summary>
        /// Compares the location point of the opening with the inserted point.
        /// </summary>
        /// <param name="newLocationPoint"></param>
        /// <returns></returns>
        public ElementChangeType CheckPosition(ref XYZ newLocationPoint)
        {
            ElementChangeType result = ElementChangeType.None;
            try
            {
                if (oElement != null)
                {
                    // The opening's own location point is compared with InsertedPoint, and
                    // newLocationPoint returns it so that UpdatePair can store it when the move is
                    // accepted.
                    newLocationPoint = oElement.GetLocationPointPoint();
                    if (newLocationPoint.IsTwoPointsEqual(InsertedPoint.GetXYZ()) == false)
                    {
                        result = ElementChangeType.ChangePosition;
                    }
                }
            }
            catch
            { }
            return result;
        }

        /// <summary>
        /// Checks whether the host of the opening has changed.
        /// </summary>
        /// <param name="newHostData"></param>
        /// <returns></returns>
        public ElementChangeType CheckHost(ref ElementInfoCS newHostData)
        {
            ElementChangeType result = ElementChangeType.None;
            try
            {
                if (oElement != null)
                {
                    // The host is compared by UniqueId against the stored GUID, case-sensitively.
                    // No change is reported when the opening has no host or the pair has no
                    // HostElement.
                    newHostData = ElementInfoCS.GetHostData(oElement);
                    if (newHostData != null && newHostData.HostElement != null && HostElement != null && HostElement.GUID != newHostData.HostElement.UniqueId)
                    {
                        result = ElementChangeType.ChangeHost;
                    }
                }
            }
            catch
            { }
            return result;
        }

        /// <summary>
        /// Checks whether the shape of the opening has changed.
        /// </summary>
        /// <param name="openingShape"></param>
        /// <returns></returns>
        public ElementChangeType CheckForm(ref OpeningShape openingShape)
        {
            ElementChangeType result = ElementChangeType.None;
            try
            {
                if (oElement != null)
                {
                    // The shape is inferred from which size parameters the current family instance
                    // has. No other property of the family is examined.
                    if (CurrentElementForm == OpeningShape.Rectangle)
                    {
                        var pWidth = oElement.GetParameter(Common.Openings.GlobalParametersOpenings.b_ParameterName);
                        var pHeight = oElement.GetParameter(Common.Openings.GlobalParametersOpenings.h_ParameterName);
                        // A rectangle missing either size parameter is taken to have been swapped
                        // to the round family, and vice versa.
                        if (pWidth == null || pHeight == null)
                        {
                            openingShape = OpeningShape.Round;
                            result = ElementChangeType.ChangeForm;
                        }
                    }
                    else if (CurrentElementForm == OpeningShape.Round)
                    {
                        var pDiameter = oElement.GetParameter(Common.Openings.GlobalParametersOpenings.D_ParameterName);
                        if (pDiameter == null)
                        {
                            openingShape = OpeningShape.Rectangle;
                            result = ElementChangeType.ChangeForm;
                        }
                    }
                }
            }
            catch
            { }
            return result;
        }

        /// <summary>
        /// Collects the export parameters of the pairs; values that differ between pairs are marked as various or cleared.
        /// </summary>
        /// <returns></returns>
        public static List<ParameterInfo> GetCommonExportParameters(List<ElementPair> pairs)
        {
            // The result is a new list of cloned entries and is empty when no pair has export
            // parameters.
            List<ParameterInfo> lExportParams = new List<ParameterInfo>();
            try
            {
                if (CollectionUtils.IsNullOrEmpty(pairs) == false)
                {
                    // Pairs are merged in list order. The first pair that supplies a parameter
                    // name provides the template, which is cloned so that later marking changes
                    // the copy and not the pair's own entry.
                    foreach (var pair in pairs)
                    {
                        if (pair != null && pair.CuttingElement != null && CollectionUtils.IsNullOrEmpty(pair.CuttingElement.ExportParameters) == false)
                        {
                            foreach (var piNew in pair.CuttingElement.ExportParameters)
                            {
                                if (piNew != null)
                                {
                                    // The new item is keyed by GetParameterInfoName, while the
                                    // items already gathered are matched by their Name property.
                                    String piNewName = ParameterInfo.GetParameterInfoName(piNew);
                                    if (lExportParams.Any(x => x.Name == piNewName) == false)
                                    {
                                        ParameterInfo piToAdd = new ParameterInfo();
                                        piNew.ClonePi(piToAdd);
                                        lExportParams.Add(piToAdd);
                                    }//end if
                                    else
                                    {
                                        ParameterInfo piTest = lExportParams.Find(x => x.Name == piNewName);
                                        // When values disagree, text parameters show the localised
                                        // "various" caption and other storage types are cleared.
                                        // Names are matched through GetParameterInfoName.
                                        if (piTest != null && piTest.Value != piNew.Value)
                                        {
                                            // Example: two pairs whose text parameter reads A and
                                            // B give the localised various caption, while two
                                            // different numeric values give an empty string.
                                            switch (piTest.StorageType)
                                            {
                                                case Autodesk.Revit.DB.StorageType.None:
                                                case Autodesk.Revit.DB.StorageType.String:
                                                    piTest.Value = Localization.GetString("globalCaptionVarious");
                                                    break;
                                                default:
                                                    piTest.Value = string.Empty;
                                                    break;
                                            }
                                        }//end if
                                    }//end else

                                }//end if
                            }//end foreach
                        }//end if
                    }//end foreach
                }//end if
            }
            catch
            { }
            return lExportParams;
        }//end metoda

        /// <summary>
        /// Takes over or reverts the changes made on the opening.
        /// </summary>
        /// <param name="uiApp"></param>
        /// <param name="undo"></param>
        private void UpdatePair(UIApplication uiApp, bool undo)
        {
            try
            {
                // pCurrentForm receives the shape that CheckForm detects, so it can be stored if
                // the change is accepted.
                var pCurrentForm = CurrentElementForm;
                var cet = CheckForm(ref pCurrentForm);
                if (cet != ElementChangeType.None)
                {
                    // undo reverts the model to the stored data, and otherwise the stored data
                    // accepts the model's current values. Each aspect is checked and handled
                    // separately.
                    if (undo)
                    {
                        // Undo switches the opening back to the family symbol for the stored
                        // shape. If no symbol is found, the swapped family stays.
                        FamilySymbol fs = CutDocumentManager.GetOpeningSymbolByOpeningShape(uiApp.ActiveUIDocument.Document, CurrentElementForm);
                        if (fs != null)
                        {
                            oElement.ChangeTypeId(fs.Id);
                        }
                    }
                    else
                    {
                        // Accepting the swap stores the detected shape in both fields, so later
                        // size checks read the parameters of the new family.
                        ElementForm = pCurrentForm;
                        CurrentElementForm = pCurrentForm;
                    }
                }

                XYZ pInsertPoint = new XYZ();
                var resultPosition = CheckPosition(ref pInsertPoint);
                if (resultPosition != ElementChangeType.None)
                {
                    if (undo)
                    {
                        (oElement.Location as LocationPoint).Point = InsertedPoint.GetXYZ();
                    }
                    else
                    {
                        // Accepting stores the current point, so the next CheckPosition reports no
                        // change.
                        InsertedPoint = new XYZPoint(pInsertPoint);
                    }
                }

                double newWidthOrInnerDiameter = 0;
                double newHeightOrOuterDiameter = 0;
                double newInsulationThickness = 0;
                var resultDimension = CheckDimenisons(ref newWidthOrInnerDiameter, ref newHeightOrOuterDiameter, ref newInsulationThickness);
                if (resultDimension != ElementChangeType.None)
                {
                    if (undo)
                    {
                        // Undo writes InsertedDimentions back into the size parameters of the
                        // current form.
                        SetInsertedDimmensions();
                    }
                    else
                    {
                        // Both the source sizes and the inserted sizes take the opening's current
                        // values, so the next DefineChange compares against them and reports no
                        // dimension change.
                        Dimentions.Dim1 = newHeightOrOuterDiameter;
                        Dimentions.Dim2 = newWidthOrInnerDiameter;
                        InsertedDimentions.Dim1 = newHeightOrOuterDiameter;
                        InsertedDimentions.Dim2 = newWidthOrInnerDiameter;
                        CuttingElement.InsulationThickness = newInsulationThickness;
                    }
                }

                double newCutOffset = 0;
                double newCutAdditionalTopOffset = 0;
                double newCutAdditionalBottomOffset = 0;
                var resultCutOffset = CheckForCutOffset(ref newCutOffset, ref newCutAdditionalTopOffset, ref newCutAdditionalBottomOffset);
                if (resultCutOffset != ElementChangeType.None)
                {
                    if (undo)
                    {
                        // Undo writes the stored offsets back. Accepting takes the three values
                        // that CheckForCutOffset read from the opening.
                        SetOffsets();
                    }
                    else
                    {
                        CutOffset = newCutOffset;
                        AdditionalTopCutOffset = newCutAdditionalTopOffset;
                        AdditionalBottomCutOffset = newCutAdditionalBottomOffset;
                    }
                }

                ElementInfoCS newHostData = null;
                ElementChangeType resultChangeHost = CheckHost(ref newHostData);
                // The host is taken over whether or not undo is set.
                if (resultChangeHost != ElementChangeType.None)
                {
                    // This uses newHostData.HostElement, the host that CheckHost found.
                    HostElement = new HostElement(newHostData.HostElement);
                }

                // A zero move makes Revit regenerate the instance after the parameter changes.
                ElementTransformUtils.MoveElement(oElement.Document, oElement.Id, XYZ.Zero);
                PairStateType = ElementChangeType.None;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Inserts the opening depending on the host type
        /// </summary>
        /// <param name="uiApp"></param>
        private void AddOpening(UIApplication uiApp)
        {
            // Walls and floors are recognised by type, and ceilings, roofs, structural framing and
            // columns by category. A host that matches none of these gets no opening, and oElement
            // is unchanged.
            if (HostElement.oElement is Wall)
            {
                AddOpeningInWall(uiApp);
            }
            else if ((HostElement.oElement is CeilingAndFloor) || (HostElement.oElement is Floor))
            {
                AddOpeningInFloorCeilingRoof(uiApp);
            }
            else if (HostElement.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings || HostElement.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs)
            {
                AddOpeningInFloorCeilingRoof(uiApp);
            }
            else if (HostElement.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming || HostElement.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)
            {
                AddOpeningInStructuralFraming(uiApp);
            }
        }

        /// <param name="uiApp"></param>
        public void AddOpeningInStructuralFraming(UIApplication uiApp)
        {
            // The stored location line of the cutting element is rebuilt as a Revit Line for the
            // intersection with the beam.
            Line beamCenterLine = CuttingElement.LocationLine.GetGeometryLine(uiApp);
            if (!BeamUtils.CheckLocationLineColinearityWithBeamLocationLine(beamCenterLine, HostElement.oElement))
            {
                // BeamUtils fills these lists through ref with the entry and exit points and the
                // beam faces they lie on, each face with the transform into project coordinates.
                List<XYZ> insertionPoints = new List<XYZ>();
                List<Tuple<Face, Transform>> intersectingFaces = new List<Tuple<Face, Transform>>();
                BeamUtils.GetOuterIntersectionDataFromBeam(uiApp, HostElement.oElement, beamCenterLine, ref insertionPoints, ref intersectingFaces);
                // Framing insertion only goes ahead with exactly one entry and one exit point and
                // their two faces. A cutting line colinear with the beam is skipped entirely.
                if (insertionPoints != null && insertionPoints.Count == 2 && intersectingFaces != null && intersectingFaces.Count == 2)
                {
                    AddOpeningInStructuralFraming(uiApp, insertionPoints, intersectingFaces, false);
                }
            }
        }

        /// <param name="uiApp"></param>
        /// <param name="intersectingPoints"></param>
        /// <param name="intersectingFaces"></param>
        /// <param name="dummyCalulate"></param>
        private void AddOpeningInStructuralFraming(UIApplication uiApp, List<XYZ> intersectingPoints, List<Tuple<Face, Transform>> intersectingFaces, bool dummyCalulate = false)
        {
            try
            {
                XYZ transitionVector = null;
                double object_width = 0;
                double object_height = 0;
                double hostThickness = 0;
                double horizontal_d = 0;
                double vertical_d = 0;
                double horizontal_delta = 0;
                // The precalculation fills the out values from the two hits. If the face data
                // cannot be read, they keep their starting zeros and null.
                PrecalculateInitialDimmensionsData(uiApp, intersectingPoints, intersectingFaces, ref transitionVector, ref object_width, ref object_height, ref hostThickness, ref horizontal_d, ref vertical_d, ref horizontal_delta);
                // Adjusts the half-width for a round element in a round opening when the pass is
                // slanted, before the sizes are written.
                DefineIfRoundOpeningShouldBeReplacedByRectangular(horizontal_delta, vertical_d, ref object_width);
                FamilySymbol oFamilySymbol = CutDocumentManager.GetOpeningSymbolByOpeningShape(uiApp.ActiveUIDocument.Document, CurrentElementForm);
                if (oFamilySymbol != null)
                {
                    // The first intersection point is the face-based insertion point.
                    // CorrectOpeningsPossition later shifts the opening by transitionVector toward
                    // the projected midpoint.
                    var point = intersectingPoints[0];
                    CalculatedInsertPoint = new XYZPoint(point);
                    // With dummyCalulate set, no instance is created. The size step below then
                    // only affects an opening that already existed, or fills InsertedDimentions
                    // when there is none.
                    if (dummyCalulate == false)
                    {
                        oElement = InsertOpeningFaceBasedOpening(uiApp, intersectingFaces[0].Item1, oFamilySymbol, point, transitionVector);
                    }
                    if (oElement != null)
                    {
                        SetOpeningDimmensionsInFraming(object_width, object_height, vertical_d, horizontal_delta, hostThickness);
                        CorrectOpeningsPossition(uiApp, transitionVector);
                    }
                }
            }
            catch
            { }
        }

        /// <param name="uiApp"></param>
        /// <param name="face"></param>
        /// <param name="oFamilySymbol"></param>
        /// <param name="insertionPoint"></param>
        /// <param name="transitionVector"></param>
        /// <returns></returns>
        private FamilyInstance InsertOpeningFaceBasedOpening(UIApplication uiApp, Face face, FamilySymbol oFamilySymbol, XYZ insertionPoint, XYZ transitionVector)
        {
            // This local hides the field of the same name. The caller assigns the returned
            // instance to the field.
            FamilyInstance oElement = null;
            XYZ originPoint = new XYZ(0, 0, 0);
            Reference reference = face.Reference;
            // A face without a reference is placed through the Face overload, otherwise through
            // the Reference overload, both with a zero reference direction.
            if (reference == null)
                oElement = uiApp.ActiveUIDocument.Document.Create.NewFamilyInstance(face, insertionPoint, originPoint, oFamilySymbol);
            else
                oElement = uiApp.ActiveUIDocument.Document.Create.NewFamilyInstance(reference, insertionPoint,
                                                                         originPoint,
                                                                         oFamilySymbol);
            // Regeneration makes the new instance's geometry and parameters current before its
            // sizes are set.
            uiApp.ActiveUIDocument.Document.Regenerate();
            return oElement;
        }

        /// <param name="uiApp"></param>
        /// <param name="intersectingPoints"></param>
        /// <param name="intersectingFaces"></param>
        /// <param name="transitionVector"></param>
        /// <param name="object_width"></param>
        /// <param name="object_height"></param>
        /// <param name="hostThickness"></param>
        /// <param name="horizontal_d"></param>
        /// <param name="vertical_d"></param>
        /// <param name="horizontal_delta"></param>
        private void PrecalculateInitialDimmensionsData(UIApplication uiApp, List<XYZ> intersectingPoints, List<Tuple<Face, Transform>> intersectingFaces, ref XYZ transitionVector, ref double object_width, ref double object_height, ref double hostThickness, ref double horizontal_d, ref double vertical_d, ref double horizontal_delta)
        {
            // l0 and l1 are copies that may be rotated below, while insertionPoint stays the
            // original first hit.
            XYZ insertionPoint = intersectingPoints[0];
            XYZ l0 = intersectingPoints[0];
            XYZ l1 = intersectingPoints[1];
            XYZ originTop = null, originBottom = null, insertionFaceNormal = null;
            ExtractTopBottomFacesForPlaneCreation(intersectingFaces, ref originTop, ref originBottom, ref insertionFaceNormal);

            // Without a bottom origin or a normal, the out values keep what the caller passed.
            if (originBottom != null && insertionFaceNormal != null)
            {
                try
                {
                    // Both planes share the insertion face normal, so they are parallel.
                    // hostThickness is the distance from the first hit to its projection on the
                    // bottom plane.
                    Plane pTop = uiApp.ActiveUIDocument.Document.Application.Create.NewPlane(insertionFaceNormal, originTop);
                    Plane pBottom = uiApp.ActiveUIDocument.Document.Application.Create.NewPlane(insertionFaceNormal, originBottom);
                    if (pBottom != null)
                    {
                        var hostThicknessPoint = ProjectionUtils.PointProjectionOnPlane(pBottom,
    intersectingPoints[0]);
                        if (hostThicknessPoint != null)
                        {
                            // The midpoint of the entry and exit points, projected onto the top
                            // plane, is where the opening should sit on the insertion face.
                            var transitionPoint = ProjectionUtils.PointProjectionOnPlane(pTop,
PointUtils.GetMiddlePoint(l0, l1));
                            // The opening is only moved when the projected midpoint lies more than
                            // 0.001 from the insertion point. Otherwise transitionVector stays
                            // null and CorrectInsertionPositionByTransitionVector skips the move.
                            if (transitionPoint != null && transitionPoint.DistanceTo(insertionPoint) > 0.001)
                            {
                                transitionVector = transitionPoint - insertionPoint;
                            }
                            hostThickness = hostThicknessPoint.DistanceTo(insertionPoint);
                            // Dimentions holds full sizes, and the calculations use half-sizes.
                            object_height = Dimentions.Dim1 / 2;
                            object_width = Dimentions.Dim2 / 2;
                            // The points are turned about the beam axis first, so that the plan
                            // and height distances are measured in the face's frame.
                            RotatePointsOfIntersectionIfNormalOfPlaneIsRotated(HostElement.oElement, ref l0, ref l1, insertionFaceNormal);

                            // horizontal_d is the plan distance and vertical_d the height
                            // difference between the two points. Example: points (0,0,0) and
                            // (3,4,2) give 5 and 2.
                            XYZ p0test = new XYZ(l0.X, l0.Y, 0);
                            XYZ p1test = new XYZ(l1.X, l1.Y, 0);
                            horizontal_d = p0test.DistanceTo(p1test);

                            p0test = new XYZ(0, 0, l0.Z);
                            p1test = new XYZ(0, 0, l1.Z);
                            vertical_d = p0test.DistanceTo(p1test);

                            horizontal_delta = 0;
                            // horizontal_delta is the leg of the right triangle formed by the plan
                            // distance between the entry and exit points and the host thickness.
                            // Example: horizontal_d 5 and hostThickness 3 give 4. When the plan
                            // distance is not larger than the thickness, the delta stays 0 so the
                            // square root never gets a negative number.
                            if (horizontal_d - hostThickness > 0.001)
                            {
                                horizontal_delta = System.Math.Sqrt((System.Math.Pow(horizontal_d, 2d)) - (System.Math.Pow(hostThickness, 2d)));
                            }
                        }
                    }
                }
                catch
                { }//end multiaction
            }
        }

        /// <summary>
        /// Reads the origins of the top and bottom faces and the normal of the insertion face.
        /// </summary>
        /// <param name="lFace"></param>
        /// <param name="originTop"></param>
        /// <param name="originBottom"></param>
        /// <param name="insertionFaceNormal"></param>
        private static void ExtractTopBottomFacesForPlaneCreation(List<Tuple<Face, Transform>> lFace, ref XYZ originTop, ref XYZ originBottom, ref XYZ insertionFaceNormal)
        {
            try
            {
                // The first tuple is the insertion face and the second the bottom face. Item2 is a
                // transform into project coordinates, or null when none is needed.
                PlanarFace pTop = lFace[0].Item1 as PlanarFace;
                PlanarFace pBottom = lFace[1].Item1 as PlanarFace;

                CylindricalFace cTop = lFace[0].Item1 as CylindricalFace;
                CylindricalFace cBottom = lFace[1].Item1 as CylindricalFace;

                // Only planar and cylindrical faces are read. Other face types leave the outputs
                // null, and the caller then skips the size calculation.
                if (pTop != null || cTop != null)
                {
                    // A cylindrical face has no single normal, so it is sampled at UV (0,0).
                    insertionFaceNormal = pTop != null ? pTop.Normal : cTop.ComputeNormal(new UV());
                    if (lFace[0].Item2 != null)
                    {
                        insertionFaceNormal = lFace[0].Item2.OfVector(insertionFaceNormal);
                    }

                    originTop = pTop != null ? pTop.Origin : cTop.Origin;
                    originTop = lFace[0].Item2 == null ? originTop : lFace[0].Item2.OfPoint(originTop);
                }

                if (pBottom != null || cBottom != null)
                {
                    originBottom = pBottom != null ? pBottom.Origin : cBottom.Origin;
                    // The bottom origin is transformed with the first face's transform, not the
                    // second's.
                    originBottom = lFace[0].Item2 == null ? originBottom : lFace[0].Item2.OfPoint(originBottom);
                }
            }
            catch
            { }
        }

        private void RotatePointsOfIntersectionIfNormalOfPlaneIsRotated(Element beam, ref XYZ l0, ref XYZ l1, XYZ insertionFaceNormal)
        {
            // The normal is projected onto the horizontal plane. A non-zero angle between the
            // normal and its projection means the insertion face is tilted, so the two
            // intersection points are turned about the beam axis by that angle before the
            // horizontal and vertical distances are measured.
            XYZ railsHolderLineNormal = new XYZ(insertionFaceNormal.X, insertionFaceNormal.Y, 0);
            // Example: a unit normal along (1,0,1) projects to (1,0,0), at an angle of π/4, so
            // both points turn 45 degrees about the beam axis through their midpoint.
            var angle = insertionFaceNormal.AngleTo(railsHolderLineNormal);
            if (angle > 0.0001)
            {
                var middlePoint = PointUtils.GetMiddlePoint(l0, l1);
                var axis = BeamUtils.GetBeamLocationLineVector(beam);
                l0 = TransformUtils.GetPointRotated(l0, middlePoint, axis, angle);
                l1 = TransformUtils.GetPointRotated(l1, middlePoint, axis, angle);
            }
        }

        /// <param name="horizontal_delta"></param>
        /// <param name="vertical_d"></param>
        /// <param name="object_width"></param>
        private void DefineIfRoundOpeningShouldBeReplacedByRectangular(double horizontal_delta, double vertical_d, ref double object_width)
        {
            // When the pass is slanted, a round cutting element placed in a round opening uses
            // Dim1, its outer diameter, as its half-width too.
            if (horizontal_delta > 0.001 || vertical_d > 0.001)
            {
                // A round opening for a round element then takes its half-width from Dim1, the
                // same as its half-height.
                if (ElementForm == OpeningShape.Round && CurrentElementForm == OpeningShape.Round)
                {
                    object_width = Dimentions.Dim1 / 2;
                }
            }
        }

        private void SetOpeningDimmensionsInFraming(double object_width, double object_height, double vertical_d, double horizontal_delta, double hostThickness)
        {
            // Each shape writes its size parameters and records them in InsertedDimentions.
            // Without an instance, only InsertedDimentions is filled.
            switch (CurrentElementForm)
            {
                case OpeningShape.Round:
                    if (oElement != null)
                    {
                        double wi = 0;
                        double he = 0;
                        // GetWHRecalculated turns the half-sizes and drifts into full sizes. wi
                        // and he include the drift of the slanted pass.
                        CommonForPROandSimple.GetWHRecalculated(object_width, object_height, horizontal_delta, vertical_d, hostThickness, out wi, out he);
                        Parameter pLength = oElement.GetParameter(GlobalParametersOpenings.D_ParameterName);
                        if (pLength != null && pLength.StorageType == StorageType.Double)
                        {
                            if (ElementForm == OpeningShape.Rectangle)
                            {
                                // A round opening that has to cover a rectangular cross-section
                                // gets the diagonal of the cross-section enlarged by the cut
                                // offset on each side, and the offset is then taken off once on
                                // each side again. Example: wi 3, he 4 and CutOffset 0.5 give
                                // sqrt(16+25) − 1, about 5.40.
                                var val = System.Math.Sqrt(System.Math.Pow(wi + CutOffset * 2, 2d) + System.Math.Pow(he + CutOffset * 2, 2d)) - CutOffset * 2;
                                pLength.Set(val);
                                if (InsertedDimentions == null)
                                {
                                    InsertedDimentions = new DimensionsInfo();
                                }
                                InsertedDimentions.Dim1 = val;
                            }
                            else
                            {
                                // A round element cut by a round opening only needs the larger of
                                // the two recalculated sizes.
                                var val = System.Math.Max(wi, he);
                                pLength.Set(val);
                                if (InsertedDimentions == null)
                                {
                                    InsertedDimentions = new DimensionsInfo();
                                }
                                InsertedDimentions.Dim1 = val;
                            }
                        }
                    }
                    else
                    {
                        double ldCalulation = 0;
                        if (ElementForm == OpeningShape.Rectangle)
                        {
                            // With no instance placed, only InsertedDimentions is filled, using
                            // the stored Dimentions in place of the recalculated sizes.
                            ldCalulation = System.Math.Sqrt(System.Math.Pow(Dimentions.Dim1 + CutOffset * 2, 2d) + System.Math.Pow(Dimentions.Dim2 + CutOffset * 2, 2d)) - CutOffset * 2;
                        }
                        else
                        {
                            // A round element without an instance keeps its stored outer diameter,
                            // because no slant is taken into account in this branch.
                            ldCalulation = Dimentions.Dim1;
                        }
                        if (InsertedDimentions == null)
                        {
                            InsertedDimentions = new DimensionsInfo();
                        }
                        InsertedDimentions.Dim1 = ldCalulation;
                    }

                    break;
                case OpeningShape.Rectangle:
                    // A round element in a rectangular opening is made square by using the
                    // half-height for both sides.
                    if (ElementForm == OpeningShape.Round)
                    {
                        object_width = object_height;
                    }
                    // Dividing by hostThickness gives infinity or NaN when the thickness is 0.
                    double horizontal_delta_width = object_width * horizontal_delta / hostThickness;
                    // Example: object_width 0.4, horizontal_delta 0.6 and hostThickness 0.8 give
                    // horizontal_delta_width 0.3, a width of 0.5, and b becomes 1.0 + 0.6 = 1.6.
                    double width = System.Math.Sqrt(System.Math.Pow(object_width, 2d) + (System.Math.Pow(horizontal_delta_width, 2d)));
                    double height = 0;
                    double horizontal_delta_height = object_height * vertical_d / hostThickness;
                    // Framing treats a vertical drift above 0.001 as sloped. The wall and
                    // GetWHRecalculated use 0.01 for the same test.
                    if (vertical_d > 0.001)
                    {
                        // The height grows in the same way as the width, in proportion to the
                        // vertical drift over the host thickness.
                        height = System.Math.Sqrt(System.Math.Pow(object_height, 2d) + (System.Math.Pow(horizontal_delta_height, 2d)));
                    }
                    else
                    {
                        height = object_height;
                    }
                    if (oElement != null)
                    {
                        Parameter pWidth = oElement.GetParameter(GlobalParametersOpenings.b_ParameterName);
                        if (pWidth != null && pWidth.StorageType == StorageType.Double)
                        {
                            // width and height are half-sizes, so they are doubled before the
                            // drift is added.
                            var val = width * 2 + horizontal_delta;
                            pWidth.Set(val);
                            if (InsertedDimentions == null)
                            {
                                InsertedDimentions = new DimensionsInfo();
                            }
                            InsertedDimentions.Dim2 = val;
                        }
                    }
                    else
                    {
                        double valWidth = width * 2 + horizontal_delta;
                        if (InsertedDimentions == null)
                        {
                            InsertedDimentions = new DimensionsInfo();
                        }
                        InsertedDimentions.Dim2 = valWidth;
                    }

                    if (oElement != null)
                    {
                        Parameter pHeight = oElement.GetParameter(GlobalParametersOpenings.h_ParameterName);
                        if (pHeight != null)
                        {
                            // A height parameter of another storage type is left alone, and
                            // InsertedDimentions.Dim1 keeps its previous value.
                            if (pHeight.StorageType == StorageType.Double)
                            {
                                var valHeight = height * 2 + vertical_d;
                                pHeight.Set(valHeight);
                                if (InsertedDimentions == null)
                                {
                                    InsertedDimentions = new DimensionsInfo();
                                }
                                InsertedDimentions.Dim1 = valHeight;
                            }
                        }
                    }
                    else
                    {
                        double valHeight = height * 2 + vertical_d;
                        if (InsertedDimentions == null)
                        {
                            InsertedDimentions = new DimensionsInfo();
                        }
                        InsertedDimentions.Dim1 = valHeight;
                    }
                    break;
            }
            // The depth is set to the host thickness whatever the shape, so the opening cuts
            // through the whole beam.
            if (oElement != null)
            {
                Parameter pDepth = oElement.GetMultiLanguageParameter(GlobalParametersOpenings.ParameterName_Depth);
                if (pDepth != null)
                {
                    pDepth.Set(hostThickness);
                }
            }
        }

        /// <param name="uiApp"></param>
        private void AddOpeningInFloorCeilingRoof(UIApplication uiApp)
        {
            try
            {
                List<Autodesk.Revit.DB.Face> intersectingFaces = new List<Autodesk.Revit.DB.Face>();
                List<Autodesk.Revit.DB.XYZ> insertPoints = new List<Autodesk.Revit.DB.XYZ>();
                // The helper fills faces and points through ref. Its direct intersection is
                // supplemented by a second search when fewer than two hits come back.
                FindIntersectionPointAndFaces(uiApp, ref intersectingFaces, ref insertPoints);
                // Only exactly two points, an entry and an exit, lead to an insertion. Other
                // counts leave the pair unchanged.
                if (insertPoints.Count == 2)
                {
                    PlanarFace planarFace = intersectingFaces[0] as Autodesk.Revit.DB.PlanarFace;
                    XYZ normal = new XYZ(0, 0, 0);
                    CylindricalFace cylindricalFace = null;
                    if (planarFace == null)
                    {
                        cylindricalFace = intersectingFaces[0] as Autodesk.Revit.DB.CylindricalFace;
                        if (cylindricalFace != null)
                        {
                            // The normal starts at zero and is read from a planar first face or
                            // sampled on a cylindrical one.
                            normal = cylindricalFace.ComputeNormal(new UV());
                        }
                    }
                    if (planarFace != null)
                    {
                        normal = planarFace.Normal;
                    }
                    // The insertion point starts at the midpoint of the entry and exit points,
                    // then is projected onto the first face when possible.
                    // GetPointAndFaceForRoofFloor may replace it through the ref argument.
                    XYZ point = (insertPoints[0] + insertPoints[1]) / 2;
                    XYZ pointProjected = ProjectionUtils.GetPointProjected(intersectingFaces[0], point);
                    if (pointProjected != null)
                    {
                        point = pointProjected;
                    }
                    var faceAndPoint = CommonForPROandSimple.GetPointAndFaceForRoofFloor(intersectingFaces, insertPoints, ref point);
                    // A planar face returned by GetPointAndFaceForRoofFloor supplies the normal
                    // used for the slope and the rotation. Otherwise the first face's normal is
                    // kept.
                    if (faceAndPoint != null && faceAndPoint is PlanarFace)
                    {
                        normal = (faceAndPoint as PlanarFace).Normal;
                    }
                    FamilySymbol familySymbol = CutDocumentManager.GetOpeningSymbolByOpeningShape(uiApp.ActiveUIDocument.Document, CurrentElementForm);
                    if (familySymbol != null)
                    {
                        // The call below passes object_height in the object_width position, so
                        // inside the callee object_width is Dim2/2 and object_height is Dim1/2.
                        double object_width = Dimentions.Dim1 / 2;
                        double object_height = Dimentions.Dim2 / 2;
                        CalculatedInsertPoint = new XYZPoint(point);

                        // GetSlopeVector gives the up-slope direction on the face, which is used
                        // to turn the opening after placement.
                        XYZ slopeUpVector = point.GetSlopeVector(normal);
                        AddOpeningInFloorCeilingRoof(uiApp, point, insertPoints, familySymbol, intersectingFaces, object_height, object_width, 0, faceAndPoint, slopeUpVector);
                        // The slope and rotate parameters are written only after the opening is
                        // placed and sized, because SetRotateParameter reads its orientation.
                        SetRotateParameter(this, normal);
                    }
                }
            }
            catch
            { }
        }

        /// <param name="uiApp"></param>
        /// <param name="point"></param>
        /// <param name="intersectingPoints"></param>
        /// <param name="oFamilySymbol"></param>
        /// <param name="lFace"></param>
        /// <param name="object_width"></param>
        /// <param name="object_height"></param>
        /// <param name="horizontal_delta"></param>
        /// <param name="neededFace"></param>
        /// <param name="slopeUpVector"></param>
        private void AddOpeningInFloorCeilingRoof
            (UIApplication uiApp,
                XYZ point,
                List<XYZ> intersectingPoints,
                FamilySymbol oFamilySymbol,
                List<Autodesk.Revit.DB.Face> lFace,
                double object_width,
                double object_height,
                double horizontal_delta,
                Face neededFace = null,
                XYZ slopeUpVector = null)
        {
            XYZ insertionDirection = new XYZ(0, 0, 0);

            // The host thickness becomes the opening depth at the end of this method.
            double hostThickness = GetHostThickness(uiApp);
            Autodesk.Revit.DB.Reference reference = lFace[0].Reference;
            // A face chosen by the roof and floor logic replaces the first intersected face as the
            // placement reference.
            if (neededFace != null)
            {
                reference = neededFace.Reference;
            }
            if (reference == null)
                oElement = uiApp.ActiveUIDocument.Document.Create.NewFamilyInstance(lFace[0], point, insertionDirection, oFamilySymbol);
            else
            {
                XYZ normalToFace = XYZ.Zero;
                try
                {
                    // normalToFace stays zero when neededFace is not planar, and the rotation step
                    // below is then skipped by its own check.
                    normalToFace = (neededFace as PlanarFace).Normal;
                }
                catch
                {
                }
                oElement = uiApp.ActiveUIDocument.Document.Create.NewFamilyInstance(reference, point,
                                                                              insertionDirection,
                                                                              oFamilySymbol);
                // Regeneration makes the new instance's FacingOrientation available for the angle
                // calculation.
                DocumentRefreshUtils.RegenerateDocument(uiApp.ActiveUIDocument.Document);
                try
                {
                    if (neededFace != null && neededFace is PlanarFace && slopeUpVector != null)
                    {
                        DocumentRefreshUtils.RegenerateDocument(uiApp.ActiveUIDocument.Document);
                        Autodesk.Revit.DB.Line axis = LineUtils.NewLineUnbound(point, normalToFace);
                        // The opening is turned about the face normal until its facing points up
                        // the slope. The document is regenerated first so that FacingOrientation
                        // reflects the new instance.
                        var angle = (oElement as FamilyInstance).FacingOrientation.AngleOnPlaneTo(slopeUpVector, normalToFace);
                        ElementTransformUtils.RotateElement(uiApp.ActiveUIDocument.Document, oElement.Id, axis, angle);
                    }
                }
                catch
                { }
            }
            DocumentRefreshUtils.RegenerateDocument(uiApp.ActiveUIDocument.Document);
            // A placed instance without a point location is not moved back.
            if ((oElement as FamilyInstance).Location != null && (oElement as FamilyInstance).Location is LocationPoint)
            {
                var locationPoint = (oElement as FamilyInstance).Location as LocationPoint;
                var locationPointPoint = locationPoint.Point;
                // Face-based placement can shift the instance off the requested point. It is moved
                // back when the difference is more than 0.001.
                if (locationPointPoint.DistanceTo(point) > 0.001)
                {
                    // The move vector is the requested point minus the placed location, so adding
                    // it lands the instance on the requested point.
                    var distanceChange = point - locationPointPoint;
                    ElementTransformUtils.MoveElement(uiApp.ActiveUIDocument.Document, oElement.Id, distanceChange);
                }
            }

            SetOpeningDimmensionsAndParametersInFloorCeilingRoof(object_width, object_height, horizontal_delta, hostThickness);
        }

        /// <param name="object_width"></param>
        /// <param name="object_height"></param>
        /// <param name="horizontal_delta"></param>
        /// <param name="hostThicness"></param>
        private void SetOpeningDimmensionsAndParametersInFloorCeilingRoof(double object_width, double object_height, double horizontal_delta, double hostThicness)
        {
            // Unlike walls and framing, the sizes come straight from Dimentions or the half-sizes
            // passed in, with only horizontal_delta added.
            switch (CurrentElementForm)
            {
                case OpeningShape.Round:
                    {
                        Parameter pLenght = oElement.GetParameter(GlobalParametersOpenings.D_ParameterName);
                        if (pLenght != null && pLenght.StorageType == StorageType.Double)
                        {
                            double val = 0;
                            if (ElementForm == OpeningShape.Rectangle)
                            {
                                // This is the same diagonal rule as in framing, except that no
                                // slant correction is made because floors, ceilings and roofs are
                                // passed a horizontal_delta of 0.
                                val = System.Math.Sqrt(System.Math.Pow(Dimentions.Dim1 + CutOffset * 2, 2d) + System.Math.Pow(Dimentions.Dim2 + CutOffset * 2, 2d)) - CutOffset * 2;
                            }
                            else
                            {
                                val = Dimentions.Dim1;
                            }
                            pLenght.Set(val);
                            if (InsertedDimentions == null)
                            {
                                InsertedDimentions = new DimensionsInfo();
                            }
                            InsertedDimentions.Dim1 = val;
                        }
                        break;
                    }
                case OpeningShape.Rectangle:
                    {
                        if (ElementForm == OpeningShape.Round)
                        {
                            object_width = object_height;
                        }
                        Parameter pWidth = oElement.GetParameter(GlobalParametersOpenings.b_ParameterName);
                        // Read-only size parameters are skipped, and InsertedDimentions then keeps
                        // its previous value for that size.
                        if (pWidth != null && pWidth.StorageType == StorageType.Double && !pWidth.IsReadOnly)
                        {
                            double val = object_width * 2 + horizontal_delta;
                            pWidth.Set(val);
                            if (InsertedDimentions == null)
                            {
                                InsertedDimentions = new DimensionsInfo();
                            }
                            InsertedDimentions.Dim2 = val;
                        }
                        Parameter pHeight = oElement.GetParameter(GlobalParametersOpenings.h_ParameterName);
                        if (pHeight != null)
                        {
                            if (pHeight.StorageType == StorageType.Double && !pHeight.IsReadOnly)
                            {
                                // The height also adds horizontal_delta, which is 0 for the caller
                                // in this class.
                                double val = object_height * 2 + horizontal_delta;
                                pHeight.Set(val);

                                if (InsertedDimentions == null)
                                {
                                    InsertedDimentions = new DimensionsInfo();
                                }
                                InsertedDimentions.Dim1 = val;
                            }
                        }
                        break;
                    }
            }
            // Here the depth is always set, using the thickness from GetHostThickness, which is 0
            // for hosts it does not recognise.
            Parameter pDepth = oElement.GetMultiLanguageParameter(GlobalParametersOpenings.ParameterName_Depth);
            if (pDepth != null)
            {
                pDepth.Set(hostThicness);
            }
        }

        public static void SetRotateParameter(ElementPair oElementPair, Autodesk.Revit.DB.XYZ faceNormal)
        {
            try
            {
                if (oElementPair != null && oElementPair.oElement != null)
                {
                    try
                    {
                        // SetSlope writes the slope parameter and returns the slope used to choose
                        // between the rotate parameter and a direct rotation.
                        double slope = SetSlope(oElementPair.oElement, faceNormal);
                        // A zero slope means a horizontal face. In that case the opening is
                        // rotated directly by CorrectRotationForOpeningIfNeeded instead of through
                        // the rotate parameter.
                        if (slope.IsDoublesEqual(0d) == false)
                        {
                            // With both direction vectors stored, the rotate angle comes from
                            // WidthVector. Otherwise an MEPCurve cutting element supplies its own
                            // width and height vectors.
                            if (oElementPair.WidthVector != null && oElementPair.HeightVector != null)
                            {
                                try
                                {
                                    double angleToSet = 0;
                                    angleToSet = CommonForPROandSimple.GetFamilyRotateAngle(oElementPair.WidthVector.GetXYZ(), oElementPair.oElement as FamilyInstance);
                                    ParameterUtils.SetParameterValue(oElementPair.oElement, Constants.ParameterName_Rotate, angleToSet);
                                }
                                catch
                                { }
                            }
                            else if (oElementPair.CuttingElement.oElement != null && oElementPair.CuttingElement.oElement is MEPCurve)
                            {
                                MEPCurve mepcurve = oElementPair.CuttingElement.oElement as MEPCurve;
                                InsertElements.InsertElements.MepCurveWHVectors whVectors = InsertElements.InsertElements.MepCurveWHVectors.GetMepCurveWHVectors(mepcurve);
                                if (whVectors != null)
                                {
                                    double angleToSet = CommonForPROandSimple.GetFamilyRotateAngle(whVectors, oElementPair.oElement as FamilyInstance);

                                    ParameterUtils.SetParameterValue(oElementPair.oElement, Constants.ParameterName_Rotate, angleToSet);
                                }
                            }
                        }
                        else
                        {
                            CorrectRotationForOpeningIfNeeded(oElementPair);
                        }
                        // Regeneration makes the written parameters and any rotation visible to
                        // later reads of the opening.
                        oElementPair.oElement.Document.Regenerate();
                    }
                    catch
                    {
                    }
                }
            }
            catch
            { }
        }//end multi

        /// <summary>
        /// Sets the slope parameter of the opening from the face normal.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="faceNormal"></param>
        /// <returns></returns>
        public static double SetSlope(Element element, XYZ faceNormal)
        {
            // The slope is the angle between the face normal and the vertical. The modulo keeps it
            // below π. A horizontal face gives 0, and then the slope branch in SetRotateParameter
            // is skipped.
            double slope = faceNormal.AngleTo(XYZ.BasisZ);
            slope = System.Math.Abs(slope);
            slope = slope % (System.Math.PI);
            // Example: a face tilted 30 degrees has its normal 30 degrees from BasisZ, so the
            // slope is about 0.524 rad. A downward normal gives π, which the modulo turns into 0.
            ParameterUtils.SetParameterValue(element, Constants.ParameterName_Slope, slope);
            return slope;
        }

        public static void CorrectRotationForOpeningIfNeeded(ElementPair oElementPair)
        {
            try
            {
                // Either stored vector enables the correction. With neither, the opening is left
                // as placed.
                if (oElementPair.WidthVector != null || oElementPair.HeightVector != null)
                {
                    FamilyInstance opening = oElementPair.oElement as FamilyInstance;
                    // The opening must be a point-based family instance, otherwise the cast fails
                    // and the catch leaves it unrotated.
                    XYZ locationPoint = (opening.Location as LocationPoint).Point;
                    XYZ handOrientation = opening.HandOrientation;
                    XYZ facingOrientation = opening.FacingOrientation;
                    // The rotation axis is normal to the opening's own plane and goes through its
                    // location point. The end point 3 units out only gives the bound line a
                    // length.
                    XYZ normal = facingOrientation.CrossProduct(handOrientation);
                    XYZ axisEndPoint = normal * 3 + locationPoint;
                    double angle = 0;
                    bool angleFound = false;
                    if (oElementPair.WidthVector != null)
                    {
                        // Width alignment wins over height alignment when both vectors are stored.
                        angle = handOrientation.AngleOnPlaneTo(oElementPair.WidthVector.GetXYZ().Normalize(), normal);
                        angleFound = true;
                    }
                    else if (oElementPair.HeightVector != null)
                    {
                        angle = facingOrientation.AngleOnPlaneTo(oElementPair.HeightVector.GetXYZ().Normalize(), normal);
                        angleFound = true;
                    }
                    // Angles of 0.0001 rad or less are ignored, so already aligned openings are
                    // not rotated. AngleOnPlaneTo returns values in [0, 2π), so every misalignment
                    // is larger than that.
                    if (angleFound && angle > 0.0001)
                    {
                        Line axis = LineUtils.NewLineBound(locationPoint, axisEndPoint);
                        ElementTransformUtils.RotateElement(opening.Document, opening.Id, axis, angle);
                        opening.Document.Regenerate();
                    }
                }
            }
            catch
            { }
        }

        private void CorrectOpeningsPossition(UIApplication uiApp, XYZ transitionVector)
        {
            // transitionVector may be null when the insertion point already sat at the projected
            // midpoint.
            CorrectInsertionPositionByTransitionVector(uiApp, oElement.Id, transitionVector);
            if (CurrentElementForm == OpeningShape.Rectangle)
            {
                // Only rectangular openings are turned, because a round opening looks the same at
                // any rotation.
                CorrectRotationForOpeningIfNeeded(this);
            }
        }

        private void CorrectInsertionPositionByTransitionVector(UIApplication uiApp, ElementId openingId, XYZ transitionVector)
        {
            if (transitionVector != null)
            {
                // Regeneration runs even without a move, so the caller always reads an updated
                // opening.
                ElementTransformUtils.MoveElement(uiApp.ActiveUIDocument.Document, openingId, transitionVector);
            }
            uiApp.ActiveUIDocument.Document.Regenerate();
        }

        /// <param name="uiApp"></param>
        private void AddOpeningInWall(UIApplication uiApp)
        {
            List<Autodesk.Revit.DB.Face> intersectingFaces = new List<Autodesk.Revit.DB.Face>();
            List<Autodesk.Revit.DB.XYZ> intersectionPoints = new List<Autodesk.Revit.DB.XYZ>();
            FindIntersectionPointAndFaces(uiApp, ref intersectingFaces, ref intersectionPoints);
            if (intersectionPoints.Count == 2)
            {
                double hostThickness = GetHostThickness(uiApp);
                // The midpoint of the two hits is the wall insertion point.
                XYZ point = (intersectionPoints[0] + intersectionPoints[1]) / 2;
                XYZ intersectionPoint0 = new XYZ(intersectionPoints[0].X, intersectionPoints[0].Y, 0);
                XYZ intersectionPoint1 = new XYZ(intersectionPoints[1].X, intersectionPoints[1].Y, 0);
                double horizontal_d = intersectionPoint0.DistanceTo(intersectionPoint1);
                intersectionPoint0 = new XYZ(0, 0, intersectionPoints[0].Z);
                intersectionPoint1 = new XYZ(0, 0, intersectionPoints[1].Z);
                double vertical_d = intersectionPoint0.DistanceTo(intersectionPoint1);
                double horizontal_delta = 0;

                // This is the same right triangle as in framing: the plan drift along the wall is
                // sqrt(horizontal_d² − thickness²), and it is only taken when horizontal_d is more
                // than 0.001 above the thickness.
                if (horizontal_d - hostThickness > 0.001)
                    horizontal_delta = System.Math.Sqrt((System.Math.Pow(horizontal_d, 2d)) - (System.Math.Pow(hostThickness, 2d)));

                // Round openings use Dim1 for both half-sizes. The call below passes object_height
                // in the object_width position, so the callee sees width Dim2/2 and height Dim1/2.
                double object_width = Dimentions.Dim1 / 2;
                double object_height = Dimentions.Dim2 / 2;
                if (CurrentElementForm == OpeningShape.Round)
                    object_height = Dimentions.Dim1 / 2;
                FamilySymbol oFamilySymbol = CutDocumentManager.GetOpeningSymbolByOpeningShape(uiApp.ActiveUIDocument.Document, CurrentElementForm);
                if (oFamilySymbol == null)
                    return;
                CalculatedInsertPoint = new XYZPoint(point);
                XYZ insertionDirection = new XYZ(0d, 0d, 0d);
                try
                {
                    // A failed placement is caught and leaves oElement null, so no sizes are
                    // written.
                    oElement = uiApp.ActiveUIDocument.Document.Create.NewFamilyInstance(intersectingFaces[0], point, insertionDirection, oFamilySymbol);
                }
                catch
                {
                    oElement = null;
                }

                if (oElement != null)
                {
                    DocumentRefreshUtils.RegenerateDocument(uiApp);
                    // Regeneration comes first so that the new instance's size parameters can be
                    // read and set.
                    SetOpeningDimmensionsAndParametersInWall(oElement as FamilyInstance, object_height, object_width, horizontal_delta, vertical_d, hostThickness);
                }
            }
        }

        /// <summary>
        /// Sums the thickness of the host element.
        /// </summary>
        /// <param name="uiApp"></param>
        /// <returns></returns>
        private double GetHostThickness(UIApplication uiApp)
        {
            // Thickness starts at 0 and is only added to or set by the branches that recognise the
            // host.
            double thickness = 0;
            if (HostElement.oElement is Wall)
            {
                Wall wall = HostElement.oElement as Wall;
                // Wall thickness is the sum of its compound layer widths. A wall type with no
                // compound structure adds nothing.
                foreach (var layer in wall.WallType.GetCompoundStructure()?.GetLayers() ?? new List<CompoundStructureLayer>())
                {
                    if (layer != null)
                    {
                        thickness += layer.Width;
                    }
                }
            }
            else if (HostElement.oElement != null && HostElement.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings)
            {
                Element ceiling = HostElement.oElement;
                ElementId typeId = ceiling.GetTypeId();
                if (typeId != null)
                {
                    // A ceiling's thickness comes from its type's compound structure. A type
                    // without one, or without layers, adds nothing.
                    ElementType elementType = CollectorUtils.GetElement(uiApp.ActiveUIDocument.Document, typeId) as ElementType;
                    if (elementType != null)
                    {
                        HostObjAttributes hostAttributes = elementType as HostObjAttributes;
                        if (hostAttributes != null && hostAttributes.GetCompoundStructure() != null && hostAttributes.GetCompoundStructure().GetLayers() != null)
                        {
                            foreach (var layer in hostAttributes.GetCompoundStructure().GetLayers())
                            {
                                if (layer != null)
                                {
                                    thickness += layer.Width;
                                }
                            }
                        }
                    }
                }
            }

            // This is a separate if, not else-if. Floors are summed here even after the wall and
            // ceiling branches, and the foundation and roof branches are only reached for
            // non-floors.
            if (HostElement.oElement != null && HostElement.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors)
            {
                Floor floor = HostElement.oElement as Floor;
                if (floor != null && floor.FloorType != null && floor.FloorType.GetCompoundStructure() != null && floor.FloorType.GetCompoundStructure().GetLayers() != null)
                {
                    foreach (var layer in floor.FloorType.GetCompoundStructure().GetLayers())
                    {
                        // Layer widths are in internal units, so the result is in feet.
                        thickness += layer.Width;
                    }
                }
            }
            else if (HostElement.oElement != null && HostElement.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation)
            {
                try
                {
                    // Foundations use FloorUtils.GetFloorThickness on the host cast to Floor. Any
                    // exception there leaves the thickness at its earlier value.
                    thickness = FloorUtils.GetFloorThickness(HostElement.oElement as Floor);
                }
                catch
                { }
            }
            else if (HostElement.oElement != null && HostElement.oElement is RoofBase)
            {
                // Roofs use their thickness parameter instead of layers. Hosts that match no
                // branch give a thickness of 0.
                thickness = ParameterUtils.GetParameterValueAsDoubleNotNullable(HostElement.oElement, BuiltInParameter.ROOF_ATTR_THICKNESS_PARAM);
            }
            return thickness;
        }

        private void FindIntersectionPointAndFaces(UIApplication uiApp, ref List<Face> intersectingFaces, ref List<XYZ> intersectionPoints)
        {
            // The cutting line comes from the stored location line, so a linked element's line is
            // used as it was stored.
            Line cuttingLine = CuttingElement.LocationLine.GetGeometryLine(uiApp);
            intersectionPoints = IntersectionUtils.FindIntersectionsMethod(cuttingLine, HostElement.oElement, ref intersectingFaces, uiApp);
            // With fewer than two hits from the direct intersection, a second search fills in the
            // faces and points. Callers still require exactly two points.
            if (intersectionPoints == null || intersectionPoints.Count == 0 || intersectionPoints.Count == 1)
            {
                CommonForPROandSimple.FindOpeningInsertionData(HostElement.oElement, ref intersectingFaces, cuttingLine, ref intersectionPoints);
            }
        }

        /// <summary>
        /// Sets the dimensions and the depth of an opening in a wall.
        /// </summary>
        /// <param name="oFamilyInstance"></param>
        /// <param name="object_width"></param>
        /// <param name="object_height"></param>
        /// <param name="horizontal_delta"></param>
        /// <param name="vertical_d"></param>
        /// <param name="hostThickness"></param>
        public void SetOpeningDimmensionsAndParametersInWall(FamilyInstance oFamilyInstance,
    double object_width,
    double object_height,
    double horizontal_delta,
    double vertical_d,
    double hostThickness)
        {
            try
            {
                switch (CurrentElementForm)
                {
                    case OpeningShape.Round:
                        {
                            Parameter pLenght = oFamilyInstance.GetParameter(GlobalParametersOpenings.D_ParameterName);
                            if (pLenght != null && pLenght.StorageType == StorageType.Double)
                            {
                                double val = 0;
                                // wi and he are full sizes widened for the slant, and the diagonal
                                // or the larger of the two becomes the diameter.
                                GetWHRecalculated(object_width, object_height, horizontal_delta, vertical_d, hostThickness, out double wi, out double he);
                                if (ElementForm == OpeningShape.Rectangle)
                                {
                                    val = System.Math.Sqrt(System.Math.Pow(wi + CutOffset * 2, 2d) + System.Math.Pow(he + CutOffset * 2, 2d)) - CutOffset * 2;
                                }
                                else
                                {
                                    val = System.Math.Max(wi, he);
                                }
                                pLenght.Set(val);

                                if (InsertedDimentions == null)
                                {
                                    InsertedDimentions = new DimensionsInfo();
                                }
                                InsertedDimentions.Dim1 = val;
                            }
                            break;
                        }
                    case OpeningShape.Rectangle:
                        {
                            if (ElementForm == OpeningShape.Round)
                            {
                                object_width = object_height;
                            }
                            double horizontal_delta_width = object_width * horizontal_delta / hostThickness;
                            // Example: object_height 0.3, vertical_d 0.4 and hostThickness 0.3
                            // give horizontal_delta_height 0.4, a height of 0.5, and h becomes 1.0
                            // + 0.4 = 1.4.
                            double width = System.Math.Sqrt(System.Math.Pow(object_width, 2d) + (System.Math.Pow(horizontal_delta_width, 2d)));
                            double height = 0;
                            double horizontal_delta_height = object_height * vertical_d / hostThickness;
                            // This threshold is 0.01, while framing uses 0.001 for the same test.
                            if (vertical_d > 0.01)
                            {
                                height = System.Math.Sqrt((System.Math.Pow(object_height, 2d)) + (System.Math.Pow(horizontal_delta_height, 2d)));
                            }
                            else
                            {
                                height = object_height;
                            }
                            Parameter pWidth = oFamilyInstance.GetParameter(GlobalParametersOpenings.b_ParameterName);
                            if (pWidth != null && pWidth.StorageType == StorageType.Double)
                            {
                                double val = 0;
                                val = width * 2 + horizontal_delta;
                                pWidth.Set(val);
                                if (InsertedDimentions == null)
                                {
                                    InsertedDimentions = new DimensionsInfo();
                                }
                                InsertedDimentions.Dim2 = val;
                            }
                            Parameter pHeight = oFamilyInstance.GetParameter(GlobalParametersOpenings.h_ParameterName);
                            if (pHeight != null)
                            {
                                double val = 0;
                                if (pHeight.StorageType == StorageType.Double)
                                {
                                    val = height * 2 + vertical_d;
                                    pHeight.Set(val);

                                    if (InsertedDimentions == null)
                                    {
                                        InsertedDimentions = new DimensionsInfo();
                                    }
                                    InsertedDimentions.Dim1 = val;
                                }
                            }
                            break;
                        }
                }
                // The depth is the summed host thickness, so the opening spans the whole wall.
                Parameter pDepth = oFamilyInstance.GetMultiLanguageParameter(GlobalParametersOpenings.ParameterName_Depth);
                if (pDepth != null)
                {
                    pDepth.Set(hostThickness);
                }
            }
            catch
            { }
        }//end multi

        /// <summary>
        /// Widens a half-size for a slanted pass through the host. Each half-size grows in
        /// proportion to how far the axis drifts over the host thickness, then the full drift is
        /// added once. Example: width 0.5, horizontal_delta 0.3, hostThickness 1 gives
        /// horizontalToWidth 0.15, widthAdd about 0.522 and a recalculated width of about 1.344. A
        /// zero hostThickness turns the ratio into infinity or NaN.
        /// </summary>
        public static void GetWHRecalculated(double width, double height, double horizontal_delta, double vertical_delta, double hostThickness, out double widthRecalculated, out double heightRecalculated)
        {
            double horizontalToWidth = width * horizontal_delta / hostThickness;
            double widthAdd = System.Math.Sqrt(System.Math.Pow(width, 2d) + System.Math.Pow(horizontalToWidth, 2d));
            double heightCalculated = 0;
            double heightAdd = height * vertical_delta / hostThickness;
            // A vertical drift of 0.01 or less counts as level, and the height stays unwidened.
            if (vertical_delta > 0.01)
            {
                heightCalculated = System.Math.Sqrt(System.Math.Pow(height, 2d) + System.Math.Pow(heightAdd, 2d));
            }
            else
            {
                heightCalculated = height;
            }

            // The inputs are half-sizes, so doubling gives the full size before the drift is
            // added.
            widthRecalculated = widthAdd * 2 + horizontal_delta;

            heightRecalculated = heightCalculated * 2 + vertical_delta;
        }

        #region fixing position and dimension
        private bool FixPosition(CutDocumentManager cutDocumentManager)
        {
            bool positionFixed = false;
            try
            {
                Instance instance = null;
                // When the link instance is missing, the state is set to DeletedLinkedFileInstance
                // and the point is then used without a transform.
                if (!string.IsNullOrWhiteSpace(CuttingElement.LinkedDocInstancesGUID))
                {
                    instance = cutDocumentManager.GetRVTInstanceForCuttingElement(this) as Instance;
                    if (instance == null)
                    {
                        PairStateType = ElementChangeType.DeletedLinkedFileInstance;
                    }
                }

                var newPosition = CuttingElement.oElement.GetLocationPointPoint();
                if (instance != null)
                {
                    newPosition = instance.GetTransform().OfPoint(newPosition);
                }
                XYZ transitionVector;
                // IsValidPosition returns false only together with a translation larger than
                // 0.001, which moves the opening onto the wall line at the cutting element's
                // height.
                if (!IsValidPosition(oElement, newPosition, HostElement.oElement as Wall, out transitionVector))
                {
                    // TransformationUtils.MoveElement reports whether the move happened, and only
                    // then is the position counted as fixed.
                    var moved = TransformationUtils.MoveElement(oElement, transitionVector, true);
                    if (moved)
                    {
                        positionFixed = true;
                    }
                }
            }
            catch
            { }
            return positionFixed;
        }//end metoda

        /// <param name="opening"></param>
        /// <param name="window"></param>
        private bool FixDimension(Element opening, Element window)
        {
            // GetDimensions reads the window and the opening in the same way, so the two pairs of
            // values can be compared directly.
            double windowWidth = 0, windowHeight = 0;
            CommonOpening.GetDimensions(window, ref windowWidth, ref windowHeight, opening.Document);
            double openingWidth = 0, openingHeight = 0;
            CommonOpening.GetDimensions(opening, ref openingWidth, ref openingHeight, opening.Document);

            FamilySymbol fs = null;
            // A family with instance-parameter sizes is resized in place, with the same crossing
            // of width and height as at insertion. A type-parameter family switches to a matching
            // or newly created type.
            if (CommonOpening.IsDimensionsTypeParam((opening as FamilyInstance).Symbol) == false)
            {
                fs = (opening as FamilyInstance).Symbol;
                // The window width goes to DOOR_HEIGHT and the window height to DOOR_WIDTH.
                double valueDim2 = MyUnit.CovertToAPI(windowWidth, opening.Document, UnitType.UT_Length);
                double valueDim1 = MyUnit.CovertToAPI(windowHeight, opening.Document, UnitType.UT_Length);
                ParameterUtils.SetParameterValue(opening, BuiltInParameter.DOOR_WIDTH, valueDim1);
                ParameterUtils.SetParameterValue(opening, BuiltInParameter.DOOR_HEIGHT, valueDim2);
                return true;
            }
            else
            {
                // A type-parameter opening whose sizes already match needs no change, and true is
                // returned without touching the model.
                if ((windowWidth.IsDoublesEqual(openingWidth)) && ((windowHeight.IsDoublesEqual(openingHeight))))
                {
                    return true;
                }
                else
                {
                    // A matching type is looked up in the opening's own family. When none is
                    // found, a new one is created below.
                    fs = CommonOpening.FindFamilySymbolInFamily((opening as FamilyInstance).Symbol.Family, windowWidth, windowHeight, opening.Document);
                }
            }//end else not param type

            if (fs == null)
            {
                String lastSymbol = "";
                CommonOpening.CreateNewType(opening.Document, (opening as FamilyInstance).Symbol, null, ref lastSymbol, window,
                                            windowWidth, windowHeight, ref fs);
            }
            if (fs != null)
            {
                try
                {
                    // The document is regenerated before ChangeTypeId so that a newly created type
                    // is usable.
                    opening.Document.Regenerate();
                    opening.ChangeTypeId(fs.Id);
                    return true;
                }
                catch
                {
                }
            }

            // False means no matching type could be found or created, or the type swap threw.
            return false;
        }//end metoda
        #endregion

        /// <summary>
        /// Checks whether the opening lies on the location line of the wall and returns the needed translation.
        /// </summary>
        /// <param name="opening"></param>
        /// <param name="lpWindow"></param>
        /// <param name="wall"></param>
        /// <param name="translation"></param>
        public static bool IsValidPosition(Element opening, XYZ lpWindow, Wall wall, out XYZ translation)
        {
            // translation stays zero unless a move is needed, so callers can apply it directly.
            translation = XYZ.Zero;
            if (CommonOpening.IsWallValid(wall))
            {
                LocationCurve wallLocation = wall.Location as LocationCurve;

                // Project gives the nearest point on the wall's location curve, and only its X and
                // Y are kept.
                IntersectionResult iResult = wallLocation.Curve.Project(lpWindow);

                if (iResult != null && iResult.XYZPoint != null)
                {
                    XYZ originalPoint = new XYZ(iResult.XYZPoint.X, iResult.XYZPoint.Y, lpWindow.Z);
                    XYZ locationPoint = opening.GetLocationPointPoint();

                    // Only the XY point on the wall line is enforced. Z is taken from the cutting
                    // element, and differences of 0.001 or less are ignored.
                    if (!originalPoint.IsAlmostEqualTo(locationPoint))
                    {
                        // Example: a window at (5,2,3) on a wall along the X axis projects to
                        // (5,0,3). An opening at (5,0.5,3) gives the translation (0,-0.5,0) and
                        // false.
                        double distance = originalPoint.DistanceTo(locationPoint);
                        if (distance > 0.001)
                        {
                            translation = originalPoint - locationPoint;
                            return false;
                        }
                    }

                    return true;
                }
            }
            // An invalid wall or a failed projection counts as valid, so no move is made.
            return true;
        }//end metoda

        /// <summary>
        /// Checks whether the host of the opening is the given element
        /// </summary>
        /// <param name="element"></param>
        /// <param name="host"></param>
        /// <returns></returns>
        private static bool IsHostValid(FamilyInstance element, Element host)
        {
            try
            {
                // The host is compared by ElementId. A null host on the opening gives false, and a
                // null host argument throws inside and also gives false.
                if (element.Host != null && element.Host.Id == host.Id)
                {
                    return true;
                }
            }
            catch
            { }
            return false;
        }
        #endregion
        #region Join-Disjoin
        /// <summary>
        /// Groups the pairs by the GUID of their host
        /// </summary>
        /// <param name="elementPairs"></param>
        /// <returns></returns>
        public static Dictionary<string, List<ElementPair>> GroupByHost(List<ElementPair> elementPairs)
        {
            Dictionary<string, List<ElementPair>> groupedPairsByHost = null;
            try
            {
                // A pair with a null HostElement makes GroupBy throw, and the method then returns
                // null. Empty input also returns null, not an empty dictionary.
                var openingsGroupedByHostGuid = elementPairs.GroupBy(op => op.HostElement.GUID);
                // The groups are ordered by host GUID with the default string comparer before the
                // dictionary is built.
                var openingsGroupedByHostSorted = openingsGroupedByHostGuid.OrderBy(openingsByHostGroup => openingsByHostGroup.Key);
                if (openingsGroupedByHostSorted != null && openingsGroupedByHostSorted.Count() > 0)
                {
                    groupedPairsByHost = openingsGroupedByHostSorted.ToDictionary(x => x.Key, y => y.ToList());
                }
            }
            catch
            { }
            return groupedPairsByHost;
        }//end group by host

        /// <summary>
        /// Groups the pairs grouped by host by the category of the cutting element
        /// </summary>
        /// <param name="groupedPairsByHost"></param>
        /// <returns></returns>
        public static Dictionary<ElementCategory, Dictionary<string, List<ElementPair>>> GroupByElementCategory(Dictionary<string, List<ElementPair>> groupedPairsByHost)
        {
            // The result nests category, then host GUID, then pairs. Pairs keep their order from
            // the input lists.
            var groupedByElementCatgoryAndHost = new Dictionary<ElementCategory, Dictionary<string, List<ElementPair>>>();
            try
            {
                if (groupedPairsByHost != null && groupedPairsByHost.Count > 0)
                {
                    foreach (var grupedPair in groupedPairsByHost)
                    {
                        if (grupedPair.Value != null)
                        {
                            foreach (var pair in grupedPair.Value)
                            {
                                // Pairs without a cutting element are left out of the result.
                                if (pair.CuttingElement != null)
                                {
                                    var pairCategory = pair.CuttingElement.ElementCategory;
                                    if (!groupedByElementCatgoryAndHost.ContainsKey(pair.CuttingElement.ElementCategory))
                                        groupedByElementCatgoryAndHost.Add(pair.CuttingElement.ElementCategory, new Dictionary<string, List<ElementPair>>());
                                    if (!groupedByElementCatgoryAndHost[pairCategory].ContainsKey(grupedPair.Key))
                                        groupedByElementCatgoryAndHost[pairCategory].Add(grupedPair.Key, new List<ElementPair>());
                                    groupedByElementCatgoryAndHost[pairCategory][grupedPair.Key].Add(pair);
                                }
                            }//end foreach
                        }
                    }//end foreach
                }
            }
            catch
            { }
            return groupedByElementCatgoryAndHost;
        }//end group by el categ

        /// <summary>
        /// Groups the pairs grouped by category and host by the insulation thickness of the joinery settings.
        /// </summary>
        /// <param name="groupedByElementCatgoryAndHost"></param>
        /// <returns></returns>
        public static Dictionary<double, Dictionary<ElementCategory, Dictionary<string, List<ElementPair>>>> GroupByInsulationThincnessElementCategoryAndHost(Dictionary<ElementCategory, Dictionary<string, List<ElementPair>>> groupedByElementCatgoryAndHost)
        {
            Dictionary<double, Dictionary<ElementCategory, Dictionary<string, List<ElementPair>>>> groupedByInsulationThinckness =
                new Dictionary<double, Dictionary<ElementCategory, Dictionary<string, List<ElementPair>>>>();
            try
            {
                if (groupedByElementCatgoryAndHost != null && groupedByElementCatgoryAndHost.Count > 0)
                {
                    foreach (var elementKategoryNext in groupedByElementCatgoryAndHost)
                    {
                        if (elementKategoryNext.Value != null)
                        {
                            foreach (var elementsGroupedByHost in elementKategoryNext.Value)
                            {
                                if (elementsGroupedByHost.Value != null)
                                {
                                    foreach (var pair in elementsGroupedByHost.Value)
                                    {
                                        if (pair.CuttingElement != null)
                                        {
                                            // Insulation keys are matched with a tolerance, so
                                            // near-equal thicknesses share the first key added.
                                            if (!groupedByInsulationThinckness.Keys.Any(x => x.IsDoublesEqual(pair.JoinerySettings.InsulationThicknessByConfig)))
                                                groupedByInsulationThinckness.Add(pair.JoinerySettings.InsulationThicknessByConfig, new Dictionary<ElementCategory, Dictionary<string, List<ElementPair>>>());
                                            foreach (var thicknessGroup in groupedByInsulationThinckness)
                                            {
                                                if (pair.JoinerySettings.InsulationThicknessByConfig.IsDoublesEqual(thicknessGroup.Key))
                                                {
                                                    // The category key is taken from the outer group in
                                                    // the checks and from the pair in the Add. Both are
                                                    // the same category for pairs that
                                                    // GroupByElementCategory placed.
                                                    if (!thicknessGroup.Value.ContainsKey(elementKategoryNext.Key))
                                                        thicknessGroup.Value.Add(pair.CuttingElement.ElementCategory, new Dictionary<string, List<ElementPair>>());
                                                    if (!thicknessGroup.Value[elementKategoryNext.Key].ContainsKey(elementsGroupedByHost.Key))
                                                        thicknessGroup.Value[elementKategoryNext.Key].Add(elementsGroupedByHost.Key, new List<ElementPair>());
                                                    thicknessGroup.Value[elementKategoryNext.Key][elementsGroupedByHost.Key].Add(pair);
                                                }
                                            }
                                        }
                                    }//end inner foreach
                                }
                            }//end foreach
                        }
                    }//end inner foreach
                }
            }
            catch
            { }
            return groupedByInsulationThinckness;
        }//end group by el categ
        #endregion // disjoin

        /// <param name="origin"></param>
        /// <param name="inverted"></param>
        /// <returns></returns>
        public Plane GetHostPlane(XYZ origin, bool inverted = true)
        {
            try
            {
                if (origin != null && WidthVector != null && HeightVector != null)
                {
                    // The plane is spanned by the height and width vectors through origin.
                    // inverted is not used.
                    return new Plane(HeightVector.GetXYZ(), WidthVector.GetXYZ(), origin);
                }
            }
            catch
            { }
            return null;
        }

        /// <summary>
        /// Reads the list of pairs from an xml file
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static List<ElementPair> OpenXmlFile(String filePath)
        {
            try
            {
                // Any read or parse failure gives null rather than an empty list.
                return ApplicationData.DeserializeXmlFromPath(typeof(List<ElementPair>), filePath) as List<ElementPair>;
            }
            catch
            { }
            return null;
        }//end metoda

        public static List<ElementInfoCS> ConvertElementPairsToElementInfoCSList(List<ElementPair> elementPairs, Document currentDoc)
        {
            // For each pair, the host entry is added before the cutting entry. Entries that could
            // not be built are skipped.
            List<ElementInfoCS> lMepCurves = new List<ElementInfoCS>();
            try
            {
                if (CollectionUtils.IsNullOrEmpty(elementPairs) == false)
                {
                    foreach (var pair in elementPairs)
                    {
                        if (pair != null)
                        {
                            if (pair.HostElement != null)
                            {
                                try
                                {
                                    var pipe = GetPairsHostElementInfo(pair);
                                    if (pipe != null)
                                    {
                                        try
                                        {
                                            // Entries are flagged ReadOnly when IsElementLinked
                                            // reports the element as linked with respect to
                                            // currentDoc. A failure of that test leaves the flag
                                            // unset.
                                            if (currentDoc != null && pipe.Element != null && pipe.Element.IsElementLinked(currentDoc))
                                            {
                                                pipe.ReadOnly = true;
                                            }
                                        }
                                        catch
                                        { }
                                        lMepCurves.Add(pipe);
                                    }
                                }
                                catch
                                { }
                            }
                            if (pair.CuttingElement != null)
                            {
                                try
                                {
                                    var pipe = GetPairsCuttingElementInfo(pair);
                                    if (pipe != null)
                                    {
                                        try
                                        {
                                            if (currentDoc != null && pipe.Element != null && pipe.Element.IsElementLinked(currentDoc))
                                            {
                                                pipe.ReadOnly = true;
                                            }
                                        }
                                        catch
                                        { }
                                        lMepCurves.Add(pipe);
                                    }
                                }
                                catch
                                { }
                            }
                        }
                    }
                }
            }
            catch
            { }
            return lMepCurves;
        }//end met

        public static ElementInfoCS GetPairsHostElementInfo(ElementPair pair)
        {
            if (pair.HostElement != null)
            {
                try
                {
                    ElementInfoCS oElementInfoCS = new ElementInfoCS();
                    if (pair.HostElement.oElement != null)
                    {
                        oElementInfoCS.Init(pair.HostElement.oElement);
                    }
                    // AdditionalData points back to the pair and AdditionalElement to the host
                    // record, so the entry leads to both.
                    oElementInfoCS.AdditionalData = pair;
                    oElementInfoCS.AdditionalElement = pair.HostElement;
                    return oElementInfoCS;
                }
                catch
                { }
            }
            return null;
        }

        public static ElementInfoCS GetPairsCuttingElementInfo(ElementPair pair)
        {
            if (pair.CuttingElement != null)
            {
                try
                {

                    ElementInfoCS oElementInfoCS = new ElementInfoCS();
                    // The cutting entry shows the opening when there is one, and otherwise the
                    // cutting element. With neither, it is returned uninitialised but still tied
                    // to the pair.
                    if (pair.oElement != null)
                    {
                        oElementInfoCS.Init(pair.oElement);
                    }
                    else if (pair.CuttingElement.oElement != null)
                    {
                        oElementInfoCS.Init(pair.CuttingElement.oElement);
                    }
                    oElementInfoCS.AdditionalData = pair;
                    oElementInfoCS.AdditionalElement = pair.CuttingElement;
                    return oElementInfoCS;
                }
                catch
                { }
            }
            return null;
        }

        /// <param name="el"></param>
        /// <param name="oElementPair"></param>
        /// <returns></returns>
        public static bool IsElementIFCElement(Element el, ElementPair oElementPair)
        {
            bool IsIFCElement = false;
            try
            {
                // Returns true only for a cutting category without insert data. An enabled IFC
                // match fills in the pair but returns false.
                if (el is FamilyInstance && GlobalParametersOpenings.predefinedCategoriesCutting.Contains(el.Category.Id.IntegerValue))
                {
                    // The category Id is cast straight to BuiltInCategory for the IFC geometry
                    // lookup.
                    BuiltInCategory bic = (BuiltInCategory)el.Category.Id.IntegerValue;
                    InsertElementData insertData = IfcGeometry.GetInsertElementData(el, bic, false);
                    if (insertData != null)
                    {
                        if (ElementChecker.ENABLE_IFC_ELEMENTS == true)
                        {
                            oElementPair.CuttingElement.IsIFCElement = true;
                            oElementPair.CuttingElement.IFCElementData = insertData;
                            oElementPair.CuttingElement.IFC_GUID = el.GetParameterValueString(BuiltInParameter.IFC_GUID);
                            oElementPair.CuttingElement.Id = el.Id.IntegerValue;
                            return IsIFCElement;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        IsIFCElement = true;
                    }
                }
                // This is reached for elements outside the cutting categories and for cutting
                // elements without insert data. Both cases clear the IFC fields on the pair.
                oElementPair.CuttingElement.IsIFCElement = false;
                oElementPair.CuttingElement.IFCElementData = null;
            }
            catch
            { }
            return IsIFCElement;
        }

        public static bool IsOpeningJoined(ElementPair elPair)
        {
            try
            {
                // An exception, such as the one from a null pair, gives false.
                return CollectionUtils.IsNullOrEmpty(elPair.SubElementPairs) == false;
            }
            catch
            { }
            return false;
        }

        public static List<ElementPair> GetLowestLevelOpenings(ElementPair elementPair)
        {
            List<ElementPair> lowestLevelOpenings = new List<ElementPair>();
            try
            {
                GetLowestLevel(elementPair, ref lowestLevelOpenings);
            }
            catch
            { }
            return lowestLevelOpenings;
        }

        /// <summary>
        /// The recursion collects the leaf pairs of nested joins. Joined pairs themselves are not
        /// added.
        /// </summary>
        public static void GetLowestLevel(ElementPair elementPair, ref List<ElementPair> lowestLevelOpenings)
        {
            // Example: a pair joining A and B, where B joins C and D, yields A, C and D.
            if (IsOpeningJoined(elementPair) == false)
            {
                lowestLevelOpenings.Add(elementPair);
            }
            else
            {
                foreach (var pair in elementPair.SubElementPairs)
                {
                    GetLowestLevel(pair, ref lowestLevelOpenings);
                }
            }
        }

        /// <summary>
        /// Compares an opening read from xml with an opening from the model.
        /// </summary>
        /// <param name="xmlOpening"></param>
        /// <param name="rvtOpening"></param>
        /// <returns></returns>
        public static bool IsEqual(ElementPair xmlOpening, ElementPair rvtOpening)
        {
            try
            {
                if (xmlOpening != null && rvtOpening != null)
                {
                    // The host Id test appears twice. The GUIDs only reject when both sides are
                    // set and differ without regard to case. The else-if branches can never be
                    // true.
                    if (xmlOpening.CuttingElement.Category.Name == rvtOpening.CuttingElement.Category.Name
                            && xmlOpening.CuttingElement.CutCategoryName == rvtOpening.CuttingElement.CutCategoryName
                                && xmlOpening.HostElement.Id == rvtOpening.HostElement.Id && xmlOpening.HostElement.Id == rvtOpening.HostElement.Id)
                    {
                        if (string.IsNullOrWhiteSpace(xmlOpening.CuttingElement.GUID) == false)
                        {
                            if (string.IsNullOrWhiteSpace(rvtOpening.CuttingElement.GUID) == false)
                            {
                                if (xmlOpening.CuttingElement.GUID.ToLower() != rvtOpening.CuttingElement.GUID.ToLower())
                                {
                                    return false;
                                }
                            }
                            else if (string.IsNullOrWhiteSpace(rvtOpening.CuttingElement.GUID) == false && xmlOpening.CuttingElement.GUID.ToLower() != rvtOpening.CuttingElement.GUID.ToLower())
                            {
                                return false;
                            }
                        }
                        if (string.IsNullOrWhiteSpace(xmlOpening.HostElement.GUID) == false)
                        {
                            if (string.IsNullOrWhiteSpace(rvtOpening.HostElement.GUID) == false)
                            {
                                if (xmlOpening.HostElement.GUID.ToLower() != rvtOpening.HostElement.GUID.ToLower())
                                {
                                    return false;
                                }
                            }
                            else if (string.IsNullOrWhiteSpace(rvtOpening.HostElement.GUID) == false && xmlOpening.HostElement.GUID.ToLower() != rvtOpening.HostElement.GUID.ToLower())
                            {
                                return false;
                            }
                        }
                        return true;
                    }

                    // IFC elements whose category or host did not match are matched by IFC GUID
                    // and host Id instead.
                    if (xmlOpening.CuttingElement.IsIFCElement == true)
                    {
                        // Without an IFC GUID on the XML side, an IFC pair that failed the first
                        // test is not matched.
                        if (string.IsNullOrWhiteSpace(xmlOpening.CuttingElement.IFC_GUID) == false)
                        {
                            if (xmlOpening.CuttingElement.IFC_GUID == rvtOpening.CuttingElement.IFC_GUID &&
                                    xmlOpening.HostElement.Id == rvtOpening.HostElement.Id)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            { }
            return false;
        }//end method is equal

        /// <param name="xmlOpening"></param>
        /// <param name="rvtOpening"></param>
        /// <returns></returns>
        public static bool IsEqualOrSubOpening(ElementPair xmlOpening, ElementPair rvtOpening)
        {
            try
            {
                if (IsEqual(xmlOpening, rvtOpening))
                {
                    return true;
                }
                else
                {
                    // search in all subelements of rvtOpening
                    if (rvtOpening.SubElementPairs != null && rvtOpening.SubElementPairs.Count > 0)
                    {
                        // The search goes depth first through nested joins and stops at the first
                        // match.
                        foreach (ElementPair pair in rvtOpening.SubElementPairs)
                        {
                            if (IsEqualOrSubOpening(xmlOpening, pair))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            { }
            return false;
        }

        /// <param name="xmlOpening"></param>
        /// <param name="rvtOpening"></param>
        /// <returns></returns>
        public static bool IsEqualSubOpening(ElementPair xmlOpening, ElementPair rvtOpening)
        {
            try
            {
                // Unlike IsEqualOrSubOpening, the top-level rvtOpening itself is never compared,
                // only its sub-pairs at any depth.
                if (xmlOpening != null && rvtOpening != null)
                {
                    // search in all subelements of rvtOpening
                    if (rvtOpening.SubElementPairs != null && rvtOpening.SubElementPairs.Count > 0)
                    {
                        foreach (ElementPair pair in rvtOpening.SubElementPairs)
                        {
                            if (IsEqualOrSubOpening(xmlOpening, pair))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            { }
            return false;
        }

        /// <summary>
        /// Identifies an opening family instance
        /// </summary>
        /// <param name="elementInfo"></param>
        /// <returns></returns>
        public static bool IsOpening(ElementInfoCS elementInfo)
        {
            try
            {
                if (elementInfo != null && elementInfo.Element != null)
                {
                    return IsOpening(elementInfo.Element);
                }
            }
            catch
            { }
            return false;
        }

        /// <summary>
        /// Identifies an opening family instance
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static bool IsOpening(Element element)
        {
            try
            {
                // Openings are recognised only by the Generic Model category, so any generic model
                // instance passes.
                if (element != null && element.Category != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                {
                    return true;
                }
            }
            catch
            { }
            return false;
        }

        /// <param name="elementInfo"></param>
        /// <returns></returns>
        public static bool IsMepCurve(ElementInfoCS elementInfo)
        {
            try
            {
                if (elementInfo != null && elementInfo.Element != null)
                {
                    return IsMepCurve(elementInfo.Element);
                }
            }
            catch
            { }
            return false;
        }

        /// <param name="element"></param>
        /// <returns></returns>
        public static bool IsMepCurve(Element element)
        {
            try
            {
                // The same category list as IsWindowDoor decides the result.
                if (element != null && element.Category != null && GlobalParametersOpenings.StructuralOpeningCategories.Contains(element.Category.Id.IntegerValue))
                {
                    return true;
                }
            }
            catch
            { }
            return false;
        }

        #region Insert--Update
        /// <summary>
        /// Inserts, deletes or updates the opening depending on the state of the pair.
        /// </summary>
        /// <param name="cutDocumentManager"></param>
        /// <param name="undo"></param>
        /// <param name="changeResult"></param>
        /// <returns></returns>
        public bool InsertUpdatePair(CutDocumentManager cutDocumentManager, bool undo, ref ElementChangeTypeResult changeResult)
        {
            if (cutDocumentManager != null && PairStateType != ElementChangeType.None)
            {
                switch (PairStateType)
                {
                    case ElementChangeType.INVALID:
                    case ElementChangeType.None:
                        return false;
                    case ElementChangeType.Delete:
                        // The state is left as Delete and true is not returned, so the caller gets
                        // false even after a deletion.
                        DocumentUtils.DeleteElement(oElement);
                        changeResult = ElementChangeTypeResult.Updated;
                        break;
                    case ElementChangeType.Add:
                        // AddOpening chooses by host type. If nothing was placed, oElement stays
                        // null and the pair keeps Add.
                        AddOpening(cutDocumentManager.UiApp);
                        if (oElement != null)
                        {
                            PairStateType = ElementChangeType.None;
                            // InsertedPoint comes from the placed instance, so CheckPosition
                            // compares later moves against where Revit actually put the opening.
                            InsertedPoint = new XYZPoint(oElement.GetLocationPointPoint());
                            GUID = oElement.UniqueId;
                            Id = oElement.Id.IntegerValue;
                            // SetOffsets writes the stored offsets to the new opening, so
                            // CheckForCutOffset sees no change right after insertion.
                            SetOffsets();
                            // Marking, shape and elevation are written after the offsets, because
                            // CalculateElevation reads the opening as it is placed.
                            AssignMarkingValue(cutDocumentManager.UiApp);
                            AssignShapeValue(cutDocumentManager.UiApp);
                            CalculateElevation(cutDocumentManager.UiApp);
                            changeResult = ElementChangeTypeResult.Inserted;
                            return true;
                        }
                        return false;
                    default:
                        // undo chooses between reverting the model and storing its current values.
                        UpdatePair(cutDocumentManager.UiApp, undo);
                        // The elevation is recalculated after every update, also when UpdatePair
                        // stopped early.
                        CalculateElevation(cutDocumentManager.UiApp);
                        // A change only counts as handled when UpdatePair reached its end, because
                        // an exception there leaves the state unchanged.
                        if (PairStateType == ElementChangeType.None)
                        {
                            changeResult = ElementChangeTypeResult.Updated;
                            return true;
                        }
                        return false;
                }//end outer switch
            }//end if
            return false;
        }//end InsertUpdatePair

        /// <summary>
        /// Writes the inserted dimensions back to the opening
        /// </summary>
        public void SetInsertedDimmensions()
        {
            // The parameters of the current form are written. Rectangles need both b and h, or
            // nothing is set.
            if (CurrentElementForm == OpeningShape.Rectangle)
            {
                Parameter pWidth = oElement.GetParameter(GlobalParametersOpenings.b_ParameterName);
                Parameter pHeight = oElement.GetParameter(GlobalParametersOpenings.h_ParameterName);
                if (pWidth != null && pHeight != null)
                {
                    pHeight.Set(InsertedDimentions.Dim1);
                    pWidth.Set(InsertedDimentions.Dim2);
                }
            }
            else if (CurrentElementForm == OpeningShape.Round)
            {
                Parameter pDiameter = oElement.GetParameter(GlobalParametersOpenings.D_ParameterName);
                if (pDiameter != null)
                {
                    pDiameter.Set(InsertedDimentions.Dim1);
                }
            }
        }//end metoda

        public void SetOffsets()
        {
            // Each setter repeats the opening check, so each one can also be called on its own.
            if (IsOpening(oElement))
            {
                SetCutOffset();
                SetAdditionalTopCutOffset();
                SetAdditionalBottomCutOffser();
            }
        }

        public void SetCutOffset()
        {
            if (IsOpening(oElement))
            {
                Parameter pCutOffset = oElement.GetMultiLanguageParameter(GlobalParametersOpenings.ParameterName_CutOffset);
                if (pCutOffset != null && pCutOffset.StorageType == StorageType.Double)
                {
                    pCutOffset.Set(CutOffset);
                }
            }
        }

        public void SetAdditionalTopCutOffset()
        {
            if (IsOpening(oElement))
            {
                Parameter pCutOffset = oElement.GetMultiLanguageParameter(GlobalParametersOpenings.ParameterName_Additional_Top_Cut_Offset);
                if (pCutOffset != null && pCutOffset.StorageType == StorageType.Double)
                {
                    pCutOffset.Set(AdditionalTopCutOffset);
                }
            }
        }

        public void SetAdditionalBottomCutOffser()
        {
            if (IsOpening(oElement))
            {
                Parameter pCutOffset = oElement.GetMultiLanguageParameter(GlobalParametersOpenings.ParameterName_Additional_Bottom_Cut_Offset);
                if (pCutOffset != null && pCutOffset.StorageType == StorageType.Double)
                {
                    pCutOffset.Set(AdditionalBottomCutOffset);
                }
            }
        }

        /// <summary>
        /// Sets the marking value into its shared parameter
        /// </summary>
        /// <param name="uiApp"></param>
        public void AssignMarkingValue(UIApplication uiApp)
        {
            // Nothing is written unless oElement is a Generic Model opening and a marking
            // parameter is configured.
            if (IsOpening(oElement) && MarkingParameter != null)
            {
                Parameter pMarking = GetOrCreateSharedParameter(uiApp, MarkingParameter);
                if (pMarking != null)
                {
                    ParameterUtils.SetParameterValue(pMarking, MarkingValue);
                }
            }
        }//end metoda

        /// <summary>
        /// Sets the shape description into its shared parameter
        /// </summary>
        /// <param name="uiApp"></param>
        public void AssignShapeValue(UIApplication uiApp)
        {
            if (IsOpening(oElement) && ShapeParameter != null)
            {
                Parameter pShape = GetOrCreateSharedParameter(uiApp, ShapeParameter);
                if (pShape != null)
                {
                    // GetDescription supplies the text for CurrentElementForm, so a swapped family
                    // writes its new shape.
                    ParameterUtils.SetParameterValue(pShape, CurrentElementForm.GetDescription());
                }
            }
        }//end metoda AssignShapeValue

        public double CalculateElevation(UIApplication uiApp)
        {
            if (IsOpening(oElement) && ElevationParameter != null)
            {
                Parameter pElevation = GetOrCreateSharedParameter(uiApp, ElevationParameter);
                if (pElevation != null)
                {
                    // Example: ElevationSystem Project and ElevationPosition Top give "PT", which
                    // selects the calculation.
                    string code = ElevationCalculationCode;
                    List<Element> lOpenings = new List<Element>() { oElement };
                    // The calculation writes the parameter by name. It is read again afterwards so
                    // that the stored value is returned, or 0 when there is no opening or no
                    // elevation parameter.
                    CalculateElevations.CalculateElevationss(code, lOpenings, pElevation.Definition.Name, uiApp, false);
                    pElevation = GetOrCreateSharedParameter(uiApp, ElevationParameter);
                    if (pElevation != null)
                    {
                        return pElevation.GetParameterValueAsDoubleNotNullable();
                    }
                }
            }
            return 0;
        }

        #region Helpers
        /// <summary>
        /// Gets the parameter of the opening, creating the shared parameter when it does not exist.
        /// </summary>
        /// <param name="uiApp"></param>
        /// <param name="prameterInfo"></param>
        /// <returns></returns>
        private Parameter GetOrCreateSharedParameter(UIApplication uiApp, ParameterInfoBase prameterInfo)
        {
            if (IsOpening(oElement))
            {
                // The parameter is looked up on the opening first, and a shared parameter is
                // created only when that lookup fails.
                Parameter pParameter = ParameterInfoBase.GetParameter(oElement, prameterInfo);
                if (pParameter == null)
                {
                    // When missing, the shared parameter is bound to the opening's category only,
                    // and then looked up again.
                    Definition pDef = prameterInfo.CreateSharedParameterDefinition(uiApp, true);
                    if (pDef != null)
                    {
                        SharedParameters.CreateSharedParameter(uiApp.ActiveUIDocument.Document, pDef, true, new List<Category>() { oElement.Category });
                        pParameter = ParameterInfoBase.GetParameter(oElement, prameterInfo);
                    }
                }
                // Null means that the parameter neither existed nor could be created, and the
                // Assign methods then skip writing.
                return pParameter;
            }
            return null;
        }
        #endregion
        #endregion
    }//end ElementPair
}// end namespace
