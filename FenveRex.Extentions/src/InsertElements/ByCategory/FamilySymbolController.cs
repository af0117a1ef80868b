/*
 * Gives the family-type browser fixed settings: a constant parameter-selection file, default
 * insert-rule and host-type columns, and a default filter of Family, Type and host type. It also
 * attaches to each element the insert rules matching RelatedCategory and the element's hosting
 * behavior. The rules configuration is deserialized on first use and cached.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using FenveRex.Extentions.Utilities;
using Autodesk.Revit.UI;
using NordeMex.ElementUtils;
using FenveRex.Extentions.Common.Interfaces;
using FenveRex.Extentions.InsertElements.ByCategory.RulesConfiguration;
using RevitId = Autodesk.Revit.DB.ElementId;
using ElementFilter = FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilter;
using Group = FenveRex.Extentions.Common.Controls.DataSerializations.Group;
using Field = FenveRex.Extentions.Common.Controls.DataSerializations.Field;

namespace FenveRex.Extentions.InsertElements.ByCategory
{
    public class FamilySymbolController : ElementInfoControlerModify2, IModifyElementsController2 
    {
        public Category RelatedCategory;
        /// <summary>
        /// Null until the first SetRulesConfiguration call, then reused for every later call.
        /// </summary>
        private RulesConfiguration.RulesConfiguration _rulesConfiguration;
        private System.Windows.Forms.ContextMenuStrip _contextMenuStripGrid;
        private string _selectedParameters_FileName = "ie_SelectedParameters.xml";


        /// <summary>
        /// These static names serve both as grid column names and as keys of the ElementInfoCS
        /// additional properties.
        /// </summary>
        public static string InsertRule_ParameterName = "res_InsertRule";
        public static string HostType_ParameterName = "res_HostType";
        public static string ConfigurationRulesList_ParameterName = "ConfigurationRulesList";
        public static string SelectedConfigurationRule_ParameterName = "SelectedConfigurationRule";
        public static string RulesConfigurationFileName = "_RulesConfiguration1.xml";

        public void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            
        }

        /// <summary>
        /// Adds an insert-rule field and a host-type field, each assigned to the given grouping
        /// group, to the filter, then serializes the two parameter definitions to
        /// selectedParametersFileName.
        /// </summary>
        public override void SetDefaultSelectedParameters(Group groupingSelectedParameters, ref ElementFilter elementFilter)
        {
            List<ParameterInfo> defaultParemetersList = new List<ParameterInfo>();
            defaultParemetersList.Add(new ParameterInfo(InsertRule_ParameterName, StorageType.String, "globalCaptionInsertRule"));
            defaultParemetersList.Add(new ParameterInfo(HostType_ParameterName, StorageType.String, "globalCaptionHostType"));

            foreach (var dpi in defaultParemetersList)
            {
                var defaultGridElementField = new Field();
                defaultGridElementField.Name = dpi.Name;
                defaultGridElementField.mlCode = dpi.mlCode;
                defaultGridElementField.GroupCollection = new List<string>();
                defaultGridElementField.GroupCollection.Add(groupingSelectedParameters.Name);
                elementFilter.Fields.Add(defaultGridElementField);
            }

             ApplicationData.SerializeXml(defaultParemetersList, selectedParametersFileName);
        }

        /// <summary>
        /// Replaces whatever filterSelected held with Family, Type and host type in the "Common"
        /// group, and serializes that choice through the filter.
        /// </summary>
        public override void SetDefaultFilterSelected(ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            filterSelected = new ElementFilterSelected();
            filterSelected.Fields = new List<string>();
            filterSelected.Groups = new List<string>();
            filterSelected.Fields.Add("Family");
            filterSelected.Fields.Add("Type");
            filterSelected.Fields.Add(HostType_ParameterName);
            filterSelected.Groups.Add("Common");
            filter.SerializeSelected(filterSelected);
        }

        /// <summary>
        /// Ignores every argument and leaves selectedCategoriesName and message unchanged.
        /// </summary>
        public override string GetCategorySelectedParameterXmlFile(HashSet<RevitId> categories, SelElementSet elements, 
            ref string selectedCategoriesName, ref string message, 
                                                        UIApplication uiApp = null, HashSet<int> categoryIds = null)
        {
            return _selectedParameters_FileName;
        }

        /// <summary>
        /// Uses the current RelatedCategory on each call, so a category set after the cache loads
        /// still takes effect.
        /// </summary>
        public void SetRulesConfiguration(ref ElementInfoCS ei, FamilyHostingBehavior familyHostingBehavior)
        {
            if (this._rulesConfiguration == null)
                this._rulesConfiguration = RulesConfiguration.RulesConfiguration.Deserialize();
            var rules = this._rulesConfiguration.GetRules(this.RelatedCategory, familyHostingBehavior);

            ei.AddOrRefreshAdditionalProperty(ConfigurationRulesList_ParameterName, rules);
        }
    }
}
