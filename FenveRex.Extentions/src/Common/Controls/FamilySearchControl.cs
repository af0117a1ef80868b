/*
 * Windows Forms user control that gathers a search type, a match condition and search text, plus
 * an optional second row of the same, into a SearchRequestManager and runs SearchManager over the
 * ids in FamilyIdHash. InitializeDefaultSearchTypes and InitializeDefaultSearchCondition must run
 * before the Filter button is used, because the click handler reads the selected items of the
 * combo boxes those methods bind.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Mui;
using NordeMex.ElementUtils;
using System.Linq;

using Autodesk.Revit.UI;


namespace FenveRex.Extentions.Common.Controls
{
    public partial class FamilySearchControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Assigning a new set only replaces the field; the combo box keeps showing whatever
        /// InitializeDefaultSearchTypes bound.
        /// </summary>
        public HashSet<string> SearchTypes
        {
            get { return _searchTypes; }
            set { _searchTypes = value; }
        }

        /// <summary>
        /// Same rule as SearchTypes: comboBoxFilterTerm is not rebound when this is assigned.
        /// </summary>
        public HashSet<string> SearchCondition
        {
            get { return _searchCondition; }
            set { _searchCondition = value; }
        }

        /// <summary>
        /// May be null, in which case FormatFamilyNameList returns an empty list.
        /// </summary>
        HashSet<ElementId> _familyIdHash;

        public HashSet<ElementId> FamilyIdHash
        {
            get { return _familyIdHash; }
            set { _familyIdHash = value; }
        }

        private HashSet<string> _searchTypes;
        private HashSet<string> _searchCondition;

        UIApplication _uiApp;

        public FamilySearchControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Binds a list built from the set, so later edits to _searchTypes do not change the shown
        /// items.
        /// </summary>
        public void InitializeDefaultSearchTypes()
        {
            _searchTypes = new HashSet<string>();
            _searchTypes.Add(Localization.GetString("comboBoxItemSearchControlSearchFamilyName"));
            comboBoxSearchType.DataSource = _searchTypes.ToList<string>();
        }

        /// <summary>
        /// The set drops repeated texts, so if two keys localize to the same string the list shows
        /// fewer than eight conditions.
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
        }

        /// <summary>
        /// The And properties are filled only when the second text box holds text; otherwise they
        /// keep their default null.
        /// </summary>
        private void buttonSearch_Click(object sender, EventArgs e)
        {
            SearchRequestManager searchRequest = new SearchRequestManager();
            searchRequest.SearchType = comboBoxSearchType.SelectedItem.ToString();
            searchRequest.SearchCondition = comboBoxFilterTerm.SelectedItem.ToString();
            searchRequest.SearchText = textBoxSearch.Text;
            if (textBoxSearchAnd.Text.Length > 0)
            {
                searchRequest.SearchTypeAnd = comboBoxSearchTypeAnd.SelectedItem.ToString();
                searchRequest.SearchConditionAnd = comboBoxFilterTermAnd.SelectedItem.ToString();
                searchRequest.SearchTextAnd = textBoxSearchAnd.Text;
            }
            SearchManager searchManager = new SearchManager(_familyIdHash, searchRequest, _uiApp);
            HashSet<ElementId> elemsMatch = searchManager.Search();
            if (elemsMatch != null) { return; }
            elemsMatch = new HashSet<ElementId>();
        }

        public void SetSearchCallback(Delegate d)
        {

        }

        /// <summary>
        /// Resolves each id in the active document and collects the names of Family elements only,
        /// skipping null ids and other element kinds; order follows the set's enumeration.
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
    }
}
