using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Enums;
using FenveRex.Extentions.Common.Interfaces;
using FenveRex.Extentions.Utilities;
using NordeMex.ElementExtentions;
using NordeMex.Global;
using NordeMex.GlobalConstants;
using Tallenex.Gui.Forms;
using Tallenex.Mui;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// The host form of the element browser (ElementBrowserModify2 with its BidBrowserModify2):
    /// Runner builds it, sets its fields, prepares it with ShowDialogModless and then shows it
    /// modeless (on the host's Idling) or as a dialog. It is the mapping dialog's form
    /// (MappingUtilities/Forms/MODIFY2_Mapping, whose designer names its form MODIFY2_TEST): its
    /// layout, buttons and kept position, without the mapping columns; OK closes with OK.
    /// </summary>
    public class MODIFY2_TEST : FenveRex.Extentions.MappingUtilities.Forms.MODIFY2_Mapping
    {
        string selectedCategoriesName;
        public bool CheckForScheduleColumns;
        public bool ExcludeFormulasForCalculatingValue;
        // The element browser offers the data reader's menu in this form unless it is cleared.
        public bool _createAdditionalMenuForDataReader = true;
        public List<ParameterInfo> FormDefaultParameters;
        public Dictionary<string, List<string>> FormDefaultGrouping;
        public Func<Element, bool> FilterElementFunction;
        public Action<ElementInfoCS> CollectAdditionalInfoForElement;

        // The library that the form's commands read (the normatives), as Runner hands it in.
        public string LibraryLocation
        {
            get { return BidLibraryLocation; }
        }

        /// <summary>
        /// The field groups that the grouping and filter saved for the parameters file need, read
        /// through the form's controller.
        /// </summary>
        public new ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, bool getAllGroups = false)
        {
            if (this.FormController != null && this.FormDefaultParameters != null && this.FormDefaultParameters.Count > 0)
            {
                this.FormController.FormDefaultParameters = this.FormDefaultParameters;
            }
            return (this.FormController ?? new ElementInfoControlerModify2()).GetAgregattedGroups(categorySelectedParametersXmlFile, getAllGroups, this.FormController);
        }

        public void SetLoadOptions(Modify2LoadOptions loadOptions)
        {
            elementBrowser.LoadOptions = loadOptions;
        }

        /// <summary>
        /// Openings: prepares the form without showing it, as ShowDialogModless does, with the browser in
        /// its openings mode (InitOpenings2) over the compared rows of the openings and their walls. False when
        /// there is nothing to show. refreshChanges is the openings' refresher (the form's controller has it).
        /// </summary>
        public bool ShowDialogOPENINGS2MODLESS(UIApplication uiApp, List<Tuple<ElementInfoCS, System.Data.DataRow>> dTuples,
            List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements,
            string categorySelectedParametersXmlFile, List<DocumentInfo> selectedLinkedDocumentInformationData,
            List<FenveRex.Extentions.Common.Openings.OpeningInfo> allOpenings, System.Data.DataTable elementRelations,
            System.Data.DataTable aditionalInfo, Action<bool> refreshChanges)
        {
            this.uiApp = uiApp;
            if (dTuples == null || dTuples.Count == 0)
                return false;
            elementBrowser.Init(categorySelectedParametersXmlFile);
            elementBrowser.BidLibraryLocation = this.BidLibraryLocation;
            if (this.FormController == null)
            {
                this.FormController = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            elementBrowser.controler = this.FormController;
            elementBrowser.InitOpenings2(uiApp, allDocuments, elements, selectedElements, this.CategoryIds, dTuples, ref selectedCategoriesName,
                selectedLinkedDocumentInformationData, allOpenings, elementRelations, aditionalInfo, true);
            if (this.elementBrowser.controler is IModifyElementsController2 controleris)
            {
                controleris.InitController(ref this.elementBrowser);
            }
            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser, true);
            }
            return true;
        }

        /// <summary>
        /// Prepares the form without showing it: the browser is filled with the selected elements
        /// (or, with nothing selected, with those of the categories that CategoryIds names or the
        /// user picks) and the controllers are joined to it. False when there is nothing to show;
        /// with onlySelected an empty selection gives false.
        /// </summary>
        public bool ShowDialogModless(UIApplication uiApp, string categorySelectedParametersXmlFile, bool onlySelected)
        {
            Document document = uiApp.ActiveUIDocument.Document;
            List<Document> allDocuments = new List<Document> { document };

            List<Element> picked = uiApp.ActiveUIDocument.Selection.Elements.Cast<Element>().ToList();
            if (onlySelected && picked.Count == 0)
                return false;
            List<ElementInfoCS> elements = ElementInfoCS.ConvertElementsToElementInfoCSList(document, picked, true, FilterElementFunction, CollectAdditionalInfoForElement);
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>(elements);

            Progress.Show(Localization.GetString("globalCaptionProceedingData"), true);
            Progress.ProgressMargue();
            try
            {
                elementBrowser.Init(categorySelectedParametersXmlFile);
                elementBrowser.BidLibraryLocation = this.BidLibraryLocation;

                if (this.FormController == null)
                {
                    this.FormController = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
                if (this.FormDefaultParameters != null && this.FormDefaultParameters.Count > 0)
                {
                    this.FormController.FormDefaultParameters = this.FormDefaultParameters;
                }
                if (this.FormDefaultGrouping != null)
                {
                    this.FormController.FormDefaultGrouping = this.FormDefaultGrouping;
                }
                elementBrowser.controler = this.FormController;

                // The browser runs outside the command's transactions: its element manager opens its own (useModlessBem).
                if (elementBrowser.Init(uiApp, allDocuments, elements, selectedElements, this.CategoryIds, true, ref selectedCategoriesName, true) == false)
                {
                    return false;
                }
            }
            finally
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
            }

            if (string.IsNullOrWhiteSpace(selectedCategoriesName) == false && selectedCategoriesName != GlobalConstantsBid.Default_Global)
            {
                this.Text = string.Concat(this.Text, GlobalConstantsBid.FormCaptionSeparator, selectedCategoriesName);
            }

            if (this.elementBrowser.controler is IModifyElementsController2 controleris)
            {
                controleris.InitController(ref this.elementBrowser);
            }

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser, true);
            }
            return true;
        }

        public MODIFY2_TEST()
        {
        }

        /// <summary>
        /// The interference check's results window (interferenceCheck): the form the clashes are shown in
        /// (ShowDialog with the clashes), first as a dialog, then again modeless.
        /// </summary>
        public MODIFY2_TEST(bool interferenceCheck) : this()
        {
            InterferenceCheck = interferenceCheck;
        }

        public bool InterferenceCheck;

        /// <summary>
        /// Shows the clashes of the interference check: each checked element with the elements it meets
        /// (elementsDictionary), their spaces and the run that found them, for the browser to check again.
        /// </summary>
        public DialogResult ShowDialog(UIApplication uiApp, Dictionary<Element, List<Element>> elementsDictionary, Dictionary<int, int> elementSpaceDictionary,
            FenveRex.Extentions.Utilities.InterferenceCheckInterferenceRun.I_InterferenceRun interferenceRunManager, string categorySelectedParametersXmlFile)
        {
            this.uiApp = uiApp;
            Document document = uiApp.ActiveUIDocument.Document;
            List<Document> allDocuments = new List<Document> { document };
            List<Element> clashing = elementsDictionary.Keys.Concat(elementsDictionary.Values.SelectMany(v => v)).Distinct().ToList();
            List<ElementInfoCS> elements = ElementInfoCS.ConvertElementsToElementInfoCSList(document, clashing, true, FilterElementFunction, CollectAdditionalInfoForElement);
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>(elements);

            elementBrowser.Init(categorySelectedParametersXmlFile);
            elementBrowser.BidLibraryLocation = this.BidLibraryLocation;
            if (this.FormController == null)
            {
                this.FormController = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            elementBrowser.controler = this.FormController;
            if (elementBrowser.Init(uiApp, elementsDictionary, allDocuments, elements, selectedElements, this.CategoryIds, true, ref selectedCategoriesName,
                elementSpaceDictionary, interferenceRunManager) == false)
            {
                return DialogResult.Cancel;
            }
            if (this.elementBrowser.controler is IModifyElementsController2 controleris)
            {
                controleris.InitController(ref this.elementBrowser);
            }
            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser, true);
            }
            return base.ShowDialog();
        }

        protected override void buttonOK_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }
    }
}
