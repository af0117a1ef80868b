/*
 * Single-row family search control that reports results through a caller-supplied delegate instead
 * of keeping them. Setup goes through SetuiApp, SetFamilyIdHash, SetAssemblyCategoryId,
 * SetSearchCallback and the two InitializeDefault methods. A search then starts either from the
 * Filter button or from SearchBySearchRequest, which replays a stored request and copies it back
 * into the controls. FilterAssemblys chooses the candidate set: the stored family ids, or families
 * gathered from the active document by GetAssembliesForReplace. Each search path ends by invoking
 * the callback with the resulting id set and the request used.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Mui;
using NordeMex.ElementUtils;
using System.Linq;

using Autodesk.Revit.UI;
using System.Windows.Forms;


namespace FenveRex.Extentions.Common.Controls
{
    public partial class FamilySearchControl1 : UserControl
    {
        public HashSet<string> SearchTypes
        {
            get { return _searchTypes; }
            set { _searchTypes = value; }
        }

        public HashSet<string> SearchCondition
        {
            get { return _searchCondition; }
            set { _searchCondition = value; }
        }

        HashSet<ElementId> _familyIdHash;

        private HashSet<string> _searchTypes;
        private HashSet<string> _searchCondition;

        /// <summary>
        /// Invoked through DynamicInvoke with two arguments, the id set and then the
        /// SearchRequestManager, so the delegate given to SetSearchCallback must take parameters of
        /// those types in that order and must be set before any search runs.
        /// </summary>
        private Delegate _returnCallback;

        /// <summary>
        /// When true, searches run over GetAssembliesForReplace instead of _familyIdHash.
        /// </summary>
        private bool _filterAssemblys;

        public bool FilterAssemblys
        {
            get { return _filterAssemblys; }
            set { _filterAssemblys = value; }
        }

        /// <summary>
        /// Stored by SetAssemblyCategoryId and passed to GetAssembliesForReplace.
        /// </summary>
        private ElementId _assemblyCategoryId;
        private UIApplication _uiApp;



        /// <summary>
        /// Localized texts are applied after InitializeComponent, because the child controls must
        /// exist before their text can be set.
        /// </summary>
        public FamilySearchControl1()
        {
            InitializeComponent();
            if (!DesignMode)
            {
                Localization.SetControlsText(this);
            }
        }

        /// <summary>
        /// Binds two localized type names, then selects the family-name entry explicitly so the
        /// default does not depend on the set's enumeration order.
        /// </summary>
        public void InitializeDefaultSearchTypes()
        {
            _searchTypes = new HashSet<string>();
            _searchTypes.Add(Localization.GetString("comboBoxItemSearchControlSearchFamilyName"));
            _searchTypes.Add(Localization.GetString("comboBoxItemSearchControlSearchFamilyTypeName"));
            comboBoxSearchType.DataSource = _searchTypes.ToList<string>();
            comboBoxSearchType.SelectedItem = Localization.GetString("comboBoxItemSearchControlSearchFamilyName");
        }

        public void SetuiApp(UIApplication uiApp)
        {
            _uiApp = uiApp;
        }

        public void SetFamilyIdHash(HashSet<ElementId> familyIdHash)
        {
            _familyIdHash = familyIdHash;
        }

        public void SetAssemblyCategoryId(ElementId categoryId)
        {
            _assemblyCategoryId = categoryId;
        }

        /// <summary>
        /// Binds the eight localized conditions and preselects Contains; texts that localize
        /// identically collapse in the set.
        /// </summary>
        public void InitializeDefaultSearchCondition()
        {
            _searchCondition = new HashSet<string>();
            _searchCondition.Add(Localization.GetString("comboBoxItemSearchEquals"));
            _searchCondition.Add(Localization.GetString("comboBoxItemSearchDoesNotEqual"));
            _searchCondition.Add(Localization.GetString("comboBoxItemSearchContains"));
            _searchCondition.Add(Localization.GetString("comboBoxItemSearchDoesNotContain"));
            _searchCondition.Add(Localization.GetString("comboBoxItemSearchBeginsWith"));
            _searchCondition.Add(Localization.GetString("comboBoxItemSearchDoesNotBeginWith"));
            _searchCondition.Add(Localization.GetString("comboBoxItemSearchEndsWith"));
            _searchCondition.Add(Localization.GetString("comboBoxItemSearchDoesNotEndWith"));
            comboBoxFilterTerm.DataSource = _searchCondition.ToList<string>();
            comboBoxFilterTerm.SelectedItem = Localization.GetString("comboBoxItemSearchContains");

        }

        

        /// <summary>
        /// Builds the request from the current control values. In family mode, blank or
        /// whitespace-only text skips SearchManager; otherwise, and in assembly mode regardless of
        /// the text, the search runs and a null result is replaced by an empty set, so the callback
        /// never gets null from a search.
        /// </summary>
        private void buttonSearch_Click(object sender, EventArgs e)
        {
            SearchRequestManager searchRequest = new SearchRequestManager();
            searchRequest.SearchType = comboBoxSearchType.SelectedItem.ToString();
            searchRequest.SearchCondition = comboBoxFilterTerm.SelectedItem.ToString();
            searchRequest.SearchText = textBoxSearch.Text;

            if (!FilterAssemblys)
            {
                //filter the family data
                if (!String.IsNullOrWhiteSpace(searchRequest.SearchText))
                {
                    SearchManager searchManager = new SearchManager(_familyIdHash, searchRequest, _uiApp);
                    HashSet<ElementId> elemsMatch = searchManager.Search();
                    if (elemsMatch != null)
                    {
                        _returnCallback.DynamicInvoke(elemsMatch, searchRequest);
                    }
                    else
                    {
                        elemsMatch = new HashSet<ElementId>();
                        _returnCallback.DynamicInvoke(elemsMatch, searchRequest);
                    }
                    
                }
                else
                {
                    // No text means no filter: the caller receives the stored family id set
                    // unchanged.
                    _returnCallback.DynamicInvoke(_familyIdHash, searchRequest);
                }
            }
            else
            {
                //get the data from the replacer
                HashSet<ElementId> assmeblyTemplates = GetAssembliesForReplace(_assemblyCategoryId);
                SearchManager searchManager = new SearchManager(assmeblyTemplates, searchRequest, _uiApp);
                HashSet<ElementId> elemsMatch = searchManager.Search();
                if (elemsMatch != null)
                {
                    _returnCallback.DynamicInvoke(elemsMatch, searchRequest);
                }
                else
                {
                    elemsMatch = new HashSet<ElementId>();
                    _returnCallback.DynamicInvoke(elemsMatch, searchRequest);
                }
            }
        }

        /// <summary>
        /// Replays a stored request without the blank-text shortcut of the button handler, invokes
        /// the callback, and only afterwards writes the request's type, condition and text into the
        /// controls so the visible state matches what was searched.
        /// </summary>
        public void SearchBySearchRequest(SearchRequestManager searchRequest)
        {
            if (!FilterAssemblys)
            {
                SearchManager searchManager = new SearchManager(_familyIdHash, searchRequest, _uiApp);
                HashSet<ElementId> elemsMatch = searchManager.Search();
                if (elemsMatch != null)
                {
                    _returnCallback.DynamicInvoke(elemsMatch, searchRequest);
                }
                else
                {
                    elemsMatch = new HashSet<ElementId>();
                    _returnCallback.DynamicInvoke(elemsMatch, searchRequest);
                }

                //update the controls
                comboBoxSearchType.SelectedItem = searchRequest.SearchType;
                comboBoxFilterTerm.SelectedItem = searchRequest.SearchCondition;
                textBoxSearch.Text = searchRequest.SearchText;
            }
            else
            {
                HashSet<ElementId> assmeblyTemplates = GetAssembliesForReplace(_assemblyCategoryId);
                SearchManager searchManager = new SearchManager(assmeblyTemplates, searchRequest, _uiApp);
                HashSet<ElementId> elemsMatch = searchManager.Search();
                if (elemsMatch != null)
                {
                    _returnCallback.DynamicInvoke(elemsMatch, searchRequest);
                }
                else
                {
                    elemsMatch = new HashSet<ElementId>();
                    _returnCallback.DynamicInvoke(elemsMatch, searchRequest);
                }

                //update the controls
                comboBoxSearchType.SelectedItem = searchRequest.SearchType;
                comboBoxFilterTerm.SelectedItem = searchRequest.SearchCondition;
                textBoxSearch.Text = searchRequest.SearchText;
            }

        }
        

        /// <summary>
        /// Stores the delegate that receives every search result; see _returnCallback for its
        /// expected signature.
        /// </summary>
        public void SetSearchCallback(Delegate d)
        {
            _returnCallback = d;
        }


        /// <summary>
        /// Resolves each stored id in the active document and returns names of Family elements
        /// only, skipping null ids and other element kinds.
        /// </summary>
        public List<string> FormatFamilyNameList()
        {
            List<string> retval = new List<string>();

            if (_familyIdHash != null)
            {
                Document doc = _uiApp.ActiveUIDocument.Document;
                foreach (ElementId fid in _familyIdHash)
                {
                    if (fid != null)
                    {
                        Element fe = CollectorUtils.GetElement(doc, fid);
                        if (fe != null && fe is Family)
                        {
                            Family f = fe as Family;
                            retval.Add(f.Name);
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Collects element types in the Windows built-in category of the active document and keeps
        /// the family of each FamilySymbol whose family has FAMILY_WORK_PLANE_BASED equal to 0 and
        /// whose type has both a width and a height parameter. Several symbols of one family add
        /// its id once, since the result is a set.
        /// </summary>
        private HashSet<ElementId> GetAssembliesForReplace(ElementId categoryId)
        {
            HashSet<ElementId> retval = new HashSet<ElementId>();
            //collect the category
            FilteredElementCollector collector = new FilteredElementCollector(_uiApp.ActiveUIDocument.Document);
            IList<Element> famTypes = collector.OfCategory(BuiltInCategory.OST_Windows).WhereElementIsElementType().ToElements();
            Dictionary<ElementId, Family> assmeblyTemplates = new Dictionary<ElementId, Family>();
            foreach (Element e in famTypes)
            {
                if (e != null && e is FamilySymbol)
                {
                    FamilySymbol fs = e as FamilySymbol;
                    Family f = fs.Family;
                    Parameter p = ParameterUtils.GetParameter(f, BuiltInParameter.FAMILY_WORK_PLANE_BASED);
                    if (p != null)
                    {
                        int partOrAsmily = p.AsInteger();
                        if (partOrAsmily == 0)
                        {
                            Parameter pWidthFamily = ParameterUtils.GetParameter(f, BuiltInParameter.FAMILY_WIDTH_PARAM);
                            Parameter pDepthFamily = ParameterUtils.GetParameter(f, BuiltInParameter.FAMILY_HEIGHT_PARAM);
                            Parameter pWidth = ParameterUtils.GetParameter(e, BuiltInParameter.FAMILY_WIDTH_PARAM);
                            Parameter pDepth = ParameterUtils.GetParameter(e, BuiltInParameter.FAMILY_HEIGHT_PARAM);
                            Double width = pWidth != null ? pWidth.AsDouble() : 0.0;
                            Double depth = pDepth != null ? pDepth.AsDouble() : 0.0;
                            // A missing parameter counts as 0.0, and types whose width and height
                            // are both under 0.0001 in magnitude are skipped. Example: width 0.5
                            // with no height parameter passes this test but fails the next one,
                            // because pDepth is null.
                            if (Math.Abs(width) < 0.0001 && Math.Abs(depth) < 0.0001)
                            { continue; }
                            if (pWidth != null && pDepth != null)
                            {
                                retval.Add(f.Id);
                            }
                        }
                    }
                }
            }
            return retval;
        }
    }
}
