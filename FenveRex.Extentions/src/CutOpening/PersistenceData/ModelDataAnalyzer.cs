/*
 * Resolves cut-opening element pairs against the current Revit model and prepares them for
 * insertion. Each pair matches a cutting element, such as a pipe, duct, cable tray, window or
 * door, with a host such as a wall or floor. Pairs stored in the project become InsertedPairs, and
 * pairs read from a file (HTML through ReadHtmlAndExtractElementPairs) become ReadPairs; the
 * filter methods then drop read pairs that an inserted pair already covers. For HTML data,
 * AnalyzeHtmlData runs GetModelData to find each cutting element, move its location line into the
 * host's frame, check how it meets the host and fill shape and dimensions, then removes duplicates
 * and unsupported hosts and reports what was left out. The structural path collects stored window
 * and door pairs, adds pairs for uncovered windows and doors whose walls it finds by bounding-box
 * search, and routes all model access and transactions through the shared DocManager.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Tallenex.Mui;
using FenveRex.Extentions.CutOpening.HtmlParser;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using FenveRex.Extentions.Common.Openings;
using FenveRex.Extentions.Common.StorageClasses;
using FenveRex.Extentions.Forms;
using FenveRex.Extentions.InsertElements;
using FenveRex.Extentions.Utilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementExtentions.StorageClasses;
using NordeMex.ElementUtils;
using NordeMex.ElementUtils.StorageClasses;
using NordeMex.Geometry;
using NordeMex.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Line = Autodesk.Revit.DB.Line;


namespace FenveRex.Extentions.CutOpening.PersistenceData
{
    /// <summary>
    /// Holds the state of one cut-opening session: the document manager created in the constructor
    /// and the pair lists that the read, filter and analyze methods change in place, so a caller
    /// sees the lists as every earlier step left them.
    /// </summary>
    public class ModelDataAnalyzer
    {
        #region ModelessDomain
        /// <summary>
        /// Key passed to TaskExecutor.ExecuteTaskModalOrModless with each persistence update; the
        /// ordinary and the structural update both use this same value.
        /// </summary>
        public string ModelessDomainName = "FE6C0A37-F059-4377-94BF-753AECBDC713";
        #endregion

        public List<DocumentInfo> SelectedLinkedDocumentInformationData;
        #region fields
        private CutDocumentManager _docManager;
        /// <summary>
        /// Pairs whose cutting element GetModelData could not find in the model. GetModelData only
        /// adds to this list and nothing in this class creates it, so it has to be assigned before
        /// GetModelData or AnalyzeHtmlData runs; AnalyzeHtmlData later compares its count with the
        /// read pairs and removes these entries from them.
        /// </summary>
        public List<ElementPair> _itemsNotInModel;
        /// <summary>
        /// Backing list for ReadPairs. It is passed by ref to the HTML parser and to GetModelData,
        /// so those calls may swap in a new list, which ReadPairs then returns.
        /// </summary>
        private List<ElementPair> _readPairs = new List<ElementPair>();
        private List<ElementPair> _insertedPairs = new List<ElementPair>();
        #endregion
        #region constructors..
        public ModelDataAnalyzer(UIApplication uiApp, bool includeDocumentInstances)
        {
            // Every document query, element lookup and transaction in the analyzer goes through
            // this manager; the flag is passed on unchanged.
            DocManager = new CutDocumentManager(uiApp, includeDocumentInstances);
        }
        #endregion
        #region properties
        public CutDocumentManager DocManager { get => _docManager; set => _docManager = value; }
        public List<ElementPair> ReadPairs { get => _readPairs; set => _readPairs = value; }
        /// <summary>
        /// The getter turns a null list into an empty one. Code that calls RemoveAll, ForEach or
        /// Any on InsertedPairs therefore needs no null test, even after the setter was given null.
        /// </summary>
        public List<ElementPair> InsertedPairs
        {
            get
            {
                if (_insertedPairs == null)
                    _insertedPairs = new List<ElementPair>();
                return _insertedPairs;
            }
            set => _insertedPairs = value;
        }
        #endregion
        #region methods
        /// <summary>
        /// Loads the pairs stored in the current project and keeps only those whose opening still
        /// exists. Example: five stored pairs of which two openings were deleted give count 2, the
        /// stored data is rewritten with the three survivors, and InsertedPairs becomes those
        /// three. When nothing is stored, or every opening is gone, InsertedPairs keeps its
        /// previous content.
        /// </summary>
        public void ExtractExistingPairsFromDocument()
        {
            var exisitingPairs = ElementPairCollection.ReadElementPairCollectionForDocument(DocManager.CurrentProjectDocument);

            if (!CollectionUtils.IsNullOrEmpty(exisitingPairs))
            {
                // RemoveAll returns how many pairs lost their opening; that count decides whether
                // the stored data must be rewritten.
                var count = exisitingPairs.RemoveAll(x => DocManager.GetOpening(x) == null);

                if(count > 0)
                {
                    // The stored data is rewritten only when something was removed, so an
                    // unchanged model causes no transaction. The lambda captures the trimmed list,
                    // so only the surviving pairs are written.
                    TaskExecutor.ExecuteTaskModalOrModless(() => UpdateOpeningPersistance(exisitingPairs), ModelessDomainName);
                }

                if (!CollectionUtils.IsNullOrEmpty(exisitingPairs))
                {
                    InsertedPairs = exisitingPairs;
                }
            }
        }
        /// <summary>
        /// Overwrites the project's stored pair collection with the given list inside a transaction
        /// named by a localized message. Any exception is swallowed, so a failed save gives the
        /// caller no signal.
        /// </summary>
        public void UpdateOpeningPersistance(List<ElementPair> pairs)
        {
            try
            {
                DocManager.StartTransaction(Localization.GetString("messageUpdatingCutOpeningData"));

                ElementPairCollection.SaveElementPairs(DocManager.CurrentProjectDocument, pairs);

                DocManager.CommitTransaction();
            }
            catch
            { }
        }
        /// <summary>
        /// Fills _readPairs from the HTML file at filePath through the parser, which receives the
        /// field by ref and may replace it. The result is the parser's own success flag; on false,
        /// _readPairs holds whatever the parser left in it.
        /// </summary>
        public bool ReadHtmlAndExtractElementPairs(string filePath)
        {
            MepHtmlParser parser = new MepHtmlParser(DocManager);
            if (parser.ReadHtml(ref _readPairs, filePath))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Works in two steps, both calling IsEqualOrSubOpening with the read pair first. Inserted
        /// pairs that match no read pair are removed from InsertedPairs, then read pairs matched by
        /// a remaining inserted pair are removed from ReadPairs. Example: read {A, B} and inserted
        /// {A, C} end as read {B} and inserted {A}. Nothing changes when either list is empty.
        /// </summary>
        public void FilterReadPairsByAlreadyInsertedForHtmRead()
        {
            if (!CollectionUtils.IsNullOrEmpty(InsertedPairs) && !CollectionUtils.IsNullOrEmpty(ReadPairs))
            {
                InsertedPairs.RemoveAll(x => !ReadPairs.Any(i => ElementPair.IsEqualOrSubOpening(i, x)));
                if (!CollectionUtils.IsNullOrEmpty(InsertedPairs))
                    ReadPairs.RemoveAll(x => InsertedPairs.Any(i => ElementPair.IsEqualOrSubOpening(x, i)));
            }
        }
        /// <summary>
        /// Unlike the HTML variant, this one keeps inserted pairs and only marks them. Read pairs
        /// matched by any inserted pair are then removed, so with read {A, B} and inserted {A, C}
        /// the result is read {B}, while C stays in InsertedPairs marked NotFoundInReadFile.
        /// </summary>
        public void FilterReadPairsByAlreadyInsertedForXMLRead()
        {
            if (!CollectionUtils.IsNullOrEmpty(InsertedPairs) && !CollectionUtils.IsNullOrEmpty(ReadPairs))
            {
                // The reset to None comes before the marking, so a NotFoundInReadFile mark from an
                // earlier call does not survive on a pair that is now found.
                InsertedPairs.ForEach(x => x.PairStateTypeInSession = ElementChangeType.None);
                InsertedPairs.ForEach(x =>
                {
                    if (!ReadPairs.Any(i => ElementPair.IsEqualOrSubOpening(i, x)))
                        x.PairStateTypeInSession = ElementChangeType.NotFoundInReadFile;
                });

                if (!CollectionUtils.IsNullOrEmpty(InsertedPairs))
                    ReadPairs.RemoveAll(x => InsertedPairs.Any(i => ElementPair.IsEqualOrSubOpening(x, i)));
            }
        }
        /// <summary>
        /// Runs the HTML analysis in a fixed order: resolve pairs against the model, drop duplicate
        /// and unsupported pairs, show the read summary, report pairs missing from the model and
        /// remove them, then show logged exclusions. It returns false when no pairs were read, when
        /// resolution left none, or when ShowLoggerFromReadHTML returns false. Otherwise it returns
        /// true, even if every pair was afterwards removed as missing.
        /// </summary>
        public bool AnalyzeHtmlData()
        {
            if (!CollectionUtils.IsNullOrEmpty(_readPairs))
            {
                // GetModelData removes pairs that failed a check or are not acceptable. Pairs
                // whose cutting element is missing stay in the list and are only collected in
                // _itemsNotInModel.
                GetModelData(ref _readPairs);

                if (CollectionUtils.IsNullOrEmpty(_readPairs))
                {
                    return false;
                }
                bool notSupportedHostElements = false;
                // The flag becomes true only when every remaining pair has an unsupported host,
                // and it is then passed to the read summary.
                CleanCutElementsFromDublicatesAndNotSupportedElements(_readPairs, ref notSupportedHostElements);

                if (!CutOpeningLogUtility.ShowLoggerFromReadHTML(null, _readPairs.Count, notSupportedHostElements, ConfigAppDomain.GetComponentName()))
                    return false;

                if (!CollectionUtils.IsNullOrEmpty(_itemsNotInModel))
                {
                    string message = "";
                    // Both counts are taken after cleaning. With 10 remaining pairs, 10 missing
                    // gives the warning; 3 missing gives the information message with 3 filled in
                    // and leaves 7 pairs after removal.
                    if (_itemsNotInModel.Count == _readPairs.Count)
                    {
                        message = Localization.GetString("messageAllHtmlElementsMissing");
                        MessageBox.Show(message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        message = string.Format(Localization.GetString("messageSomeElementsMissing"), _itemsNotInModel.Count);

                        MessageBox.Show(message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    // Missing entries that are sub-openings of a joined pair, or that cleaning
                    // already removed as duplicates, are not in _readPairs; RemoveElements skips
                    // them without error.
                    RemoveElements(_readPairs, _itemsNotInModel);
                }
                // Entries come from the WriteLineIfNeeded calls made while GetModelData checks
                // intersections.
                if (Logger.HasEntries())
                    CutOpeningLogUtility.ShowLogger(null, Localization.GetString("messageExcludedElemenetsFoundReport"), ConfigAppDomain.GetComponentName());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resolves each pair's cutting element and fills its location, shape and dimensions. Three
        /// kinds of pair are collected and removed only after the loop: pairs whose intersection
        /// check failed, pairs with an unsupported or IFC element (as judged by
        /// IsElementIFCElement), and null entries. Pairs whose cutting element cannot be found go
        /// to _itemsNotInModel and stay in the list.
        /// </summary>
        public void GetModelData(ref List<ElementPair> elementPairsToAnalyze)
        {
            var itemsNotAcceptable = new List<ElementPair>();
            var itemsToRemove = new List<ElementPair>();

            // Loaded on the first IFC pair that needs it and reused for every later pair in the
            // same call.
            List<Element> ifcElements = null;

            foreach (var oElementPair in elementPairsToAnalyze)
            {
                bool found = true;

                if (oElementPair != null)
                {
                    var pairsToCheck = new List<ElementPair>() { oElementPair };

                    // A joined opening is checked through its lowest-level openings; when that
                    // list is empty, the pair itself is checked instead.
                    if (ElementPair.IsOpeningJoined(oElementPair))
                    {
                        var lowest = ElementPair.GetLowestLevelOpenings(oElementPair);

                        if(!CollectionUtils.IsNullOrEmpty(lowest))
                            pairsToCheck = lowest;
                    }


                    foreach (var pair in pairsToCheck)
                    {
                        var elementPair = pair;
                        Element cuttingElement = null;

                        // Lookup order: the element already attached to the pair, then
                        // DocManager.GetPipe, then, for IFC pairs only, an element whose IFC_GUID
                        // parameter equals the stored GUID.
                        if (elementPair.CuttingElement.oElement != null)
                            cuttingElement = elementPair.CuttingElement.oElement;
                        else
                            cuttingElement = DocManager.GetPipe(elementPair);

                        if (cuttingElement == null && elementPair.CuttingElement.IsIFCElement)
                        {
                            if (ifcElements == null)
                            {
                                ifcElements = DocManager.GetIfcElements();
                            }
                            try
                            {
                                // First throws when no element carries the GUID. The empty catch
                                // then leaves cuttingElement null, so the pair is treated as
                                // missing from the model.
                                cuttingElement = ifcElements.First(x => ParameterUtils.GetParameterValueString(x, BuiltInParameter.IFC_GUID) == elementPair.CuttingElement.IFC_GUID);
                            }
                            catch { }
                        }

                        if (cuttingElement == null)
                        {
                            // The pair is not removed here; AnalyzeHtmlData deals with missing
                            // pairs after cleaning.
                            _itemsNotInModel.Add(elementPair);
                            continue;
                        }
                        else
                        {
                            if (!ElementChecker.IsTypeSupported(cuttingElement))
                            {
                                itemsNotAcceptable.Add(elementPair);
                                continue;
                            }
                            // The found element and its UniqueId are written back to the pair,
                            // because the intersection check and the dimension fill read them from
                            // the pair.
                            if (elementPair.CuttingElement.oElement == null)
                                elementPair.CuttingElement.oElement = cuttingElement;

                            elementPair.CuttingElement.GUID = cuttingElement.UniqueId;


                            var isIFCElement = ElementPair.IsElementIFCElement(cuttingElement, elementPair);

                            if (isIFCElement)
                            {
                                itemsNotAcceptable.Add(elementPair);
                                continue;
                            }

                            // A failure to read insulation leaves the pair's earlier
                            // InsulationThickness in place and does not stop the analysis.
                            try
                            {
                                double insulationThickness = 0;
                                CommonOpening.GetInsullationThicknessApiUnits(cuttingElement, out insulationThickness);
                                elementPair.CuttingElement.InsulationThickness = insulationThickness;
                            }
                            catch { }

                            // Starts as NotExcluded; only the checks reached through
                            // AddData4LocationCurveLine change it, and WriteLineIfNeeded logs it
                            // against the cutting element.
                            var excludeReason = Common.Openings.GlobalParametersOpenings.ExcludeReason.NotExcluded;
                            if (!elementPair.CuttingElement.IsIFCElement)
                            {
                                // Only straight lines and Hermite splines are handled. An element
                                // without a location curve, or with another curve type, leaves
                                // found unchanged, and the pair stays without a location line.
                                if (cuttingElement.Location != null && cuttingElement.Location is LocationCurve)
                                {
                                    LocationCurve locationCurve = (LocationCurve)cuttingElement.Location;
                                    if (locationCurve.Curve != null)
                                    {
                                        if (locationCurve.Curve is Line)
                                        {
                                            found = AddData4LocationCurveLine((Line)locationCurve.Curve, elementPair, ref excludeReason);
                                            CutOpeningLogUtility.WriteLineIfNeeded(excludeReason, cuttingElement);
                                        }
                                        else if (locationCurve.Curve is HermiteSpline)
                                        {
                                            HermiteSpline hermiteSpline = (HermiteSpline)locationCurve.Curve;
                                            // The spline path sets no found value and runs no
                                            // intersection check, so such pairs are kept.
                                            AddData4LocationCurveHermiteSpline(hermiteSpline, elementPair);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // For IFC pairs the line is built from the stored location points
                                // rather than from the element's location.
                                var line = (elementPair.CuttingElement.IFCElementData.LocationPoints.ToLinePositiveZ(DocManager.CurrentProjectDocument));
                                if (line != null)
                                {
                                    found = AddData4LocationCurveLine(line, elementPair, ref excludeReason);
                                    CutOpeningLogUtility.WriteLineIfNeeded(excludeReason, cuttingElement);
                                }
                            }
                            // found becomes false when AddData4LocationCurveLine rejected the
                            // pair. The pair is then removed after the loop, together with the
                            // not-acceptable ones.
                            if (!found)
                            {
                                itemsToRemove.Add(elementPair);
                                continue;
                            }
                        }
                    }
                }
                else
                {
                    itemsNotAcceptable.Add(oElementPair);
                    continue;
                }
            }

            // Removal waits until after the loop because a list cannot be changed while a foreach
            // enumerates it.
            RemoveElements(elementPairsToAnalyze, itemsToRemove);
            RemoveElements(elementPairsToAnalyze, itemsNotAcceptable);
        }

        /// <summary>
        /// Removes from elementPairs the first occurrence of each entry in deletePairs, using
        /// List.Remove. Null entries and entries that are not present are skipped without error, so
        /// a delete list may hold items that another step already removed.
        /// </summary>
        public void RemoveElements(List<ElementPair> elementPairs, List<ElementPair> deletePairs)
        {
            foreach (var item in deletePairs)
            {
                if (item != null)
                {
                    elementPairs.Remove(item);
                }
            }
        }

        /// <summary>
        /// Stores the cutting element's line in the host's coordinate frame, together with the
        /// width and height directions for MEP curves. It then runs CheckIntersections and, when
        /// that passes, fills shape and dimensions, returning the CheckIntersections result. The
        /// cutting element must already be attached to the pair, because its document title selects
        /// the link instance.
        /// </summary>
        private bool AddData4LocationCurveLine(Line oLine, ElementPair oElementPair, ref Common.Openings.GlobalParametersOpenings.ExcludeReason excludeReason)
        {
            bool res = true;
            Transform transformedByLink = null, transformInverseLink = null;

            XYZ p0 = LineUtils.GetEndPoint(oLine, 0);
            XYZ p1 = LineUtils.GetEndPoint(oLine, 1);

            if (DocManager.CurrentProjectDocument != null)
            {
                Instance currentWindowOrWallInstance = null;
                if (DocManager.AllDocumentsInfo != null && oElementPair.CuttingElement.oElement.Document != null && !string.IsNullOrWhiteSpace(oElementPair.CuttingElement.oElement.Document.Title))
                {
                    foreach (var docInfo in DocManager.AllDocumentsInfo)
                    {
                        // The first document that contains an element with the host's id provides
                        // the transform (none for the current document's entry, which has no link
                        // instance). The transformedByLink == null check stops later documents
                        // from overriding it.
                        if (oElementPair.HostElement != null && !string.IsNullOrEmpty(oElementPair.HostElement.RvtFileName) && docInfo.document != null && transformedByLink == null)
                        {
                            var hostElement = CollectorUtils.GetElement(docInfo.document, oElementPair.HostElement.Id);
                            if (hostElement != null)
                            {
                                transformedByLink = docInfo.instance?.GetTransform();
                            }
                        }

                        // Matching the document title, ignoring case, picks the link instance that
                        // holds the cutting element. The break ends the loop, so the host search
                        // above only covers entries up to and including this one.
                        if (docInfo.instance != null && oElementPair.CuttingElement.oElement.Document.Title.ToLower() == docInfo.documentTitle.ToLower())
                        {
                            currentWindowOrWallInstance = docInfo.instance;
                            break;
                        }
                    }
                }

                if (currentWindowOrWallInstance != null)
                {
                    // transformInverseLink receives the link instance's forward transform, which
                    // carries points from the cutting element's link into project coordinates.
                    var transformByLink = currentWindowOrWallInstance.GetTransform();
                    if (transformByLink != null && transformByLink.Origin != null)
                        transformInverseLink = transformByLink;
                }
            }

            // Order matters: points are first taken out of the cutting element's link frame into
            // the project, then into the host link's frame by the inverse. For a point on a pipe
            // in link B near a host in link A, the result is A-inverse(B-transform(p)).
            if (transformInverseLink != null)
            {
                p0 = transformInverseLink.OfPoint(p0);
                p1 = transformInverseLink.OfPoint(p1);
            }


            // Example: with the cutting element in the current project and the host in a link
            // moved by (10, 0, 0), only this step runs, and a point at (15, 2, 3) is stored as (5,
            // 2, 3).
            if (transformedByLink != null)
            {
                p0 = transformedByLink.Inverse.OfPoint(p0);
                p1 = transformedByLink.Inverse.OfPoint(p1);
            }

            // CheckIntersections reads its line back from this stored value, so the value must be
            // set before that call.
            oElementPair.CuttingElement.LocationLine = new LinePoints(p0, p1);                

            if (oElementPair.CuttingElement.oElement != null && oElementPair.CuttingElement.oElement is MEPCurve)
            {
                // The directions go through the same two transforms as the points. OfVector
                // ignores translation, so only link rotation changes them.
                var directions = InsertElements.InsertElements.MepCurveWHVectors.GetMepCurveWHVectorsByPositiveDirection(oElementPair.CuttingElement.oElement);

                if (directions != null && directions.WidthVector != null && directions.HeigthVector != null)
                {
                    if (transformInverseLink != null)
                    {
                        directions.WidthVector = transformInverseLink.OfVector(directions.WidthVector);
                        directions.HeigthVector = transformInverseLink.OfVector(directions.HeigthVector);
                    }

                    if (transformedByLink != null)
                    {
                        directions.WidthVector = transformedByLink.Inverse.OfVector(directions.WidthVector);
                        directions.HeigthVector = transformedByLink.Inverse.OfVector(directions.HeigthVector);
                    }

                    oElementPair.WidthVector = new XYZPoint(directions.WidthVector);
                    oElementPair.HeightVector = new XYZPoint(directions.HeigthVector);
                }
            }

            // Dimensions and shape are filled only for pairs that pass the intersection checks.
            res = CheckIntersections(ref oElementPair, ref excludeReason);
            if (res)
            {
                FillDimmensionsAndElementForm(oElementPair);
            }
            return res;
        }

        /// <summary>
        /// Sets ElementForm, CurrentElementForm and Dimentions from the cutting element. A Revit
        /// element with an outer diameter becomes Round, one with width and height becomes
        /// Rectangle, and an IFC element takes its shape and dimensions from its stored IFC data.
        /// When none of the tests match, all three properties keep their previous values.
        /// </summary>
        private void FillDimmensionsAndElementForm(ElementPair oElementPair)
        {
            if (!oElementPair.CuttingElement.IsIFCElement)
            {
                double? outerRoundDiameter = null;
                double? innerRoundDiameter = null;
                outerRoundDiameter = CutDocumentManager.GetPipeOuterDiameter(oElementPair.CuttingElement.oElement);
                innerRoundDiameter = CutDocumentManager.GetPipeInnerDiameter(oElementPair.CuttingElement.oElement);
                if (!outerRoundDiameter.HasValue)
                {
                    double? rectangularWidth = ParameterUtils.GetParameterValue(oElementPair.CuttingElement.oElement, BuiltInParameter.RBS_CURVE_WIDTH_PARAM) as double?;
                    double? rectangularHeigth = ParameterUtils.GetParameterValue(oElementPair.CuttingElement.oElement, BuiltInParameter.RBS_CURVE_HEIGHT_PARAM) as double?;
                    // Cable trays keep their size in their own parameters, which are read only
                    // when both generic curve parameters are missing.
                    if (!rectangularWidth.HasValue && !rectangularHeigth.HasValue && oElementPair.CuttingElement.oElement is CableTray)
                    {
                        rectangularWidth = ParameterUtils.GetParameterValue(oElementPair.CuttingElement.oElement, BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM) as double?;
                        rectangularHeigth = ParameterUtils.GetParameterValue(oElementPair.CuttingElement.oElement, BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM) as double?;
                    }
                    double? wall_thikness = ParameterUtils.GetParameterValue(oElementPair.CuttingElement.oElement, BuiltInParameter.RBS_PIPE_OUTER_DIAMETER) as double?;
                    // The third value is read from the pipe outer-diameter parameter. Rectangular
                    // ducts and cable trays lack it, so they go to the else branch and are
                    // assigned a shape there with a thickness of 0.
                    if (rectangularWidth.HasValue && rectangularHeigth.HasValue && wall_thikness.HasValue)
                    {
                        oElementPair.ElementForm = OpeningShape.Rectangle;
                        oElementPair.CurrentElementForm = oElementPair.ElementForm;
                        oElementPair.Dimentions = new DimensionsInfo(rectangularHeigth, rectangularWidth, wall_thikness);
                    }
                    else
                    {
                        if (rectangularWidth.HasValue && rectangularHeigth.HasValue && (oElementPair.CuttingElement.oElement is CableTray || oElementPair.CuttingElement.oElement is Autodesk.Revit.DB.Mechanical.Duct))
                        {
                            oElementPair.ElementForm = OpeningShape.Rectangle;
                            oElementPair.CurrentElementForm = oElementPair.ElementForm;
                            oElementPair.Dimentions = new DimensionsInfo(rectangularHeigth, rectangularWidth, 0);
                        }
                    }
                }
                else
                {
                    oElementPair.ElementForm = OpeningShape.Round;
                    oElementPair.CurrentElementForm = oElementPair.ElementForm;
                    var wallThickness = 0.0;
                    // Example: an outer diameter of 0.5 and an inner diameter of 0.4 give a wall
                    // thickness of (0.5 - 0.4) / 2 = 0.05. With no inner diameter, both the inner
                    // diameter and the thickness are stored as 0.
                    if (innerRoundDiameter.HasValue)
                    {
                        wallThickness = (outerRoundDiameter.Value - innerRoundDiameter.Value) / 2;
                    }
                    else
                    {
                        innerRoundDiameter = 0;
                    }
                    oElementPair.Dimentions = new DimensionsInfo(outerRoundDiameter, innerRoundDiameter, wallThickness);
                }
            }
            else
            {
                // Any IFC shape other than Rectangular is treated as Round.
                oElementPair.ElementForm = oElementPair.CuttingElement.IFCElementData.Shape == Common.StorageClasses.Shape.Rectangular ? OpeningShape.Rectangle : OpeningShape.Round;
                oElementPair.CurrentElementForm = oElementPair.ElementForm;
                oElementPair.Dimentions = DimensionsInfo.InitDimentions(oElementPair.CuttingElement.IFCElementData);
            }
        }

        /// <summary>
        /// Handles spline-shaped cutting elements of the single category compared by its integer
        /// id; other categories are left untouched. It stores the spline and category info and sets
        /// dimensions with the same diameter and three-parameter tests as the straight-line path.
        /// Unlike that path, it only switches ElementForm between Round and Rectangle, does not set
        /// CurrentElementForm, and stores a round size with inner diameter and thickness 0.
        /// </summary>
        private void AddData4LocationCurveHermiteSpline(HermiteSpline oHermiteSpline, ElementPair oElementPair)
        {
            if (oElementPair.CuttingElement.oElement.Category.Id.IntegerValue == -2008020)
            {
                oElementPair.CuttingElement.HermiteSpline = new HermiteSplineLine(oHermiteSpline);

                if (oElementPair.CuttingElement.oElement.Category != null)
                {
                    oElementPair.CuttingElement.Category = new CategoryInfo(oElementPair.CuttingElement.oElement);
                }

                double? outerRoundDiameter = null;
                outerRoundDiameter = CutDocumentManager.GetPipeOuterDiameter(oElementPair.CuttingElement.oElement);
                if (!outerRoundDiameter.HasValue)
                {
                    double? rectangularWidth = ParameterUtils.GetParameterValue(oElementPair.CuttingElement.oElement, BuiltInParameter.RBS_CURVE_WIDTH_PARAM) as double?;
                    double? rectangularHeigth = ParameterUtils.GetParameterValue(oElementPair.CuttingElement.oElement, BuiltInParameter.RBS_CURVE_HEIGHT_PARAM) as double?;
                    double? wall_thikness = ParameterUtils.GetParameterValue(oElementPair.CuttingElement.oElement, BuiltInParameter.RBS_PIPE_OUTER_DIAMETER) as double?;
                    if (rectangularWidth.HasValue && rectangularHeigth.HasValue && wall_thikness.HasValue)
                    {
                        if (oElementPair.ElementForm == OpeningShape.Round)
                            oElementPair.ElementForm = OpeningShape.Rectangle;
                        oElementPair.Dimentions = new DimensionsInfo(rectangularHeigth, rectangularWidth, wall_thikness);
                    }
                }
                else
                {
                    if (oElementPair.ElementForm == OpeningShape.Rectangle)
                        oElementPair.ElementForm = OpeningShape.Round;
                    oElementPair.Dimentions = new DimensionsInfo(outerRoundDiameter, 0, 0);
                }
            }
        }

        /// <summary>
        /// Tests how the stored location line meets the host and sets excludeReason whenever it
        /// rejects the pair. The checks run in this order: horizontal host with a non-vertical
        /// line, face wall, line collinear with the host's location curve, category-specific
        /// intersection tests, then a curved-face test for non-column hosts. An exception during
        /// the category tests returns the current result and keeps the pair.
        /// </summary>
        private bool CheckIntersections(ref ElementPair oElementPair, ref Common.Openings.GlobalParametersOpenings.ExcludeReason excludeReason)
        {
            bool res = true;

            List<Face> faces = null;
            var p0 = oElementPair.CuttingElement.LocationLine.P0.XYZ;
            var p1 = oElementPair.CuttingElement.LocationLine.P1.XYZ;
            var line = LineUtils.NewLine(p0, p1);
            var host = DocManager.GetHost(oElementPair);
            bool byIntersectionOnly = true;
            if (host != null)
            {
                // Hosts of a horizontal category accept only vertical lines, so a sloped line is
                // excluded here before any geometry work.
                if (ElementChecker.IsHostHorizontalCategory(host) && !VectorUtils.IsVertical(VectorUtils.GetVectorOfCurve(line)))
                {
                    excludeReason = Common.Openings.GlobalParametersOpenings.ExcludeReason.IntersectingHorizontalHostNotVertical;
                    return false;
                }
                // Collinearity is computed before the FaceWall test but acted on after it, so a
                // face wall reports HostIsFaceWall even when the line is also parallel.
                res = !CurveUtils.IsCollinearCurves(line, LocationUtils.GetLocationCurveCurve(host));

                if (host is FaceWall)
                {
                    excludeReason = Common.Openings.GlobalParametersOpenings.ExcludeReason.HostIsFaceWall;
                    return false;
                }
                if (!res)
                {
                    excludeReason = Common.Openings.GlobalParametersOpenings.ExcludeReason.ParallelToLocationLine;
                    return false;
                }

                bool intersectionsMethodUsed = false;
                var pts = FindIntersection.FindIntersectionsMethod(line, host, ref faces, DocManager.UiApp);

                if (!GlobalParametersOpenings.predefinedColumnCategoriesToCut().Contains(host.Category.Id.IntegerValue))
                {
                    // For non-column hosts, a single intersection point means the line ends inside
                    // the host. The line is then lengthened by 100 at each end and intersected
                    // again; if that gives two points, the stored line is extended at each end by
                    // their distance plus 2. Example: points 0.8 apart give newLen 2.8 for both
                    // ends, and FullIntersect is set false.
                    if (pts != null && pts.Count == 1)
                    {
                        if (byIntersectionOnly)
                        {
                            LineUtils.LengthenLine(ref p0, ref p1, 100, 100);
                            line = LineUtils.NewLine(p0, p1);
                            pts = FindIntersection.FindIntersectionsMethod(line, host, ref faces, DocManager.UiApp);

                            if (pts != null && pts.Count == 2)
                            {
                                XYZ p_0 = pts[0];
                                XYZ p_1 = pts[1];

                                double newLen = p_0.DistanceTo(p_1) + 2;

                                p0 = oElementPair.CuttingElement.LocationLine.P0.XYZ;
                                p1 = oElementPair.CuttingElement.LocationLine.P1.XYZ;
                                LineUtils.LengthenLine(ref p0, ref p1, newLen, newLen);
                                oElementPair.CuttingElement.LocationLine.P0 = new XYZPoint(p0);
                                oElementPair.CuttingElement.LocationLine.P1 = new XYZPoint(p1);
                                oElementPair.FullIntersect = false;
                            }
                        }
                        else
                            return false;
                    }
                }

                try
                {
                    // p0 and p1 here are one of three things: the stored endpoints, the endpoints
                    // extended by newLen, or the copies extended by 100 when the retry did not
                    // find two points.
                    XYZ p_0 = oElementPair.CuttingElement.LocationLine.P0.XYZ;
                    XYZ p_1 = oElementPair.CuttingElement.LocationLine.P1.XYZ;
                    Line locationLine = LineUtils.NewLine(p0, p1);

                    // Column-category hosts use their outer intersection data instead. Two points
                    // with two faces pass unless one of the faces is not planar; any other result
                    // excludes the pair with IntersectionNotFoundForLocationLine.
                    if (GlobalParametersOpenings.predefinedColumnCategoriesToCut().Contains(host.Category.Id.IntegerValue))
                    {
                        if (CommonForPROandSimple.CheckLocationLineColinearityWithBeamLocationLine(locationLine, host))
                        {
                            excludeReason = Common.Openings.GlobalParametersOpenings.ExcludeReason.ParallelToLocationLine;
                            return false;
                        }

                        List<XYZ> intersectionPoints = new List<XYZ>();
                        List<Tuple<Face, Transform>> faces_trans = new List<Tuple<Face, Transform>>();

                        CommonForPROandSimple.GetOuterIntersectionDataFromBeam(DocManager.UiApp, host, locationLine, ref intersectionPoints, ref faces_trans);

                        if (intersectionPoints != null && intersectionPoints.Count == 2 && faces_trans != null && faces_trans.Count == 2)
                        {
                            foreach (var item in faces_trans)
                            {
                                if (item.Item1 != null && !(item.Item1 is PlanarFace))
                                {
                                    excludeReason = Common.Openings.GlobalParametersOpenings.ExcludeReason.IntersectingCylindrical;
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            if (!intersectionsMethodUsed)
                            {
                                excludeReason = Common.Openings.GlobalParametersOpenings.ExcludeReason.IntersectionNotFoundForLocationLine;
                                return false;
                            }
                            return res;
                        }
                    }

                    // Walls are tested for collinearity again, with the current line, which may be
                    // the copy lengthened by 100.
                    if (host is Wall)
                    {
                        res = !CurveUtils.IsCollinearCurves(line, LocationUtils.GetLocationCurveCurve(host));

                        if (!res)
                        {
                            excludeReason = Common.Openings.GlobalParametersOpenings.ExcludeReason.ParallelToLocationLine;
                            return false;
                        }

                        List<XYZ> ptis = FindIntersection.FindIntersectionsMethod(line, host, ref faces, DocManager.UiApp);

                        // Outside LIGHT mode, a wall that yields no or one intersection point gets
                        // a second attempt through FindOpeningInsertionData, which may fill ptis.
                        if (!GlobalParametersOpenings.LIGHT)
                        {
                            if (ptis == null || ptis != null && (ptis.Count == 0 || ptis.Count == 1))
                            {
                                CommonForPROandSimple.FindOpeningInsertionData(host, ref faces, LineUtils.NewLine(p0, p1), ref ptis);
                            }
                        }

                        if (ptis != null && ptis.Count == 2)
                        {
                            Wall wall = host as Wall;
                            double offset = 0;
                            foreach (CompoundStructureLayer layer in wall.WallType.GetCompoundStructure()?.GetLayers() ?? new List<CompoundStructureLayer>())
                            {
                                if (layer != null)
                                    offset += layer.Width;
                            }
                            var xy_0 = new XYZ(ptis[0].X, ptis[0].Y, 0);
                            var xy_1 = new XYZ(ptis[1].X, ptis[1].Y, 0);
                            var dist_xy = xy_0.DistanceTo(xy_1);

                            var xy_val = new XYZ(0, 0, ptis[0].Z);
                            var xy_val_1 = new XYZ(0, 0, ptis[1].Z);
                            var dist_val = xy_val.DistanceTo(xy_val_1);

                            if (dist_xy - offset > 0.01)
                            {
                                var adjusted_value = Math.Sqrt(Math.Pow(dist_xy, 2) - Math.Pow(offset, 2));
                            }
                        }
                        else
                        {
                            // When two points were not found, the collinearity test is repeated,
                            // and only that test can exclude the pair here.
                            res = !CurveUtils.IsCollinearCurves(line, LocationUtils.GetLocationCurveCurve(host));

                            if (!res)
                            {
                                excludeReason = Common.Openings.GlobalParametersOpenings.ExcludeReason.ParallelToLocationLine;
                                return false;
                            }
                        }
                    }
                }
                catch
                {
                    return res;
                }

                try
                {
                    // Faces gathered by the intersection calls are checked last; any non-planar
                    // face excludes a non-column host as IntersectingRuledFace. Columns already
                    // had their own face test above.
                    if (!GlobalParametersOpenings.predefinedColumnCategoriesToCut().Contains(host.Category.Id.IntegerValue))
                    {
                        if (faces != null && faces.Count > 0 && faces.Any(x => !(x is PlanarFace)))
                        {
                            excludeReason = Common.Openings.GlobalParametersOpenings.ExcludeReason.IntersectingRuledFace;
                            return false;
                        }
                    }
                }
                catch { }

                return res;
            }
            else
            {
                // This branch is reached only without a host. The reason is set, but res keeps its
                // initial value true, which is then returned.
                excludeReason = Common.Openings.GlobalParametersOpenings.ExcludeReason.NotSupportedHost;
            }
            return res;
        }

        /// <summary>
        /// Removes repeated pairs and pairs on unsupported hosts in two passes. The first pass
        /// keeps the first pair for each combination of cutting id and host id, so (7, 100), (7,
        /// 101), (7, 100) lose only the third. The second pass removes pairs whose host is in the
        /// structural foundation category but is not a Floor; hosts of other categories, or hosts
        /// that cannot be read, are kept.
        /// </summary>
        public void CleanCutElementsFromDublicatesAndNotSupportedElements(List<ElementPair> elementPairsForCheck, ref bool notSupportedHostElements)
        {
            // Maps each cutting element id to the host ids already seen with it.
            Dictionary<int, List<int>> checkDictionary = new Dictionary<int, List<int>>();
            List<ElementPair> elementPairsForDelete = new List<ElementPair>();

            foreach (var item in elementPairsForCheck)
            {
                if (!checkDictionary.ContainsKey(item.CuttingElement.Id))
                {
                    checkDictionary.Add(item.CuttingElement.Id, new List<int> { item.HostElement.Id });
                }
                else
                {
                    bool itemNotFoundInDictionary = true;
                    foreach (var elementId in checkDictionary[item.CuttingElement.Id])
                    {
                        if (elementId == item.HostElement.Id)
                        {
                            elementPairsForDelete.Add(item);
                            itemNotFoundInDictionary = false;
                            break;
                        }
                    }

                    if (itemNotFoundInDictionary)
                        checkDictionary[item.CuttingElement.Id].Add(item.HostElement.Id);
                }
            }

            RemoveElements(elementPairsForCheck, elementPairsForDelete);

            elementPairsForDelete = new List<ElementPair>();
            foreach (var item in elementPairsForCheck)
            {
                var host = DocManager.GetHost(item);
                try
                {
                    if (host != null)
                    {
                        if ((host.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Walls ||
                            host.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Floors ||
                            host.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Ceilings ||
                            host.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Roofs
                            || host.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFoundation
                            )
                        )
                        {
                            if (host.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFoundation && !(host is Floor))
                            {
                                elementPairsForDelete.Add(item);
                            }
                            continue;
                        }
                    }
                }
                catch { }
            }
            // The flag is set only when every remaining pair is being removed, for example four
            // pairs all on such foundations. A partial removal leaves the caller's value as it
            // was.
            if (elementPairsForDelete.Count != 0 && elementPairsForCheck.Count != 0 && elementPairsForDelete.Count == elementPairsForCheck.Count)
            {
                notSupportedHostElements = true;
            }

            RemoveElements(elementPairsForCheck, elementPairsForDelete);
        }
        /// <summary>
        /// Builds the elements to insert from ReadPairs: for each pair whose host element resolves,
        /// a cutting entry followed by a host entry, both linked back to the pair through
        /// AdditionalData. Pairs without a resolved host are skipped. Any exception ends the loop
        /// and returns the entries built so far.
        /// </summary>
        public List<ElementInfoCS> AnalyzeReadPairsFromXML(ref List<ParameterInfo> exportedParameters)
        {
            var allElementsToInsert = new List<ElementInfoCS>();

            try
            {
                if (!CollectionUtils.IsNullOrEmpty(ReadPairs))
                {
                    CollectElementsForElementPairs(ReadPairs);

                    foreach (var elementPair in ReadPairs)
                    {
                        if (elementPair.HostElement != null && elementPair.HostElement.oElement != null)
                        {
                            var hostInfo = new ElementInfoCS(elementPair.HostElement.oElement);
                            hostInfo.AdditionalData = elementPair;
                            hostInfo.AdditionalElement = elementPair.HostElement;

                            // A cutting element that is not in the model gets an empty entry
                            // filled from the stored bid grouping parameters. Its export
                            // parameters are merged into exportedParameters, skipping any already
                            // present by IsEqual; a null exportedParameters then throws and ends
                            // the loop through the outer catch.
                            var cuttingInfo = (elementPair.CuttingElement.oElement == null) ? new ElementInfoCS()  : new ElementInfoCS(elementPair.CuttingElement.oElement);

                            if (elementPair.CuttingElement.oElement == null)
                            {
                                elementPair.CuttingElement.AssignBidGroupingParametersForElementInfoCS(cuttingInfo);
                                if (!CollectionUtils.IsNullOrEmpty(elementPair.CuttingElement.ExportParameters))
                                {
                                    foreach (var exportedPI in elementPair.CuttingElement.ExportParameters)
                                    {
                                        if (!exportedParameters.Any(pI => pI.IsEqual(exportedPI)))
                                            exportedParameters.Add(exportedPI);
                                    }
                                }

                            }

                            // Each of the three parameter descriptions is checked on its own, and
                            // a path is replaced only when the named file does not exist.
                            if (elementPair.MarkingParameter != null && !InputOutputUtilities.FileExists(elementPair.MarkingParameter.SharedParametersFilePath))
                            {
                                // Assign proper shared parameter file that should exist
                                elementPair.MarkingParameter.SharedParametersFilePath = ApplicationData.GetFileName(GlobalParametersOpenings.File_T4R_Cut_Opening_SharedParameters, ApplicationData.FileExistsAction.None);
                            }
                            if (elementPair.ElevationParameter != null && !InputOutputUtilities.FileExists(elementPair.ElevationParameter.SharedParametersFilePath))
                            {
                                // Assign proper shared parameter file that should exist
                                elementPair.ElevationParameter.SharedParametersFilePath = ApplicationData.GetFileName(GlobalParametersOpenings.File_T4R_Cut_Opening_SharedParameters, ApplicationData.FileExistsAction.None);
                            }
                            if (elementPair.ShapeParameter != null && !InputOutputUtilities.FileExists(elementPair.ShapeParameter.SharedParametersFilePath))
                            {
                                // Assign proper shared parameter file that should exist
                                elementPair.ShapeParameter.SharedParametersFilePath = ApplicationData.GetFileName(GlobalParametersOpenings.File_T4R_Cut_Opening_SharedParameters, ApplicationData.FileExistsAction.None);
                            }

                            cuttingInfo.AdditionalData = elementPair;
                            cuttingInfo.AdditionalElement = elementPair.CuttingElement;

                            // The list alternates cutting and host entries, two for each accepted
                            // pair.
                            allElementsToInsert.Add(cuttingInfo);
                            allElementsToInsert.Add(hostInfo);
                        }
                    }
                }
            }
            catch { }

            return allElementsToInsert;
        }

        /// <summary>
        /// Attaches model elements to the pairs through DocManager. Any exception is swallowed, and
        /// the caller goes on with whatever elements were attached.
        /// </summary>
        public void CollectElementsForElementPairs(List<ElementPair> elementPairs)
        {
            try
            {
                DocManager.CollectElementsForOpeningElementPairs(elementPairs);
            }
            catch { }
        }

        /// <summary>
        /// Lets each pair compare itself with the model through FindChanges; the revision flag is
        /// passed on unchanged.
        /// </summary>
        public void DefineElementChanges(List<ElementPair> elementPairs, bool revision = false)
        {
            if (!CollectionUtils.IsNullOrEmpty(elementPairs))
                elementPairs.ForEach(x => x.FindChanges(DocManager, revision));
        }
        /// <summary>
        /// Works on a local copy because a property cannot be passed by ref, and assigns the
        /// updated list back. An exception skips that assignment and is swallowed.
        /// </summary>
        public void UpdateInsertedElementPairs(List<ElementPair> updatedPairs)
        {
            try
            {
                var tempInsertedPairs = InsertedPairs;
                ElementPairCollection.UpdateElementPairEntries(updatedPairs, ref tempInsertedPairs);
                InsertedPairs = tempInsertedPairs;
            }
            catch { }
        }

        /// <summary>
        /// Asks the user to pick a family symbol of the Windows category through a category browser
        /// and returns the choice as the selection routine gives it, or null on an exception.
        /// </summary>
        public static FamilySymbol PromptToSelectFamilySymbolForStructuralOpening(UIApplication uiApp)
        {
            try
            {
                CategoryBrowserController controller = new CategoryBrowserController();
                var symbols = FamilySymbolSelectionUtils.PromptUserToSelectFamilySymbolOpening(uiApp, BuiltInCategory.OST_Windows, Localization.GetString("globalCaptionSelectOpeningType"), controller);

                return symbols;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Structural counterpart of ExtractExistingPairsFromDocument: stored pairs whose window or
        /// door no longer resolves are dropped, and the stored data is rewritten when any were
        /// dropped. It returns the list, which may be null, and does not set InsertedPairs.
        /// </summary>
        public List<ElementPair> ExtractExistingStructuralPairsFromDocument()
        {
            var existingOpenings = StructuralElementPairCollection.ReadElementPairCollectionForDocument(_docManager.CurrentProjectDocument);

            if (!CollectionUtils.IsNullOrEmpty(existingOpenings))
            {
                var count = existingOpenings.RemoveAll(x => DocManager.GetWindowDoor(x) == null);

                if (count > 0)
                {
                    TaskExecutor.ExecuteTaskModalOrModless(() => UpdateStructuralOpeningPersistance(existingOpenings), ModelessDomainName);
                }
            }
            return existingOpenings;
        }

        /// <summary>
        /// Same transaction pattern as UpdateOpeningPersistance, writing the structural collection
        /// instead; exceptions are swallowed.
        /// </summary>
        public void UpdateStructuralOpeningPersistance(List<ElementPair> pairs)
        {
            try
            {
                DocManager.StartTransaction(Localization.GetString("messageUpdatingCutOpeningData"));

                StructuralElementPairCollection.SaveElementPairs(DocManager.CurrentProjectDocument, pairs);

                DocManager.CommitTransaction();
            }
            catch
            { }
        }
        /// <summary>
        /// Builds the full structural pair list: stored pairs with their elements attached, plus
        /// new pairs for windows and doors in all documents that no stored pair covers.
        /// InsertedPairs is replaced, and true returned, only when the list is not empty. An
        /// exception anywhere returns false and leaves InsertedPairs unchanged.
        /// </summary>
        public bool ExtractStructuralPairs()
        {
            try
            {
                var existing = ExtractExistingStructuralPairsFromDocument();

                if (CollectionUtils.IsNullOrEmptyIList(existing))
                {
                    // A null result becomes an empty list, so new pairs can be appended to it.
                    existing = new List<ElementPair>();
                }
                if (!CollectionUtils.IsNullOrEmptyIList(existing))
                {
                    _docManager.CollectElementsForStructuralOpeningElementPairs(existing);
                }

                var doorsWindows = CutDocumentManager.GetAllProjectNotNestedWindowsAndDoors(_docManager.AllDocumentsInfo);
                if (!CollectionUtils.IsNullOrEmptyIList(doorsWindows))
                {
                    if (!CollectionUtils.IsNullOrEmptyIList(doorsWindows) && !CollectionUtils.IsNullOrEmptyIList(existing))
                    {
                        // Skipped when nothing is stored; FilterOutExistingOpeningInfo would
                        // return its input unchanged in that case anyway.
                        doorsWindows = FilterOutExistingOpeningInfo(doorsWindows, existing);
                    }
                    if (!CollectionUtils.IsNullOrEmptyIList(doorsWindows))
                    {
                        var newPairs = ExtractNonExistingStructuralOpeningPairs(doorsWindows);
                        if (!CollectionUtils.IsNullOrEmptyIList(newPairs))
                        {
                            existing.AddRange(newPairs);
                        }
                    }
                }

                if (!CollectionUtils.IsNullOrEmptyIList(existing))
                {
                    InsertedPairs = existing;
                    return true;
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Creates one pair for each wall that FindValidWallsForCuttingWindow returns for a window
        /// or door, so a window found in two walls yields two pairs. Items without an element,
        /// without document info, or without valid built-in width and height parameters are
        /// skipped. Pairs from a linked document record the link instance's UniqueId. A failure for
        /// one item is written to the debug output, and the loop moves on to the next item.
        /// </summary>
        public List<ElementPair> ExtractNonExistingStructuralOpeningPairs(List<ElementAndDocumentInformation> doorsWindows)
        {
            var newPairs = new List<ElementPair>();

            if (!CollectionUtils.IsNullOrEmptyIList(doorsWindows))
            {
                foreach (var item in doorsWindows)
                {
                    try
                    {
                        if (item != null && item.oElement != null && item.DocInfo != null && CommonOpening.HasValidBuiltinWidthAndHeigthParameters(item.oElement))
                        {
                            var potentialWalls = FindValidWallsForCuttingWindow(_docManager.CurrentProjectDocument, item.oElement, item.DocInfo.instance);
                            if (!CollectionUtils.IsNullOrEmptyIList(potentialWalls))
                            {
                                foreach (var wall in potentialWalls)
                                {
                                    try
                                    {
                                        var newPair = new ElementPair(item.oElement, wall.Element);
                                        
                                        if (item.DocInfo.instance != null)
                                        {
                                            newPair.CuttingElement.LinkedDocInstancesGUID = item.DocInfo.instance.UniqueId;
                                        }
                                        newPairs.Add(newPair);
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        DebugUtils.WriteLine(exc);
                    }
                }
            }
            return newPairs;
        }

        /// <summary>
        /// Finds walls in the current document that the window or door can cut. Its bounding box is
        /// moved into project coordinates, widened for windows, and used to collect walls, which
        /// are then filtered for validity and for an existing good opening. Each accepted wall is
        /// returned with the window's location point projected onto the wall's location curve, plus
        /// the point itself. Any exception ends the search and returns the walls found so far.
        /// </summary>
        public static List<PointAndElement> FindValidWallsForCuttingWindow(Document currentDocument, Element cuttingWindow, Instance cuttingWindowDocInstance)
        {
            List<PointAndElement> potentialWallsResult = new List<PointAndElement>();
            try
            {
                if (currentDocument != null && cuttingWindow != null)
                {
                    var windowBBox = cuttingWindow.get_BoundingBox(null);
                    if (windowBBox != null)
                    {
                        var locationPoint = LocationUtils.GetLocationPointPoint(cuttingWindow);
                        if (locationPoint != null)
                        {
                            Transform transformByLink = null;
                            if (cuttingWindowDocInstance != null)
                            {
                                transformByLink = cuttingWindowDocInstance.GetTransform();
                            }

                            // The link transform carries a linked window's points into project
                            // coordinates, so every later test works in the current document's
                            // frame.
                            XYZ lp = transformByLink != null ? transformByLink.OfPoint(locationPoint) : locationPoint;
                            XYZ mn = transformByLink != null ? transformByLink.OfPoint(windowBBox.Min) : windowBBox.Min;
                            XYZ mx = transformByLink != null ? transformByLink.OfPoint(windowBBox.Max) : windowBBox.Max;
                            // A rotated link can swap coordinates between the transformed corners,
                            // so min and max are reordered before the outline is built.
                            BoundingBoxUtils.FixBBoxMinMax(ref mn, ref mx);

                            XYZ facingOR = null;
                            if (cuttingWindow is FamilyInstance)
                            {
                                facingOR = (cuttingWindow as FamilyInstance).FacingOrientation;
                            }

                            Outline outline = new Outline(mn, mx);
                            // Doors keep the plain box; other elements with a facing orientation
                            // have it expanded toward the negated facing direction.
                            if (cuttingWindow.Category.Id.IntegerValue != (int)BuiltInCategory.OST_Doors && facingOR != null)
                            {
                                BoundingBoxUtils.ExpandBBoxTwoTimes(ref outline, facingOR.Negate(), cuttingWindowDocInstance);
                            }

                            BoundingBoxIntersectsFilter bboxFilter = new BoundingBoxIntersectsFilter(outline);

                            FilteredElementCollector collector = new FilteredElementCollector(currentDocument);
                            List<Wall> potentialWalls = collector.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().WherePasses(bboxFilter).Cast<Wall>().ToList();

                            if (!CollectionUtils.IsNullOrEmptyIList(potentialWalls))
                            {
                                // Local and linked windows use different validity filters, and
                                // only the linked filter receives the link instance.
                                if (transformByLink == null)
                                {
                                    potentialWalls = CommonOpening.GetValidWallsForLocalWindow(potentialWalls, cuttingWindow);
                                }
                                else
                                {
                                    potentialWalls = CommonOpening.GetValidWallsForLinkedWindow(potentialWalls, cuttingWindowDocInstance, cuttingWindow);
                                }

                                if (!CollectionUtils.IsNullOrEmpty<Wall>(potentialWalls))
                                {
                                    FilteredElementCollector finderDoor = new FilteredElementCollector(currentDocument);
                                    // Windows in the same box, taken from the current document
                                    // only, are passed to CheckIfExistsGoodOpening to see whether
                                    // a wall already has an opening there.
                                    IList<Element> windowDoors = finderDoor.OfCategory(BuiltInCategory.OST_Windows).WherePasses(bboxFilter).ToList();

                                    XYZ cw_center = null;
                                    Line cw_line = null;

                                    // Only local windows get a facing line through their box
                                    // center, and a wall that line does not intersect is skipped.
                                    // Linked windows skip this test because cw_center stays null.
                                    if (transformByLink == null)
                                    {
                                        cw_center = BoundingBoxUtils.GetBoundingBoxMidPoint(windowBBox);
                                        cw_line = LineUtils.NewLineUnbound(cw_center, (cuttingWindow as FamilyInstance).FacingOrientation);
                                    }

                                    foreach (Wall wall in potentialWalls)
                                    {

                                        if (CommonOpening.IsWallValid(wall))
                                        {

                                            if (cw_center != null)
                                            {
                                                var pts = IntersectionUtils.FindIntersectionsMethod(cw_line, wall);
                                                if (pts.Count == 0)
                                                {
                                                    continue;
                                                }
                                            }

                                            if (!CommonOpening.CheckIfExistsGoodOpening(cuttingWindow, wall, windowDoors))
                                            {
                                                LocationCurve lc = LocationUtils.GetLocationCurve(wall);
                                                if (lc != null)
                                                {
                                                    // Projecting the window point onto the wall's
                                                    // location curve gives the point stored with the
                                                    // wall. Walls without a location curve or without a
                                                    // projection result are left out.
                                                    IntersectionResult inter = lc.Curve.Project(lp);
                                                    if (inter != null && inter.XYZPoint != null)
                                                    {
                                                        potentialWallsResult.Add(new PointAndElement(inter.XYZPoint, wall, lp));
                                                    }

                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch { }
            return potentialWallsResult;
        }
        /// <summary>
        /// Returns the windows and doors not yet represented in existing. A local element matches
        /// when a pair's cutting GUID equals its UniqueId. A linked element must also match the
        /// link instance GUID, compared case-insensitively. Elements of other categories
        /// are dropped. When existing is empty, the input list itself is returned.
        /// </summary>
        public static List<ElementAndDocumentInformation> FilterOutExistingOpeningInfo(List<ElementAndDocumentInformation> localFileWindowsDoors, List<ElementPair> existing)
        {
            List<ElementAndDocumentInformation> remaining = new List<ElementAndDocumentInformation>();

            if (CollectionUtils.IsNullOrEmptyIList(existing))
            {
                return localFileWindowsDoors;
            }
            foreach (var el in localFileWindowsDoors)
            {
                if (el != null && el.oElement != null && el.oElement.Category != null)
                {
                    if (el.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows || el.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                    {
                        if (!CollectionUtils.IsNullOrEmptyIList(existing))
                        {
                            if (el.DocInfo.instance == null)
                            {
                                if (!existing.Any(x => x.CuttingElement.GUID == el.oElement.UniqueId))
                                {
                                    remaining.Add(el);
                                }
                            }
                            else
                            {
                                if (!existing.Any(x => x.CuttingElement.GUID == el.oElement.UniqueId && x.CuttingElement.LinkedDocInstancesGUID.ToLower() == el.DocInfo.instance.UniqueId.ToLower()))
                                {
                                    remaining.Add(el);
                                }
                            }
                        }
                        else
                        {
                            remaining.Add(el);
                        }
                    }
                }
            }
            return remaining;

        }

        /// <summary>
        /// Structural counterpart of DefineElementChanges: each pair compares itself with the model
        /// through FindStructuralChanges.
        /// </summary>
        public void DefineStructuralOpeningsElementChanges(List<ElementPair> elementPairs)
        {
            if (!CollectionUtils.IsNullOrEmpty(elementPairs))
                elementPairs.ForEach(x => x.FindStructuralChanges(DocManager));
        }
        #endregion
    }
}
