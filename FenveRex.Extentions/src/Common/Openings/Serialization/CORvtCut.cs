/*
 * Keeps a list of ElementPair records, each with a cutting element (such as a pipe, duct or cable
 * tray) and the host it passes through, and prepares them for opening placement in Revit. Lookup
 * and add methods pick pairs by category, host and element ids or by pair GUID, overwrite offset,
 * insulation and form on them, and append them to another instance's list. GetModelData and
 * GetModelDataForElements resolve each pair's element through CutDocumentsManager, move its
 * location line into the host's frame, test it against the host in CheckIntersections, then fill
 * dimensions and form; rejected pairs are removed from Elements. Filters drop pairs by category,
 * link status or host type name, and GetCurentCutOuts, SetCutOuts and CheckOpeninhsOnClose read
 * and write the stored opening collection, with check4Delete choosing between an in-memory working
 * copy and the stored schema. CutDocumentsManager must be assigned before any model method runs,
 * since it is used without null checks.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Serialization;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using FenveRex.Extentions.Common.Openings;
using FenveRex.Extentions.MEP.Common;
using FenveRex.Extentions.CutOpening;

using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
#endregion
using FenveRex.Extentions.CutOpening.PersistenceData;
using NordeMex.ElementUtils.StorageClasses;

namespace FenveRex.Extentions.Common.Openings.Serialization
{
    public class CORvtCut
    {
        #region Properties
        /// <summary>
        /// Every public field from here down to Elements carries XmlIgnore, so Elements is the only
        /// member written out when an instance is XML-serialized; the rest is runtime state rebuilt
        /// after loading.
        /// </summary>
        [XmlIgnore]
        public bool isLinkedInverseDoc = false;

        /// <summary>
        /// Replaced by a new empty list at the start of GetModelData and GetModelDataForElements.
        /// It collects pairs whose cutting element could be found neither by GetPipe nor by IFC
        /// GUID; those pairs are not removed from Elements, so callers read this list to see which
        /// entries have no model element.
        /// </summary>
        [XmlIgnore]
        public List<ElementPair> _itemsNotInModel;

        /// <summary>
        /// Resolves cutting elements, hosts, link instances, IFC elements and the Revit UI
        /// application for every model method here; it is dereferenced directly, so it must be set
        /// before GetModelData, the filters or the cut-out methods are called.
        /// </summary>
        [XmlIgnore]
        public CutOpeningDocumentManager CutDocumentsManager;

        /// <summary>
        /// Holds the collection most recently read by GetCurentCutOuts; each successful read
        /// overwrites it, while a failed read in the non-check4Delete branch leaves the earlier
        /// value in place.
        /// </summary>
        [XmlIgnore]
        public ElementPairCollection ProjectCutOuts;

        /// <summary>
        /// In-memory working copy of the stored openings used while check4Delete is set:
        /// GetCurentCutOuts hands it out instead of reading storage, and CheckOpeninhsOnClose
        /// merges it back into the stored collection by Id.
        /// </summary>
        [XmlIgnore]
        public ElementPairCollection check4DeletedCutOuts;

        /// <summary>
        /// When true, SetCutOuts writes nothing and GetCurentCutOuts serves check4DeletedCutOuts,
        /// so edits stay in memory until CheckOpeninhsOnClose saves them.
        /// </summary>
        [XmlIgnore]
        public bool check4Delete;

        /// <summary>
        /// Passed by reference into DeserializeSchemaLocalOrLinked so the read can record whether
        /// the data came from a linked project, and passed back into SerializeShemaLocalOrLinked so
        /// the save goes to the same place.
        /// </summary>
        [XmlIgnore]
        public bool check4DeleteIsLinkedProjectInfo;

        /// <summary>
        /// The working set of pairs; most methods below iterate it with foreach and collect
        /// removals in a separate list first, because changing a List while enumerating it throws
        /// InvalidOperationException.
        /// </summary>
        public List<ElementPair> Elements;

        /// <summary>
        /// Built-in parameter ids written as raw numbers; FillDimmensionsAndElementForm and
        /// AddData4LocationCurveHermiteSpline read them as nullable doubles when the diameter
        /// lookups return nothing, and the two cable tray ids are tried only for CableTray
        /// elements.
        /// </summary>
        private const BuiltInParameter OuterSizeParameter = (BuiltInParameter)(-1114102);
        private const BuiltInParameter InnerSizeParameter = (BuiltInParameter)(-1114101);
        private const BuiltInParameter ThicknessParameter = (BuiltInParameter)(-1114118);
        private const BuiltInParameter CableTrayOuterSizeParameter = (BuiltInParameter)(-1140121);
        private const BuiltInParameter CableTrayInnerSizeParameter = (BuiltInParameter)(-1140122);
        #endregion

        #region Methods
        /// <summary>
        /// Returns a new list, empty when Elements is null, of pairs whose cutting element category
        /// id equals categoryId. List.Contains skips a pair already taken, so a pair entered twice
        /// in Elements appears once, judged by ElementPair's equality.
        /// </summary>
        public List<ElementPair> GetByMainCategoryId(int categoryId)
        {
            List<ElementPair> elements = new List<ElementPair>();
            if (Elements != null)
            {
                foreach (ElementPair pelreLiaElementPair in Elements)
                {
                    if (pelreLiaElementPair.CuttingElement.Category.Id == categoryId)
                    {
                        if (!elements.Contains(pelreLiaElementPair))
                            elements.Add(pelreLiaElementPair);
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// Same category match as the overload above, narrowed further by an exact, case-sensitive
        /// match on CutCategoryName. There is no duplicate check here, so a pair present twice in
        /// Elements is returned twice.
        /// </summary>
        public List<ElementPair> GetByMainCategoryId(int categoryId, string cutCategoryName)
        {
            List<ElementPair> elements = new List<ElementPair>();
            if (Elements != null)
            {
                foreach (ElementPair pelreLiaElementPair in Elements)
                {
                    if (pelreLiaElementPair.CuttingElement.Category.Id == categoryId && pelreLiaElementPair.CuttingElement.CutCategoryName == cutCategoryName)
                    {
                        elements.Add(pelreLiaElementPair);
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// A pair is returned only when all four tests hold: cutting category id, cut category
        /// name, host element id equal to cutObejectId, and cutting element id equal to elementID.
        /// The result is always a new list, empty when Elements is null or nothing matches.
        /// </summary>
        public List<ElementPair> GetByMainCategoryIdNew(int categoryId, string cutCategoryName, int cutObejectId, int elementID)
        {
            List<ElementPair> elements = new List<ElementPair>();
            if (Elements != null)
            {
                foreach (ElementPair pelreLiaElementPair in Elements)
                {
                    if (pelreLiaElementPair.CuttingElement.Category.Id == categoryId && pelreLiaElementPair.CuttingElement.CutCategoryName == cutCategoryName && pelreLiaElementPair.HostElement.Id == cutObejectId && pelreLiaElementPair.CuttingElement.Id == elementID)
                    {
                        elements.Add(pelreLiaElementPair);
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// COR-954
        /// OBSOLETE! OBSOLETE! OBSOLETE! OBSOLETE! OBSOLETE! OBSOLETE! OBSOLETE! OBSOLETE! 
        /// </summary>
        public void AddReadElementsByMainCategoryId(ref CORvtCut cut, int categoryId, string cutCategoryName, double mainElementOffset, double insulationThickness, string insulationType, int objectID, int elementId, List<ParameterInfo> parameters,OpeningShape currentElementForm)
        {
            // The matched pairs are changed in place, so this instance's Elements sees the new
            // insulation, offset, parameters and form as well, and then the same pairs are
            // appended to cut.Elements, which must be non-null.
            List<ElementPair> elementPairsList = GetByMainCategoryIdNew(categoryId, cutCategoryName, objectID, elementId);

            if(elementPairsList != null)
            {
                foreach (ElementPair pelreLiaElementPair in elementPairsList)
                {
                    if(pelreLiaElementPair != null)
                    {
                        pelreLiaElementPair.CuttingElement.InsulationThickness = insulationThickness;
                        pelreLiaElementPair.CuttingElement.InsulationType = insulationType;
                        pelreLiaElementPair.CutOffset = mainElementOffset;
                        pelreLiaElementPair.CuttingElement.BidGroupingParameters = parameters;
                        pelreLiaElementPair.CurrentElementForm = currentElementForm;

                        // The loop walks the filtered copy rather than Elements, so passing this
                        // instance as cut does not break enumeration; it appends the matched pairs
                        // to Elements a second time.
                        cut.Elements.Add(pelreLiaElementPair);
                    }
                }
            }
        }

        /// <summary>
        /// COR-954
        /// </summary>
        public void AddElementsByMainCategoryIdNew(ref CORvtCut cut, int categoryId, string cutCategoryName, double mainElementOffset, double insulationThickness, string insulationType, int objectID, int elementId, OpeningShape currentElementForm)
        {
            // Same matching and in-place update as the method above, except BidGroupingParameters
            // is left untouched; an empty match adds nothing to cut.
            List<ElementPair> elementPairsList = GetByMainCategoryIdNew(categoryId, cutCategoryName, objectID, elementId);

            if (elementPairsList != null && elementPairsList.Count > 0)
            {
                foreach (ElementPair pelreLiaElementPair in elementPairsList)
                {
                    if(pelreLiaElementPair != null)
                    {
                        pelreLiaElementPair.CuttingElement.InsulationThickness = insulationThickness;
                        pelreLiaElementPair.CuttingElement.InsulationType = insulationType;
                        pelreLiaElementPair.CutOffset = mainElementOffset;
                        pelreLiaElementPair.CurrentElementForm = currentElementForm;

                        cut.Elements.Add(pelreLiaElementPair);
                    }
                }
            }
        }

        /// <summary>
        /// COR-954
        /// </summary>
        public void AddElementsByMainCategoryIdNew(ref CORvtCut cut, int categoryId, string cutCategoryName, double mainElementOffset, int objectID, int elementId, OpeningShape currentElementForm, double insullationThickness)
        {
            // Overload with a different argument order that sets only offset, current form and
            // insulation thickness; InsulationType and BidGroupingParameters keep their previous
            // values.
            List<ElementPair> elementPairsList = GetByMainCategoryIdNew(categoryId, cutCategoryName, objectID, elementId);

            if (elementPairsList != null && elementPairsList.Count > 0)
            {
                foreach (ElementPair pelreLiaElementPair in elementPairsList)
                {
                    if(pelreLiaElementPair != null)
                    {
                        pelreLiaElementPair.CutOffset = mainElementOffset;
                        pelreLiaElementPair.CurrentElementForm = currentElementForm;
                        pelreLiaElementPair.CuttingElement.InsulationThickness = insullationThickness;

                        cut.Elements.Add(pelreLiaElementPair);
                    }  
                }
            }
        }

        /// <summary>
        /// Removes from Elements every pair that matches elPair. When elPair has a GUID, a pair
        /// matches if its GUID is equal ignoring case or if ElementPair.IsEqual holds; a pair
        /// matching both is listed twice, and the second Remove simply finds nothing. When elPair
        /// has neither GUID nor uId, pairs match by cutting element Id. When elPair has no GUID but
        /// has a uId, nothing is removed.
        /// </summary>
        public void RemoveElementsByMainId(ElementPair elPair)
        {
            List<ElementPair> deleteList = new List<ElementPair>();
            if (Elements != null)
            {
                foreach (ElementPair pelreLiaElementPair in Elements)
                {
                    if (!String.IsNullOrWhiteSpace(elPair.CuttingElement.GUID))
                    {
                        if (!String.IsNullOrWhiteSpace(pelreLiaElementPair.CuttingElement.GUID))
                        {
                            // ToLower on both sides makes the GUID test case-insensitive, so
                            // "AB12" and "ab12" count as the same element.
                            if (pelreLiaElementPair.CuttingElement.GUID.ToLower() == (elPair.CuttingElement.GUID.ToLower()))
                            {
                                deleteList.Add(pelreLiaElementPair);
                            }
                        }

                        bool isInsertionPointEqual = ElementPair.IsEqual(pelreLiaElementPair, elPair);
                        if (isInsertionPointEqual)
                        {
                            deleteList.Add(pelreLiaElementPair);
                        }
                    }
                    else if (String.IsNullOrWhiteSpace(elPair.CuttingElement.uId))
                    {
                        if (pelreLiaElementPair.CuttingElement.Id == elPair.CuttingElement.Id)
                        {
                            deleteList.Add(pelreLiaElementPair);
                        }
                    }
                }

                // Removal happens after the scan; removing inside the foreach above would throw on
                // the next iteration.
                foreach (ElementPair pelreLiaElementPairDelete in deleteList)
                {
                    Elements.Remove(pelreLiaElementPairDelete);
                }
            }
        }

        /// <summary>
        /// COR-954
        /// OBSOLETE! OBSOLETE! OBSOLETE! OBSOLETE! OBSOLETE! OBSOLETE! OBSOLETE! OBSOLETE! 
        /// </summary>
        public void AddReadElementsByPseudoId(ref CORvtCut cut, string pseudoUID, List<ParameterInfo> parametersNew, double mainElementOffset, OpeningShape currentElementForm)
        {
            // Finds pairs by PairGuid, sets offset, current form and ExportParameters on them in
            // place, and appends them to cut.Elements, which must be non-null.
            List<ElementPair> elementPairsList = GetByPseudoID(pseudoUID);

            if (elementPairsList != null)
            {
                foreach (ElementPair pelreLiaElementPair in elementPairsList)
                {
                    if(pelreLiaElementPair != null)
                    {
                        pelreLiaElementPair.CutOffset = mainElementOffset;
                        pelreLiaElementPair.CurrentElementForm = currentElementForm;
                        pelreLiaElementPair.CuttingElement.ExportParameters = parametersNew;

                        cut.Elements.Add(pelreLiaElementPair);
                    }
                }
            }
        }

        /// <summary>
        /// Returns specific openings by PseudoUID
        /// </summary>
        /// <param name="pseudoUID">PseudoUID for Search PseudoUID - linked element identifier</param>
        private List<ElementPair> GetByPseudoID(string pseudoUID)
        {
            // PairGuid is compared with string ==, an exact and case-sensitive match, unlike the
            // lowered GUID test in RemoveElementsByMainId; a null Elements gives an empty list.
            List<ElementPair> elements = new List<ElementPair>();
            if (Elements != null)
            {
                foreach (ElementPair pelreLiaElementPair in Elements)
                {
                    if (pelreLiaElementPair.PairGuid == pseudoUID)
                    {
                        elements.Add(pelreLiaElementPair);
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// Resolves every pair against the model and keeps only pairs that can be placed.
        /// fromReadHTML loads the stored openings so pairs already placed survive failed face
        /// checks; check4Joined swaps a joined opening for its lowest-level openings;
        /// overideElementForm forces the form to be recomputed. Unsupported and IFC-identified
        /// elements and pairs rejected by CheckIntersections are removed from Elements at the end,
        /// while unresolved pairs stay and are listed in _itemsNotInModel.
        /// </summary>
        public void GetModelData(bool fromReadHTML = true, bool check4Joined = false, bool overideElementForm = false)
        {
            _itemsNotInModel = new List<ElementPair>();
            // Pairs whose element type is unsupported or that ElementChecker reports as an IFC
            // element; all are removed from Elements after the loop.
            List<ElementPair> outListIFCExcluded = new List<ElementPair>();
            // Pairs rejected by the intersection checks, plus null entries; removed from Elements
            // after the loop through RemoveElements.
            List<ElementPair> outListHasOpDone = new List<ElementPair>();

            // Loaded lazily, at most once per call, and only when GetPipe fails for a pair flagged
            // IsIFCElement, so runs without such pairs never collect the IFC elements.
            List<Autodesk.Revit.DB.Element> totalIfcElements = null;

            ElementPairCollection rvtOpenings = null;
            // Stored openings are read only for the read-from-file path; any exception leaves
            // rvtOpenings null, and CheckIntersections then finds no stored match, so wall pairs
            // without exactly two intersection faces are rejected.
            if (fromReadHTML)
            {
                try
                {
                    rvtOpenings = GetCurentCutOuts();
                }
                catch { }
            }

            #region Get ModelData
            // Elements must be non-null here. Removals are gathered into the two lists and applied
            // after the loop, because the list cannot change while it is enumerated.
            foreach (ElementPair elementPair in Elements)
            {
                bool hasOpDone = true;

                if (elementPair != null)
                {
                    List<ElementPair> elPairList = new List<ElementPair>();
                    elPairList.Add(elementPair);

                    // A joined opening is replaced by its lowest-level openings, which are then
                    // processed one by one; when that list is empty the original pair is processed
                    // instead.
                    if (check4Joined)
                    {
                        if (ElementPair.IsOpeningJoined(elementPair))
                        {
                            List<ElementPair> tmpElPairList = ElementPair.GetLowestLevelOpenings(elementPair);

                            if (tmpElPairList.Count > 0) //Count == 0 - opening is not in position on not main because it is subopening joined inside main!
                            {
                                elPairList = tmpElPairList;
                            }
                        }
                    }
                    // RemoveElements later calls List.Remove for these pairs; a sub-opening that
                    // is not itself in Elements is ignored by Remove, which just returns false.
                    foreach (ElementPair joinedElementPair in elPairList)
                    {
                        #region  added_user_opening
                        ElementPair elPair = joinedElementPair;
                        // GetPipe is the normal lookup; the IFC GUID search below is only a
                        // fallback when it returns null.
                        Autodesk.Revit.DB.Element element = CutDocumentsManager.GetPipe(elPair);

                        if (element == null)
                        {
                            if (elPair.CuttingElement.IsIFCElement)
                            {
                                if (totalIfcElements == null)
                                {
                                    totalIfcElements = CutDocumentsManager.GetIfcElements();
                                }

                                try
                                {
                                    // First throws when no element carries the same IFC_GUID
                                    // parameter value; the empty catch turns that into element
                                    // staying null, so the pair goes to _itemsNotInModel.
                                    element = totalIfcElements.First(x => ParameterUtils.GetParameterValueString(x, BuiltInParameter.IFC_GUID) == elPair.CuttingElement.IFC_GUID);
                                }
                                catch { }
                            }
                        }

                        // Unresolved pairs are only recorded, not removed, so they remain in
                        // Elements for the caller to report.
                        if (element == null)
                        {
                            _itemsNotInModel.Add(elPair);
                        }
                        else
                        {
                            bool supported = ElementChecker.IsTypeSupported(element);
                            if (!supported)
                            {
                                outListIFCExcluded.Add(elPair);
                            }
                            else
                            {
                                // The resolved element and its UniqueId are cached on the pair
                                // before the IFC test, so even pairs about to be excluded carry
                                // them; GetModelDataForElements sets oElement only after that
                                // test.
                                elPair.CuttingElement.oElement = element;
                                elPair.CuttingElement.uId = element.UniqueId;
                                bool isIfcElement = false;
                                if (ElementChecker.IsElementIFCElement(element, elPair))
                                    isIfcElement = true;
                                if (isIfcElement)
                                {
                                    outListIFCExcluded.Add(elPair);
                                }
                                else
                                {
                                    //get insulaiton Thickness
                                    try
                                    {
                                        double insThick = 0;
                                        // If the insulation lookup throws, the assignment below is
                                        // skipped and the pair keeps its previous
                                        // InsulationThickness.
                                        CommonOpening.GetInsullationThicknessApiUnits(element, out insThick);
                                        elPair.CuttingElement.InsulationThickness = insThick;
                                    }
                                    catch { }

                                    // Starts as NotExcluded and is set by CheckIntersections when
                                    // it rejects the pair; WriteLineIfNeeded logs it against the
                                    // element.
                                    GlobalParametersOpenings.ExcludeReason excludeReason = GlobalParametersOpenings.ExcludeReason.NotExcluded;
                                    //SKIP calculations for Element IF Element has defined IFC data
                                    if (!elPair.CuttingElement.IsIFCElement)
                                    {
                                        // Only Line and HermiteSpline location curves are handled.
                                        // Any other curve, or an element without a location curve,
                                        // leaves hasOpDone true, so the pair is kept with no new
                                        // location line or dimensions.
                                        if (element.Location != null && element.Location is LocationCurve)
                                        {
                                            var lControl = (LocationCurve)element.Location;
                                            if (lControl.Curve != null)
                                            {
                                                if (lControl.Curve is Line)
                                                {
                                                    var oLine = (Line)(lControl.Curve);
                                                    // Returns false when the host test rejects the pair;
                                                    // the pair then goes to outListHasOpDone and is
                                                    // removed from Elements after the loop.
                                                    hasOpDone = AddData4LocationCurveLine(oLine, ref elPair, ref excludeReason, overideElementForm, fromReadHTML, rvtOpenings);
                                                    CutOpeningLogUtility.WriteLineIfNeeded(excludeReason, element);
                                                }
                                                else if (lControl.Curve is HermiteSpline)
                                                {
                                                    var oHermiteSpline = (HermiteSpline)(lControl.Curve);
                                                    // The spline path sets geometry and dimensions but
                                                    // never calls CheckIntersections, so it cannot
                                                    // reject a pair.
                                                    AddData4LocationCurveHermiteSpline(oHermiteSpline, ref elPair, overideElementForm);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Pairs with their own IFC data take their line from the
                                        // stored location points instead of the element's
                                        // location; a null line skips all checks and keeps the
                                        // pair.
                                        Line oLine = elPair.CuttingElement.IFCElementData.LocationPoints.ToLinePositiveZ(CutDocumentsManager.CurrentProjectDocument);

                                        if(oLine != null)
                                        {
                                            hasOpDone = AddData4LocationCurveLine(oLine, ref elPair, ref excludeReason, overideElementForm, fromReadHTML, rvtOpenings);
                                            CutOpeningLogUtility.WriteLineIfNeeded(excludeReason, element);
                                        }
                                    }
                                    // hasOpDone is declared once per outer pair, so with joined
                                    // sub-openings a false from one sub-opening is still false
                                    // when the next is checked.
                                    if (!hasOpDone)
                                    {
                                        outListHasOpDone.Add(elPair);
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                }
                else
                {
                    hasOpDone = false;
                    outListHasOpDone.Add(elementPair);
                }
            }
            #endregion

            //Delete cut opening without performed operations
            RemoveElements(outListHasOpDone);

            //Delete cut opening which refer from container - ModelExcluded elements
            RemoveElements(outListIFCExcluded);
        }

        /// <summary>
        /// Variant of GetModelData without joined-opening expansion, insulation reading or form
        /// override. It passes fromReadHTML true to AddData4LocationCurveLine but no stored
        /// openings, so in CheckIntersections a wall pair whose intersection faces are not exactly
        /// two is always rejected, because isInProjectCutOuts can never turn true.
        /// </summary>
        public void GetModelDataForElements()
        {
            _itemsNotInModel = new List<ElementPair>();
            List<Tuple<Element,GlobalParametersOpenings.ExcludeReason>> excludedreasons = new List<Tuple<Element, GlobalParametersOpenings.ExcludeReason>>();
            List<ElementPair> outListIFCExcluded = new List<ElementPair>();
            List<ElementPair> outListHasOpDone = new List<ElementPair>();

            List<Autodesk.Revit.DB.Element> totalIfcElements = null;


            #region Get ModelData
            foreach (ElementPair currentElementPair in Elements)
            {
                bool hasOpDone = true;
                ElementPair elementPair = currentElementPair;

                if (elementPair != null)
                {
                    #region  added_user_opening
                    // Same lookup order as GetModelData: GetPipe first, then the lazily loaded IFC
                    // elements by IFC_GUID.
                    Element element = CutDocumentsManager.GetPipe(elementPair);

                    if (element == null)
                    {
                        if (elementPair.CuttingElement.IsIFCElement)
                        {
                            if (totalIfcElements == null)
                            {
                                totalIfcElements = CutDocumentsManager.GetIfcElements();
                            }

                            try
                            {
                                element = totalIfcElements.First(x => ParameterUtils.GetParameterValueString(x, BuiltInParameter.IFC_GUID) == elementPair.CuttingElement.IFC_GUID);
                            }
                            catch { }
                        }
                    }

                    if (element == null)
                    {
                        // Unresolved pairs stay in Elements and are only listed in
                        // _itemsNotInModel.
                        _itemsNotInModel.Add(elementPair);
                    }
                    else
                    {
                        bool supported = ElementChecker.IsTypeSupported(element);
                        if (!supported)
                        {
                            outListIFCExcluded.Add(elementPair);
                        }
                        else
                        {
                            // Unlike GetModelData, oElement is set only for pairs that pass the
                            // IFC test, further below; excluded pairs get just the UniqueId.
                            elementPair.CuttingElement.uId = element.UniqueId;
                            bool isIfcElement = false;
                            if (ElementChecker.IsElementIFCElement(element, elementPair))
                                isIfcElement = true;
                            if (isIfcElement)
                            {
                                outListIFCExcluded.Add(elementPair);
                            }
                            else
                            {
                                elementPair.CuttingElement.oElement = element;

                                #region  added_user_opening 
                                GlobalParametersOpenings.ExcludeReason excludeReason = GlobalParametersOpenings.ExcludeReason.NotExcluded;
                                //SKIP calculations for Element IF Element has defined IFC data
                                if (!elementPair.CuttingElement.IsIFCElement)
                                {
                                    if (element.Location != null && element.Location is LocationCurve)
                                    {
                                        var lControl = (LocationCurve)element.Location;
                                        if (lControl.Curve != null)
                                        {
                                            if (lControl.Curve is Line)
                                            {
                                                var oLine = (Line)(lControl.Curve);

                                                // overideElementForm is false, so an existing
                                                // ElementForm is never replaced here; only unset
                                                // forms are filled.
                                                hasOpDone = AddData4LocationCurveLine(oLine, ref elementPair, ref excludeReason, false, true);
                                                if (excludeReason != GlobalParametersOpenings.ExcludeReason.NotExcluded)
                                                {
                                                    excludedreasons.Add( new Tuple<Element, GlobalParametersOpenings.ExcludeReason>(element,excludeReason));
                                                }
                                            }
                                            else if (lControl.Curve is HermiteSpline)
                                            {
                                                var oHermiteSpline = (HermiteSpline)(lControl.Curve);
                                                if (excludeReason == GlobalParametersOpenings.ExcludeReason.NotExcluded)
                                                {
                                                    // The spline path is not checked against the host,
                                                    // so flexible ducts are never rejected here.
                                                    AddData4LocationCurveHermiteSpline(oHermiteSpline, ref elementPair);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Pairs with IFC data use their stored location points; a null
                                    // line leaves the pair in place without checks.
                                    Line oLine = elementPair.CuttingElement.IFCElementData.LocationPoints.ToLinePositiveZ(CutDocumentsManager.CurrentProjectDocument);

                                    if(oLine != null)
                                    {
                                        hasOpDone = AddData4LocationCurveLine(oLine, ref elementPair, ref excludeReason, false, true);
                                        excludedreasons.Add(new Tuple<Element, GlobalParametersOpenings.ExcludeReason>(element, excludeReason));
                                    }
                                  
                                }
                                if (!hasOpDone)
                                {
                                    outListHasOpDone.Add(elementPair);
                                }
                                #endregion
                            }
                        }
                    }
                    #endregion

                }
                else
                {
                    hasOpDone = false;
                    outListHasOpDone.Add(elementPair);
                }
            }
            #endregion

            // Null entries were listed above but are skipped here, so they remain in Elements;
            // valid rejected pairs are removed one occurrence each.
            foreach (ElementPair elPair in outListHasOpDone)
            {
                if (elPair != null)
                {
                    Elements.Remove(elPair);
                }
            }
            // Delete cut opening which refer from container - ModelExcluded elements
            foreach (ElementPair elPair in outListIFCExcluded)
            {
                if (elPair != null)
                {
                    Elements.Remove(elPair);
                }
            }
        }

        /// <summary>
        /// Sets each pair's ProfileShape to the integer value of the shape HangersManager reports
        /// for its resolved element. Any failure, including a pair whose element cannot be
        /// resolved, is swallowed and that pair keeps its previous ProfileShape.
        /// </summary>
        public void GetProfileShapesForElements()
        {
            if (Elements != null && Elements.Count > 0)
            {               
                foreach (ElementPair zaltezaElementPair in Elements)
                {
                    if(zaltezaElementPair != null && zaltezaElementPair.CuttingElement != null)
                    {
                        try
                        {
                            Autodesk.Revit.DB.Element geomElement = CutDocumentsManager.GetPipe(zaltezaElementPair);
                            int shapeEnum = (int)HangersManager.GetShape(geomElement);
                            zaltezaElementPair.CuttingElement.ProfileShape = shapeEnum;
                        }
                        catch { }
                    }    
                }
            }
        }

        /// <summary>
        /// With check4Delete set, the call normally returns the working copy check4DeletedCutOuts,
        /// which may be null. Only requestFirstTime with no working copy reads storage, local or
        /// linked, caching and returning the result in ProjectCutOuts; that read does not fill
        /// check4DeletedCutOuts. Without check4Delete, storage is re-read on every call and null is
        /// returned on any failure.
        /// </summary>
        public ElementPairCollection GetCurentCutOuts(bool requestFirstTime = false)
        {
            if (check4Delete)
            {
                if (requestFirstTime)
                {
                    if(this.check4DeletedCutOuts == null)
                    {
                        ProjectCutOuts = ElementPairCollection.DeserializeSchemaLocalOrLinked(CutDocumentsManager.uiApp, ref this.check4DeleteIsLinkedProjectInfo);
                        return ProjectCutOuts;
                    }
                    else
                    {
                        return this.check4DeletedCutOuts;
                    }
                }
                else
                {
                    return this.check4DeletedCutOuts;
                }
            }
            else
            {
                ElementPairCollection projectCutOuts;
                try
                {
                    // ProjectCutOuts is assigned only after a successful read, so a failing read
                    // returns null while the field keeps the last good collection.
                    ProjectCutOuts = ElementPairCollection.DeserializeSchema(CutDocumentsManager.uiApp);
                    projectCutOuts = ProjectCutOuts;
                }
                catch
                {
                    projectCutOuts = null;
                }
                return projectCutOuts;
            }
        }

        /// <summary>
        /// Writes the collection to the project only outside check4Delete mode; in that mode
        /// changes are saved by CheckOpeninhsOnClose instead. Any exception, including a null
        /// cutOuts, is swallowed, so a failed save gives no signal to the caller.
        /// </summary>
        public void SetCutOuts(ElementPairCollection cutOuts)
        {
            try
            {
                if (!check4Delete)
                {
                    cutOuts.SerializeShema(CutDocumentsManager.uiApp);
                }
            }
            catch { }
        }

        /// <summary>
        /// Add date to element pair for Location Line elements
        /// </summary>
        /// <param name="oElementPair">Element pair for which data will be added</param>
        /// <returns>True - if line is not on surface in case of hosting by wall; if TRUE - the elementpair will be added to the list of openings</returns>
        private bool AddData4LocationCurveLine(Autodesk.Revit.DB.Line oLine, ref ElementPair oElementPair, ref GlobalParametersOpenings.ExcludeReason excludeReason, bool overideElementForm = false, bool fromReadHTML = false, ElementPairCollection rvtOpenings = null)
        {
            // Fills the pair's location line, width and height vectors and category, then runs the
            // host checks and, when they pass, the dimensions. Returns the CheckIntersections
            // result, so false means the pair was rejected and excludeReason says why.
            bool hasOpDone = true;
            Transform transfLinked = null;
            Transform transfGlobal = null;
            // The endpoints are still in the coordinates of the document that owns the cutting
            // element; the transforms below move them into the host's frame.
            XYZ cPoint = LineUtils.GetEndPoint(oLine, 0);
            XYZ cPoint2 = LineUtils.GetEndPoint(oLine, 1);
            // Without the UI application, UI document and current project document, no transforms
            // are looked up and the raw endpoints are stored.
            if (CutDocumentsManager.uiApp != null && CutDocumentsManager.UIDocument != null && CutDocumentsManager.CurrentProjectDocument != null)
            {
                Instance instDoc = null;

                // oElement must already be set by the caller, since its Document is read here; a
                // document with a blank title skips the search and keeps the raw endpoints.
                if (CutDocumentsManager.AllDocumentsInfo != null && oElementPair.CuttingElement.oElement.Document != null && !String.IsNullOrWhiteSpace(oElementPair.CuttingElement.oElement.Document.Title))
                {
                    foreach (var instInfo in CutDocumentsManager.AllDocumentsInfo)
                    {
                        // Only the first document that holds an element with the host's id
                        // supplies the linked transform (none for the current document's entry,
                        // which has no link instance). The later `transfLinked == null` test
                        // stops any further lookups.
                        if (oElementPair.HostElement != null && !String.IsNullOrEmpty(oElementPair.HostElement.RvtFileName) && instInfo.document != null && transfLinked == null)
                        {
                            Autodesk.Revit.DB.Element eementLinked = CollectorUtils.GetElement(instInfo.document, oElementPair.HostElement.Id);
                            if (eementLinked != null)
                            {
                                transfLinked = instInfo.instance?.GetTransform();
                            }
                        }

                        // The link instance whose document title matches the cutting element's
                        // document, ignoring case, supplies the global transform; break also ends
                        // the search for transfLinked.
                        if (instInfo.instance != null && oElementPair.CuttingElement.oElement.Document.Title.ToLower() == instInfo.documentTitle.ToLower())
                        {
                            instDoc = instInfo.instance;
                            break;
                        }
                    }
                }

                if (instDoc != null)
                {
                    Transform transform = instDoc.GetTransform();

                    // A transform is used only when it has an origin; otherwise transfGlobal stays
                    // null and no global move is applied.
                    if (transform != null && transform.Origin != null)
                    {
                        transfGlobal = transform;
                    }
                }
            }
            // The instance's global transform must be applied first, taking the points into the
            // project, then the linked transform's inverse, taking them into the host's link.
            // Swapping the order places the points in the wrong frame whenever both transforms are set.
            if (transfGlobal != null)
            {
                // Example: with a link instance moved by (10,0,0) and a host link moved by
                // (5,0,0), a point (1,2,3) becomes (11,2,3) in the project and then (6,2,3) in the
                // host link's frame.
                cPoint = transfGlobal.OfPoint(cPoint);
                cPoint2 = transfGlobal.OfPoint(cPoint2);
            }
            if (transfLinked != null)
            {
                cPoint = transfLinked.Inverse.OfPoint(cPoint);
                cPoint2 = transfLinked.Inverse.OfPoint(cPoint2);
            }

            // The transformed points replace any earlier location line; CheckIntersections later
            // rebuilds its test line from these stored coordinates.
            oElementPair.CuttingElement.LocationLine = new LinePoints(cPoint, cPoint2);

            oElementPair.CuttingElement.LocationLine.P0.X = cPoint.X;
            oElementPair.CuttingElement.LocationLine.P0.Y = cPoint.Y;
            oElementPair.CuttingElement.LocationLine.P0.Z = cPoint.Z;

            oElementPair.CuttingElement.LocationLine.P1.X = cPoint2.X;
            oElementPair.CuttingElement.LocationLine.P1.Y = cPoint2.Y;
            oElementPair.CuttingElement.LocationLine.P1.Z = cPoint2.Z;

            #region  added_user_opening

            // Width and height vectors exist only for MEPCurve elements. They get the same two
            // transforms, but Transform.OfVector applies only rotation and scale, not translation,
            // so a pure move leaves them unchanged.
            if (oElementPair.CuttingElement.oElement != null && oElementPair.CuttingElement.oElement is MEPCurve)
            {
                FenveRex.Extentions.InsertElements.InsertElements.MepCurveWHVectors mepCurveWHVectors =
                                                FenveRex.Extentions.InsertElements.InsertElements.MepCurveWHVectors
                                                                .GetMepCurveWHVectorsByPositiveDirection(oElementPair.CuttingElement.oElement);

                if (mepCurveWHVectors != null
                    && mepCurveWHVectors.WidthVector != null && mepCurveWHVectors.HeigthVector != null)
                {
                    if (transfGlobal != null)
                    {
                        mepCurveWHVectors.WidthVector = transfGlobal.OfVector(mepCurveWHVectors.WidthVector);
                        mepCurveWHVectors.HeigthVector = transfGlobal.OfVector(mepCurveWHVectors.HeigthVector);
                    }
                    if (transfLinked != null)
                    {
                        mepCurveWHVectors.WidthVector = transfLinked.Inverse.OfVector(mepCurveWHVectors.WidthVector);
                        mepCurveWHVectors.HeigthVector = transfLinked.Inverse.OfVector(mepCurveWHVectors.HeigthVector);
                    }
                    oElementPair.WidthVector = new XYZPoint(mepCurveWHVectors.WidthVector);
                    oElementPair.HeightVector = new XYZPoint(mepCurveWHVectors.HeigthVector);
                }
            }

            // The category info is refreshed from the live element so the stored category matches
            // the model.
            if (oElementPair.CuttingElement.oElement.Category != null)
            {
                oElementPair.CuttingElement.Category = new CategoryInfo(oElementPair.CuttingElement.oElement);
            }

            // Only the read-from-file path passes stored openings; with fromReadHTML false the
            // wall branch in CheckIntersections never rejects a pair for its face count.
            if (fromReadHTML)
            {
                hasOpDone = CheckIntersections(ref oElementPair, ref excludeReason, fromReadHTML, rvtOpenings);
            }
            else
            {
                hasOpDone = CheckIntersections(ref oElementPair, ref excludeReason);
            }

            // Dimensions and form are filled only for accepted pairs, so rejected pairs keep
            // whatever values they had before.
            if (hasOpDone)
            {
                FillDimmensionsAndElementForm(oElementPair, overideElementForm);
            }
            #endregion

            return hasOpDone;
        }

        /// <summary>
        /// Sets ElementForm and Dimentions on the pair. Non-IFC elements use the pipe diameter
        /// lookups first, falling back to raw parameters for rectangular sizes, while IFC elements
        /// take both from their IFC data. ElementForm is written only when unset or when
        /// overideElementForm is true, and only the override also copies it to CurrentElementForm.
        /// </summary>
        private void FillDimmensionsAndElementForm(ElementPair oElementPair, bool overideElementForm)
        {
            //If Element has defined IFC data - Form and Dimmensions can't be calculated from element parameters
            if (!oElementPair.CuttingElement.IsIFCElement)
            {
                double? OuterDiameter = null;
                double? InnerDiameter = null;

                // A found outer diameter leads to the round branch further below; a missing one
                // leads to the rectangular parameter reads.
                OuterDiameter = CutDocumentManager.GetPipeOuterDiameter(oElementPair.CuttingElement.oElement);
                InnerDiameter = CutDocumentManager.GetPipeInnerDiameter(oElementPair.CuttingElement.oElement);

                if (!OuterDiameter.HasValue)
                {
                    // These raw reads overwrite the inner value from the pipe lookup. Cable trays
                    // fall back to their own pair of parameters only when both reads return
                    // nothing.
                    OuterDiameter = ParameterUtils.GetParameterValueAsDoubleNullable(oElementPair.CuttingElement.oElement, OuterSizeParameter);
                    InnerDiameter = ParameterUtils.GetParameterValueAsDoubleNullable(oElementPair.CuttingElement.oElement, InnerSizeParameter);
                    if (!OuterDiameter.HasValue && !InnerDiameter.HasValue && (oElementPair.CuttingElement.oElement is Autodesk.Revit.DB.Electrical.CableTray))
                    {
                        OuterDiameter = ParameterUtils.GetParameterValueAsDoubleNullable(oElementPair.CuttingElement.oElement, CableTrayOuterSizeParameter);
                        InnerDiameter = ParameterUtils.GetParameterValueAsDoubleNullable(oElementPair.CuttingElement.oElement, CableTrayInnerSizeParameter);
                    }
                    var oThick = ParameterUtils.GetParameterValueAsDoubleNullable(oElementPair.CuttingElement.oElement, ThicknessParameter);

                    // Rectangular dimensions need outer, inner and thickness all present; if any
                    // is missing and the element is not a cable tray, Dimentions is left
                    // unchanged.
                    if (OuterDiameter.HasValue && InnerDiameter.HasValue && oThick.HasValue)
                    {
                        // An existing form is kept unless it is not set (0) or an override is requested.
                        // Only the override also copies the form into CurrentElementForm.
                        if (oElementPair.ElementForm == default(OpeningShape) || overideElementForm)
                        {
                            oElementPair.ElementForm = OpeningShape.Rectangle;
                            if (overideElementForm)
                            {
                                oElementPair.CurrentElementForm = oElementPair.ElementForm;
                            }
                        }

                        oElementPair.Dimentions = new DimensionsInfo(OuterDiameter, InnerDiameter, oThick);
                    }
                    else if (OuterDiameter.HasValue && InnerDiameter.HasValue && (oElementPair.CuttingElement.oElement is Autodesk.Revit.DB.Electrical.CableTray))
                    {
                        if (oElementPair.ElementForm == default(OpeningShape) || overideElementForm)
                        {
                            oElementPair.ElementForm = OpeningShape.Rectangle;
                            if (overideElementForm)
                            {
                                oElementPair.CurrentElementForm = oElementPair.ElementForm;
                            }
                        }

                        oElementPair.Dimentions = new DimensionsInfo(OuterDiameter, InnerDiameter, 0);
                    }
                }
                else
                {
                    if (oElementPair.ElementForm == default(OpeningShape) || overideElementForm)
                    {
                        oElementPair.ElementForm = OpeningShape.Round;
                        if (overideElementForm)
                        {
                            oElementPair.CurrentElementForm = oElementPair.ElementForm;
                        }
                    }

                    // Round case: the third dimension is half the difference of the diameters,
                    // e.g. outer 0.5 and inner 0.4 give (0.5 - 0.4) / 2 = 0.05; with no inner
                    // value both inner and this value become 0.
                    double OuterDiameterSubstractInnerDiameter = 0d;

                    if (InnerDiameter.HasValue)
                    {
                        OuterDiameterSubstractInnerDiameter = (OuterDiameter.Value - InnerDiameter.Value) / 2d; //Autodesk.DesignSuiteUltimate.2016.COR.653: CUT OUT: Sleeves Genereted With Inner Surface
                    }
                    else
                    {
                        InnerDiameter = 0d;
                    }
                    // With a locked shape, an inner diameter within 0.0001 of zero is replaced by
                    // the outer one, e.g. inner 0 and outer 0.5 give inner 0.5. The half
                    // difference computed above is not redone, so it stays 0.25 when an inner
                    // value of 0 was read, or 0 when none was found.
                    if(oElementPair.LockOpeningShape)
                    {
                        if(InnerDiameter < 0.0001 && InnerDiameter > -0.0001)
                        {
                            InnerDiameter = OuterDiameter;
                        }
                    }

                    oElementPair.Dimentions = new DimensionsInfo(OuterDiameter, InnerDiameter, OuterDiameterSubstractInnerDiameter);
                }
            }
            else
            {
                if (oElementPair.ElementForm == default(OpeningShape) || overideElementForm)
                {
                    // IFC data carries its own shape: a rectangular one gives a rectangle, any
                    // other a round form.
                    oElementPair.ElementForm = oElementPair.CuttingElement.IFCElementData.Shape == Common.StorageClasses.Shape.Rectangular ? OpeningShape.Rectangle : OpeningShape.Round;
                    if (overideElementForm)
                    {
                        oElementPair.CurrentElementForm = oElementPair.ElementForm;
                    }
                }

                // IFC elements take their dimensions straight from the stored IFC data rather than
                // element parameters.
                oElementPair.Dimentions = DimensionsInfo.InitDimentions(oElementPair.CuttingElement.IFCElementData);
            }
        }

        /// <summary>
        /// Add date to element pair for Location HermiteSpline elements
        /// </summary>
        /// <param name="oElementPair">Element pair for which data will be added</param>
        private void AddData4LocationCurveHermiteSpline(Autodesk.Revit.DB.HermiteSpline oHermiteSpline, ref ElementPair oElementPair, bool overideElementForm = false)
        {
            #region  added_user_opening 
            // Only flexible duct curves are handled; for any other category this method changes
            // nothing on the pair, not even its category. There is no host check here, so a spline
            // pair is never rejected.
            if (oElementPair.CuttingElement.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FlexDuctCurves)
            {
                oElementPair.CuttingElement.HermiteSpline = new HermiteSplineLine(oHermiteSpline);

                if (oElementPair.CuttingElement.oElement.Category != null)
                {
                    oElementPair.CuttingElement.Category = new CategoryInfo(oElementPair.CuttingElement.oElement);
                }

                double? OuterDiameter = null;
                OuterDiameter = CutDocumentManager.GetPipeOuterDiameter(oElementPair.CuttingElement.oElement);

                // No outer diameter from the pipe lookup means the rectangular path: all three raw
                // parameters must be present, or Dimentions is left unchanged.
                if (!OuterDiameter.HasValue)
                {
                    OuterDiameter = ParameterUtils.GetParameterValueAsDoubleNullable(oElementPair.CuttingElement.oElement, OuterSizeParameter);
                    var iDiam = ParameterUtils.GetParameterValueAsDoubleNullable(oElementPair.CuttingElement.oElement, InnerSizeParameter);
                    var oThick = ParameterUtils.GetParameterValueAsDoubleNullable(oElementPair.CuttingElement.oElement, ThicknessParameter);

                    if (OuterDiameter.HasValue && iDiam.HasValue && oThick.HasValue)
                    {
                        if (oElementPair.ElementForm == default(OpeningShape) || overideElementForm)
                        {
                            oElementPair.ElementForm = OpeningShape.Rectangle;
                            if (overideElementForm)
                            {
                                oElementPair.CurrentElementForm = oElementPair.ElementForm;
                            }
                        }

                        oElementPair.Dimentions = new DimensionsInfo(OuterDiameter, iDiam, oThick);
                    }
                }
                else
                {
                    if (oElementPair.ElementForm == default(OpeningShape) || overideElementForm)
                    {
                        oElementPair.ElementForm = OpeningShape.Round;
                        if (overideElementForm)
                        {
                            oElementPair.CurrentElementForm = oElementPair.ElementForm;
                        }
                    }

                    // The round case stores only the outer diameter, with inner and thickness 0.
                    oElementPair.Dimentions = new DimensionsInfo(OuterDiameter, 0, 0);
                }
            }
            #endregion
        }

        /// <summary>
        /// Check if line 4 insertion elements intersects
        /// </summary>
        /// <param name="oElementPair"></param>
        /// <returns>Return TRUE for cases:
        /// 1. Cutting element - if intersection with floor/roof/ceiling found
        /// 2. Host - if intersection2 with walls and script detected intersection2</returns>
        private bool CheckIntersections(ref ElementPair oElementPair, ref GlobalParametersOpenings.ExcludeReason excludeReason ,bool fromReadHTML = false, ElementPairCollection rvtOpenings = null)
        {
            // Returns true unless a check rejects the pair; every early false first sets
            // excludeReason to the cause, and the reason is reset to NotExcluded on entry.
            bool hasOpDone = true;
            excludeReason = GlobalParametersOpenings.ExcludeReason.NotExcluded;
            List<Face> intersectionfaces = null;

            // The test line is built from the stored location line, which
            // AddData4LocationCurveLine has already moved into the host's frame.
            XYZ loc0 = new XYZ(oElementPair.CuttingElement.LocationLine.P0.X, oElementPair.CuttingElement.LocationLine.P0.Y, oElementPair.CuttingElement.LocationLine.P0.Z);
            XYZ loc1 = new XYZ(oElementPair.CuttingElement.LocationLine.P1.X, oElementPair.CuttingElement.LocationLine.P1.Y, oElementPair.CuttingElement.LocationLine.P1.Z);
            Line lineElem = LineUtils.NewLine(loc0, loc1, true);

            // A null host means no supported host was found, reported as NotSupportedHost at the
            // end.
            Autodesk.Revit.DB.Element hostElement = CutDocumentsManager.GetHost(oElementPair);
            bool lengthen = true;
            
            #region  added_user_opening

            if (hostElement != null)
            {
                // Hosts ElementChecker treats as horizontal accept only vertical cutting lines; a
                // sloped pipe through such a host is rejected before any intersection work.
                if (ElementChecker.IsHostHorizontalCategory(hostElement))
                {
                    if (!(lineElem.GetVectorOfCurve().IsVertical()))
                    {
                        excludeReason = GlobalParametersOpenings.ExcludeReason.IntersectingHorizontalHostNotVertical;
                        return false;
                    }
                }

                // A line collinear with the host's location curve runs along the host rather than
                // through it. The FaceWall test comes first, so a face wall is reported as
                // HostIsFaceWall even when it is also parallel.
                hasOpDone = !lineElem.IsCollinearCurves(hostElement.GetLocationCurveCurve());

                if (hostElement is FaceWall)
                {
                    excludeReason = GlobalParametersOpenings.ExcludeReason.HostIsFaceWall;
                    return false;
                }

                if (!hasOpDone)
                {
                    excludeReason = GlobalParametersOpenings.ExcludeReason.ParallelToLocationLine;
                    return false;
                }

                bool isInProjectCutOuts = false;
                // Outside the column and framing categories, a single intersection means the line
                // stops inside the host. The line is then extended by 100 at both ends to reach
                // both faces; with exactly two hits the stored line is extended at each end by
                // their distance plus 2, e.g. faces 0.8 apart extend each end by 2.8, and
                // FullIntersect becomes false.
                List<XYZ> intersections = FindIntersection.FindIntersectionsMethod(lineElem, hostElement, ref intersectionfaces, CutDocumentsManager.uiApp);

                if (!GlobalParametersOpenings.predefinedColumnCategoriesToCut().Contains(hostElement.Category.Id.IntegerValue)
                    && intersections != null && intersections.Count == 1)
                {
                    if (lengthen)
                    {
                        loc0 = new XYZ(oElementPair.CuttingElement.LocationLine.P0.X, oElementPair.CuttingElement.LocationLine.P0.Y, oElementPair.CuttingElement.LocationLine.P0.Z);
                        loc1 = new XYZ(oElementPair.CuttingElement.LocationLine.P1.X, oElementPair.CuttingElement.LocationLine.P1.Y, oElementPair.CuttingElement.LocationLine.P1.Z);
                        LineUtils.LengthenLine(ref loc0, ref loc1, 100, 100);
                        // From here on lineElem is the line extended by 100, and loc0 and loc1
                        // hold either that line's ends or the face-based extension, which beamLine
                        // below is built from.
                        lineElem = LineUtils.NewLine(loc0, loc1, true);

                        intersections = FindIntersection.FindIntersectionsMethod(lineElem, hostElement, ref intersectionfaces, CutDocumentsManager.uiApp);
                        if (intersections != null && intersections.Count == 2)  //So fas as cut has to be 2 faces
                        {
                            XYZ totalIntersectionPoint1 = intersections[0];
                            XYZ totalIntersectionPoint2 = intersections[1];
                            double dimmensionxyz = totalIntersectionPoint1.DistanceTo(totalIntersectionPoint2) + 2;
                            loc0 = new XYZ(oElementPair.CuttingElement.LocationLine.P0.X, oElementPair.CuttingElement.LocationLine.P0.Y, oElementPair.CuttingElement.LocationLine.P0.Z);
                            loc1 = new XYZ(oElementPair.CuttingElement.LocationLine.P1.X, oElementPair.CuttingElement.LocationLine.P1.Y, oElementPair.CuttingElement.LocationLine.P1.Z);
                            LineUtils.LengthenLine(ref loc0, ref loc1, dimmensionxyz, dimmensionxyz);
                            oElementPair.CuttingElement.LocationLine.P0.X = loc0.X;
                            oElementPair.CuttingElement.LocationLine.P0.Y = loc0.Y;
                            oElementPair.CuttingElement.LocationLine.P0.Z = loc0.Z;

                            oElementPair.CuttingElement.LocationLine.P1.X = loc1.X;
                            oElementPair.CuttingElement.LocationLine.P1.Y = loc1.Y;
                            oElementPair.CuttingElement.LocationLine.P1.Z = loc1.Z;

                            oElementPair.FullIntersect = false;
                        }
                    }
                    else
                    {
                        excludeReason = GlobalParametersOpenings.ExcludeReason.IntersectingHorizontal_Not1Or2Found;
                        return false;
                    }
                }

                // A ref parameter cannot be captured in a lambda, so the pair is copied to a local
                // before the Any calls.
                ElementPair currentElementPair = oElementPair;
                // A pair counts as already placed when a stored opening equals it or contains it
                // as a sub-opening; such pairs survive some failed face checks below.
                if (rvtOpenings != null && rvtOpenings.ElementPairs != null
                    && rvtOpenings.ElementPairs.Any(x => ElementPair.IsEqualOrSubOpening(currentElementPair, x)))
                {
                    isInProjectCutOuts = true;
                }

                // Any exception in this block is swallowed by the outer catch, and the method then
                // returns hasOpDone as it stood.
                try
                {
                    Line beamLine = LineUtils.NewLine(loc0, loc1, true);

                    // In PRO mode, column and framing hosts are checked as beams: a collinear line
                    // is rejected, and exactly two intersection points with two faces are needed;
                    // a non-planar face rejects the pair as cylindrical. A pair without two hits
                    // is rejected unless it is already placed.
                    if (GlobalParametersOpenings.PRO && GlobalParametersOpenings.predefinedColumnCategoriesToCut().Contains(hostElement.Category.Id.IntegerValue))
                    {
                        if (CommonForPROandSimple.CheckLocationLineColinearityWithBeamLocationLine(beamLine, hostElement))
                        {
                            excludeReason = GlobalParametersOpenings.ExcludeReason.ParallelToLocationLine;
                            return false;
                        }

                        List<XYZ> beamIntersections = new List<XYZ>();
                        List<Tuple<Face, Transform>> beamFaces = new List<Tuple<Face, Transform>>();
                        CommonForPROandSimple.GetOuterIntersectionDataFromBeam(CutDocumentsManager.uiApp, hostElement, beamLine, ref beamIntersections, ref beamFaces);

                        if (beamIntersections != null && beamIntersections.Count == 2
                                && beamFaces != null && beamFaces.Count == 2)
                        {
                            foreach (Tuple<Face, Transform> beamFace in beamFaces)
                            {
                                if (beamFace.Item1 != null && !(beamFace.Item1 is PlanarFace))
                                {
                                    excludeReason = GlobalParametersOpenings.ExcludeReason.IntersectingCylindrical;
                                    return false;
                                }
                            }
                        }
                        else if (!isInProjectCutOuts)
                        {
                            excludeReason = GlobalParametersOpenings.ExcludeReason.IntersectionNotFoundForLocationLine;
                            return false;
                        }
                    }
                    else if (hostElement is Wall)
                    {
                        hasOpDone = !lineElem.IsCollinearCurves(hostElement.GetLocationCurveCurve());
                        if (!hasOpDone)
                        {
                            excludeReason = GlobalParametersOpenings.ExcludeReason.ParallelToLocationLine;
                            return false;
                        }

                        List<XYZ> wallIntersections = FindIntersection.FindIntersectionsMethod(lineElem, hostElement, ref intersectionfaces, CutDocumentsManager.uiApp);
                        if (!GlobalParametersOpenings.LIGHT)
                        {
                            if (wallIntersections == null || (wallIntersections != null && (wallIntersections.Count == 0 || wallIntersections.Count == 1)))
                            {
                                CommonForPROandSimple.FindOpeningInsertionData(hostElement, ref intersectionfaces, LineUtils.NewLine(loc0, loc1, true), ref wallIntersections);
                            }
                        }

                        if (wallIntersections == null || wallIntersections.Count != 2)
                        {
                            hasOpDone = !lineElem.IsCollinearCurves(hostElement.GetLocationCurveCurve());
                            if (!hasOpDone)
                            {
                                excludeReason = GlobalParametersOpenings.ExcludeReason.ParallelToLocationLine;
                                return false;
                            }
                        }

                        // On the read-from-file path, a wall pair whose intersection faces are not
                        // exactly two is kept only if a stored opening matches it, by sub-opening
                        // above or by IsEqual here.
                        if (intersectionfaces.Count != 2 && fromReadHTML)
                        {
                            if (!isInProjectCutOuts)
                            {
                                try
                                {
                                    if (rvtOpenings != null && rvtOpenings.ElementPairs != null)
                                    {
                                        if (rvtOpenings.ElementPairs.Any(x => ElementPair.IsEqual(x, currentElementPair)))
                                        {
                                            isInProjectCutOuts = true;
                                        }
                                    }
                                }
                                catch { }
                            }

                            if (!isInProjectCutOuts)
                            {
                                hasOpDone = false;
                            }
                        }
                    }

                    try
                    {
                        // For every host outside the column and framing categories, any non-planar
                        // intersection face, such as a curved wall face, rejects the pair as
                        // IntersectingRuledFace.
                        if (!GlobalParametersOpenings.predefinedColumnCategoriesToCut().Contains(hostElement.Category.Id.IntegerValue))
                        {
                            if (intersectionfaces != null && intersectionfaces.Count > 0
                                                    && intersectionfaces.Any(x => !(x is PlanarFace)))
                            {
                                excludeReason = GlobalParametersOpenings.ExcludeReason.IntersectingRuledFace;
                                return false;
                            }
                        }
                    }
                    catch { }
                }
                catch { }
            }
            else
            {
                excludeReason = GlobalParametersOpenings.ExcludeReason.NotSupportedHost;
                return false;
            }
            #endregion
            return hasOpDone;
        }

        /// <param name="calculateMiddlePointForFloorsCeilingRoofs">Check for structural fraiming projects - default Floor/Ceiling/Roof - middle point; Structural Framing NT Support - middle point</param>
        public void CalculateInsertionPoints(bool calculateMiddlePointForFloorsCeilingRoofs = false)
        {
            if (Elements != null && Elements.Count > 0)
            {
                foreach (ElementPair pelreLiaElementPair in Elements)
                {
                    Element hostElement = CollectorUtils.GetElement(CutDocumentsManager.uiApp, pelreLiaElementPair.HostElement.Id);
                    if (hostElement != null)
                    {
                        if (hostElement is Wall)
                        {
                            CalculateInsertionPointForWall(pelreLiaElementPair, hostElement);
                        }
                        else if (hostElement is Autodesk.Revit.DB.CeilingAndFloor || hostElement is Autodesk.Revit.DB.Floor)
                        {
                            CalculateInsertionPointInFloorCeilingRoof(pelreLiaElementPair, hostElement, calculateMiddlePointForFloorsCeilingRoofs);
                        }
                        else if (hostElement.Category != null && hostElement.Category.Id != ElementId.InvalidElementId)
                        {
                            if (hostElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings
                                || hostElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs)
                            {
                                CalculateInsertionPointInFloorCeilingRoof(pelreLiaElementPair, hostElement, calculateMiddlePointForFloorsCeilingRoofs);
                            }
                            else if (hostElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming
                                      || hostElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)
                            {
                                CalculateInsertionPointForStructuralFraming(pelreLiaElementPair, hostElement);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The insertion point is the midpoint of the two wall intersections, e.g. (0,0,0) and
        /// (0,0.6,0) give (0,0.3,0). With any other count, even after the second search outside
        /// LIGHT mode, CalculatedInsertPoint keeps its earlier value.
        /// </summary>
        private void CalculateInsertionPointForWall(ElementPair oElementPair, Element oHostElement)
        {
            XYZ loc0 = new XYZ(oElementPair.CuttingElement.LocationLine.P0.X, oElementPair.CuttingElement.LocationLine.P0.Y, oElementPair.CuttingElement.LocationLine.P0.Z);
            XYZ loc1 = new XYZ(oElementPair.CuttingElement.LocationLine.P1.X, oElementPair.CuttingElement.LocationLine.P1.Y, oElementPair.CuttingElement.LocationLine.P1.Z);
            Line lineElem = LineUtils.NewLine(loc0, loc1, true);
            List<Face> intersectionfaces = null;

            List<XYZ> intersections = FindIntersection.FindIntersectionsMethod(lineElem, oHostElement, ref intersectionfaces, CutDocumentsManager.uiApp);
            if (!GlobalParametersOpenings.LIGHT)
            {
                if (intersections == null || (intersections != null && (intersections.Count == 0 || intersections.Count == 1)))
                {
                    CommonForPROandSimple.FindOpeningInsertionData(oHostElement, ref intersectionfaces, lineElem, ref intersections);
                    //Fill intersection - if not possible intesection will be empty or single
                    //Intersection point depends from line slope
                }
            }

            if (intersections != null && intersections.Count == 2)
            {
                XYZ middlePoint = (intersections[0] + intersections[1]) / 2;
                oElementPair.CalculatedInsertPoint = new XYZPoint(middlePoint);
            }
        }

        /// <param name="calculateMiddlePointForFloorsCeilingRoofs">Check for structural fraiming projects - default Floor/Ceiling/Roof - middle point; Structural Framing NT Support - middle point</param>
        private void CalculateInsertionPointInFloorCeilingRoof(ElementPair oElementPair, Element oHostElement, bool calculateMiddlePointForFloorsCeilingRoofs)
        {
            // The midpoint of the two intersections is the default. When
            // calculateMiddlePointForFloorsCeilingRoofs is false, that point is projected onto the
            // first intersection face, if the projection succeeds, and then adjusted by
            // GetPointAndFaceForRoofFloor; when true, the midpoint is kept. Fewer or more than two
            // intersections leave CalculatedInsertPoint unchanged.
            List<Face> intersectionfaces = null;

            XYZ loc0 = new XYZ(oElementPair.CuttingElement.LocationLine.P0.X, oElementPair.CuttingElement.LocationLine.P0.Y, oElementPair.CuttingElement.LocationLine.P0.Z);
            XYZ loc1 = new XYZ(oElementPair.CuttingElement.LocationLine.P1.X, oElementPair.CuttingElement.LocationLine.P1.Y, oElementPair.CuttingElement.LocationLine.P1.Z);
            Line lineElem = LineUtils.NewLine(loc0, loc1, true);

            List<XYZ> intersections = FindIntersection.FindIntersectionsMethod(lineElem, oHostElement, ref intersectionfaces, CutDocumentsManager.uiApp);
            if (!GlobalParametersOpenings.LIGHT)
            {
                if (intersections == null || (intersections != null && (intersections.Count == 0 || intersections.Count == 1)))
                {
                    CommonForPROandSimple.FindOpeningInsertionData(oHostElement, ref intersectionfaces, lineElem, ref intersections);
                    //Fill intersection - if not possible intesection will be empty or single
                    //Intersection point depends from line slope
                }
            }

            if (intersections != null && intersections.Count == 2)
            {
                XYZ middlePoint = (intersections[0] + intersections[1]) / 2; //default

                //Check for structural fraiming projects - default Floor/Ceiling/Roof - middle point; Structural Framing NT Support - middle point
                if (!calculateMiddlePointForFloorsCeilingRoofs)
                {
                    XYZ projection = ProjectionUtils.GetPointProjected(intersectionfaces[0], middlePoint);
                    if (projection != null)
                    {
                        middlePoint = projection;
                    }

                    CommonForPROandSimple.GetPointAndFaceForRoofFloor(intersectionfaces, intersections, ref middlePoint);
                }
                oElementPair.CalculatedInsertPoint = new XYZPoint(middlePoint);
            }
        }

        /// <summary>
        /// Outer intersection points and faces are gathered only when the cutting line is not
        /// collinear with the member's location line; this method does not assign
        /// CalculatedInsertPoint.
        /// </summary>
        private void CalculateInsertionPointForStructuralFraming(ElementPair oElementPair, Element oHostElement)
        {
            XYZ loc0 = new XYZ(oElementPair.CuttingElement.LocationLine.P0.X, oElementPair.CuttingElement.LocationLine.P0.Y, oElementPair.CuttingElement.LocationLine.P0.Z);
            XYZ loc1 = new XYZ(oElementPair.CuttingElement.LocationLine.P1.X, oElementPair.CuttingElement.LocationLine.P1.Y, oElementPair.CuttingElement.LocationLine.P1.Z);
            Line lineElem = LineUtils.NewLine(loc0, loc1, true);

            if (!BeamUtils.CheckLocationLineColinearityWithBeamLocationLine(lineElem, oHostElement))
            {
                List<XYZ> intersectionPoints = new List<XYZ>();
                List<Tuple<Face, Transform>> faces = new List<Tuple<Face, Transform>>();
                BeamUtils.GetOuterIntersectionDataFromBeam(CutDocumentsManager.uiApp, oHostElement, lineElem, ref intersectionPoints, ref faces);
            }
        }
        #endregion

        #region Filters
        /// <summary>
        /// Removes all cutting elements and categories to cut
        /// </summary>
        /// <param name="cuttingCategories">Cutted categories have number not ElementID.IntegerValue but INT value of built-in categories. Like a result of BuiltInCategory Enumeration</param>
        public void FilterCuttingElements(List<int> cuttingCategories, List<int> categoriesToCut)
        {
            // A pair is kept only when both its stored category and its resolved element's
            // category are valid and either the element's category is in cuttingCategories or the
            // stored cutting category is in categoriesToCut. Every other pair, including one whose
            // element cannot be resolved, is removed; a null entry is never removed.
            List<ElementPair> toRemove = new List<ElementPair>();

            foreach (ElementPair pelreLiaElementPair in Elements)
            {
                if (pelreLiaElementPair != null)
                {
                    Element el = CutDocumentsManager.GetPipe(pelreLiaElementPair);

                    bool addToList = true;

                    // The stored category Id is an int, so it is compared with the integer value
                    // of the invalid element id, while the live category uses ElementId
                    // comparison.
                    if (pelreLiaElementPair.CuttingElement.Category != null && pelreLiaElementPair.CuttingElement.Category.Id != ElementId.InvalidElementId.IntegerValue
                        && el != null && el.Category != null && el.Category.Id != ElementId.InvalidElementId)
                    {
                        if (cuttingCategories != null && cuttingCategories.Contains(el.Category.Id.IntegerValue))
                        {
                            addToList = false; //If it is PelreLia_Opening - don't delete!
                        }
                        if (categoriesToCut != null && categoriesToCut.Contains(pelreLiaElementPair.CuttingElement.Category.Id))
                        {
                            addToList = false;  //If it is PelreLia_Opening - don't delete!
                        }
                    }

                    if (addToList)
                    {
                        toRemove.Add(pelreLiaElementPair);
                    }
                }
            }

            foreach (ElementPair elPair in toRemove)
            {
                if (elPair != null)
                {
                    Elements.Remove(elPair);
                }
            }
        }

        /// <summary>
        /// Only cutting elements will remain
        /// </summary>
        public void FilterOutLinkedElements()
        {
            // Removes every pair whose resolved element CutDocumentsManager reports as linked, so
            // only elements of the current document remain; null entries stay.
            List<ElementPair> toRemove = new List<ElementPair>();

            foreach (ElementPair pelreLiaElementPair in Elements)
            {
                if (pelreLiaElementPair != null)
                {
                    Element el = CutDocumentsManager.GetPipe(pelreLiaElementPair);

                    //Don't commpare LinkedId!

                    if (CutDocumentsManager.IsElementLinked(el))
                    {
                        toRemove.Add(pelreLiaElementPair);
                    }
                }
            }

            foreach (ElementPair elPair in toRemove)
            {
                if (elPair != null)
                {
                    Elements.Remove(elPair);
                }
            }
        }

        /// <summary>
        /// Remove elements from list which has not defined type in project 
        /// </summary>
        public void FilterOutElementTypesByFamilyAndTypeName(List<string> supportedTypeNames)
        {
            // Hosts are looked up by id through the UI application; a host that cannot be found
            // keeps its pair. A found host whose family-and-type name is not in supportedTypeNames
            // has its pair removed, and the list must be non-null.
            List<ElementPair> toRemove = new List<ElementPair>();

            foreach (ElementPair pelreLiaElementPair in Elements)
            {
                if (pelreLiaElementPair != null)
                {
                    //Hosts are from links!
                    Element findElementByLinkedId = CollectorUtils.GetElement(CutDocumentsManager.uiApp, pelreLiaElementPair.HostElement.Id);
                    if (findElementByLinkedId != null)
                    {
                        string findElementTypeName = ElementInfoUtils.GetFamilyAndTypeName(findElementByLinkedId);

                        //Missing loadable family types
                        if (!supportedTypeNames.Contains(findElementTypeName))
                        {
                            toRemove.Add(pelreLiaElementPair);
                        }
                    }
                }
            }

            foreach (ElementPair elPair in toRemove)
            {
                if (elPair != null)
                {
                    Elements.Remove(elPair);
                }
            }
        }
        #endregion:Filters

        #region Check Openings on Close form
        /// <summary>
        /// Merges the in-memory working copy into the stored openings by Id and saves the result.
        /// Stored entries missing from the working copy are dropped, working entries missing from
        /// storage are added, and entries changed in this session replace their stored version.
        /// Example: stored ids 1,2,3 and working ids 2,3,4 give 2,3,4. It does nothing unless
        /// check4Delete is set and a working copy exists.
        /// </summary>
        public void CheckOpeninhsOnClose()
        {
            if (check4Delete && check4DeletedCutOuts != null)
            {
                ElementPairCollection curentCutOuts = ElementPairCollection.DeserializeSchemaLocalOrLinked(CutDocumentsManager.uiApp, ref check4DeleteIsLinkedProjectInfo);

                if (curentCutOuts != null)
                {
                    //COR-2127 - PelreLia_Cut Out Id matching started
                    for (int idx = curentCutOuts.ElementPairs.Count - 1; idx >= 0 ; idx--)
                    {
                        ElementPair cutOutPI = curentCutOuts.ElementPairs[idx];
                        
                        if(cutOutPI != null)
                        {
                            if(!check4DeletedCutOuts.ElementPairs.Any(x => x.Id == cutOutPI.Id))
                            {
                                curentCutOuts.ElementPairs.RemoveAt(idx); //Deleted by User
                            }
                        }
                    }

                    foreach (ElementPair cutOut in check4DeletedCutOuts.ElementPairs)
                    {
                        if (cutOut != null)
                        {
                            if(!curentCutOuts.ElementPairs.Any(x => x.Id == cutOut.Id))
                            {
                                curentCutOuts.ElementPairs.Add(cutOut); //Created by User
                            }
                        }
                    }

                    foreach (ElementPair cutOut in check4DeletedCutOuts.ElementPairs)
                    {
                        try
                        {
                            if (cutOut.changedInSession)
                            {
                                // FindIndex returns -1 for an entry not in the merged list, and
                                // the indexer then throws; the catch skips that entry.
                                int idx = curentCutOuts.ElementPairs.FindIndex(x => x.Id == cutOut.Id);
                                curentCutOuts.ElementPairs[idx] = cutOut; //COR-2127 - Replacement with modified PelreLia_Openings - for Min/Max Slicing as exmple - single modification is detected
                            }
                        }
                        catch { } //Adding new cut out phase - dont have yet Id - will come on next save
                    }
                    //COR-2127 - PelreLia_Cut Out Id matching ended

                    curentCutOuts.SerializeShemaLocalOrLinked(CutDocumentsManager.CurrentProjectDocument, this.check4DeleteIsLinkedProjectInfo);
                }
            }
        }
        #endregion


        #region Remove method
        /// <summary>
        /// Removes the first occurrence of each non-null pair in lDelete from Elements; pairs not
        /// present are ignored, and null entries in Elements are never removed here.
        /// </summary>
        public void RemoveElements(List<ElementPair> lDelete)
        {
            foreach (ElementPair elPair in lDelete)
            {
                if (elPair != null)
                {
                    Elements.Remove(elPair);
                }
            }
        }
        #endregion
    }
}
