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
    /// modeless (on the host's Idling) or as a dialog. Laid out and kept between sessions as
    /// MappingUtilities/Forms/MODIFY2_Mapping, whose designer names its form MODIFY2_TEST.
    /// </summary>
    public class MODIFY2_TEST : System.Windows.Forms.Form, F1Help
    {
        Autodesk.Revit.UI.UIApplication uiApp;
        public string BidLibraryLocation;
        public FormExitCodes ExitCode;
        public ElementInfoControlerModify2 FormController;
        public Common.Controls.Modify2.Controllers.MultiConfigurationController2 FormMultiConfigurationController;
        string selectedCategoriesName;
        public HashSet<int> CategoryIds;
        public bool MinimizeFormOnAdjustView;
        public bool RefreshActiveViewAfterFormIsActivated;
        public bool CheckForScheduleColumns;
        public bool ExcludeFormulasForCalculatingValue;
        public bool RestoreState = false;
        // The element browser offers the data reader's menu in this form unless it is cleared.
        public bool _createAdditionalMenuForDataReader = true;
        public List<ParameterInfo> FormDefaultParameters;
        public Dictionary<string, List<string>> FormDefaultGrouping;
        public Func<Element, bool> FilterElementFunction;
        public Action<ElementInfoCS> CollectAdditionalInfoForElement;

        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.Button buttonAdjustView;
        public System.Windows.Forms.Button buttonCancel;
        public System.Windows.Forms.Button buttonOK;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanelSuper;
        public ElementBrowserModify2 elementBrowser;

        public MODIFY2_TEST()
        {
            InitializeComponent();

            if (!this.DesignMode)
            {
                Localization.SetControlsText(this);

                Localization.SetControlText(elementBrowser.bidBrowser);

                this.buttonAdjustView.Text = Localization.GetString("buttonAdjustView");
                this.buttonCancel.Text = Localization.GetString("buttonCancel");
                this.buttonOK.Text = Localization.GetString("buttonOK");
            }
        }

        // The library that the form's commands read (the normatives), as Runner hands it in.
        public string LibraryLocation
        {
            get { return BidLibraryLocation; }
        }

        /// <summary>
        /// The field groups that the grouping and filter saved for the parameters file need, read
        /// through the form's controller.
        /// </summary>
        public ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, bool getAllGroups = false)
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
        /// Openings (step 9): prepares the form without showing it, as ShowDialogModless does, with the browser in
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
            this.uiApp = uiApp;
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

                if (elementBrowser.Init(uiApp, allDocuments, elements, selectedElements, this.CategoryIds, true, ref selectedCategoriesName, false) == false)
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

        /// <summary>
        /// With false the pick button stays visible but disabled. With true it is disposed and
        /// removed from the UI.
        /// </summary>
        public void DissablePickCategoriesButton(bool destrouButton = false)
        {
            if (this.elementBrowser.bidBrowser.GenericButton1 != null && destrouButton == false)
            {
                this.elementBrowser.bidBrowser.GenericButton1.Visible = true;
                this.elementBrowser.bidBrowser.GenericButton1.Enabled = false;
                return;
            }
            if (this.elementBrowser.bidBrowser.GenericButton1 != null && destrouButton)
            {
                try
                {
                    this.elementBrowser.bidBrowser.GenericButton1.Dispose();
                }
                catch
                {
                }
            }
        }

        void MODIFY2_TEST_Shown(object sender, EventArgs e)
        {
            if (RestoreState == true)
            {
                this.elementBrowser.RestoreFormState();
            }
        }

        private void MODIFY2_TEST_Load(object sender, EventArgs e)
        {
            SetPosition();
            this.WindowState = FormWindowState.Normal;

            if (this.FormMultiConfigurationController != null && this.FormMultiConfigurationController.SortFilterController != null)
            {
                this.FormMultiConfigurationController.SetSortFilter();
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            if (this.RefreshActiveViewAfterFormIsActivated)
            {
                this.elementBrowser._bem.SelectElementsInProject(true);
            }
        }

        void MODIFY2_TEST_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveFormLocation();

            if (elementBrowser != null && elementBrowser._bem != null && elementBrowser._bem.CheckBoxDynamicSectionBox != null && this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                ElementBrowserModify2.dynamicCheckboxCheckedSessionVar = elementBrowser._bem.CheckBoxDynamicSectionBox.Checked;
            }

            try
            {
                if (elementBrowser != null && elementBrowser.bidBrowser != null && elementBrowser.bidBrowser.CheckBoxInverseTreeDependence != null)
                {
                    elementBrowser.bidBrowser.SetClashDepenedenceSessionValue();
                }
            }
            catch
            {
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            elementBrowser.ButtonCancelClicked();
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// When modal, the dialog either minimizes or closes with ExitCode set, so the caller can
        /// adjust the view. When not modal, it refreshes the grid in place.
        /// </summary>
        public void buttonAdjustView_Click(object sender, EventArgs e)
        {
            if (this.Modal == true)
            {
                ExitCode = FormExitCodes.OptimizeView;

                if (this.MinimizeFormOnAdjustView)
                {
                    this.WindowState = FormWindowState.Minimized;
                }
                else
                {
                    this.Close();
                }
            }
            else
            {
                elementBrowser.RefreshDataHEAVY(false, true);
            }
        }

        public static int height, width;
        private static int splitterDistance, locationX, locationY;
        private void SetPosition()
        {
            if (locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(width, height);

                try
                {
                    elementBrowser.bidBrowser.splitContainer1.SplitterDistance = splitterDistance;
                }
                catch
                {
                }
            }
            else
            {
                this.Location = new System.Drawing.Point(100, 100);
            }
        }

        private void SaveFormLocation()
        {
            locationX = this.Location.X;
            locationY = this.Location.Y;
            height = this.Height;
            width = this.Width;
            try
            {
                splitterDistance = elementBrowser.bidBrowser.splitContainer1.SplitterDistance;
            }
            catch
            {
            }
        }

        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanelSuper = new System.Windows.Forms.TableLayoutPanel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.elementBrowser = new ElementBrowserModify2();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonAdjustView = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelSuper.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // elementBrowser
            // 
            this.elementBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementBrowser.bidBrowser.tableLayoutPanelButtons.Controls.Add(this.tableLayoutPanel1, 4, 0);
            this.elementBrowser.Margin = new System.Windows.Forms.Padding(0);
            this.elementBrowser.Name = "elementBrowser";
            this.elementBrowser.TabIndex = 0;
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonAdjustView
            // 
            this.buttonAdjustView.AutoSize = true;
            this.buttonAdjustView.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonAdjustView.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonAdjustView.Name = "buttonAdjustView";
            this.buttonAdjustView.TabIndex = 0;
            this.buttonAdjustView.Text = "Adjust View";
            this.buttonAdjustView.UseVisualStyleBackColor = true;
            this.buttonAdjustView.Click += new System.EventHandler(this.buttonAdjustView_Click);
            // 
            // tableLayoutPanelSuper
            // 
            this.tableLayoutPanelSuper.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSuper.Padding = new System.Windows.Forms.Padding(8, 8, 8, 4);
            this.tableLayoutPanelSuper.ColumnCount = 1;
            this.tableLayoutPanelSuper.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSuper.Controls.Add(this.elementBrowser, 0, 0);
            this.tableLayoutPanelSuper.Name = "tableLayoutPanelSuper";
            this.tableLayoutPanelSuper.RowCount = 1;
            this.tableLayoutPanelSuper.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSuper.TabIndex = 10;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonOK, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonAdjustView, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // MODIFY2_TEST
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(950, 377);
            this.Controls.Add(this.tableLayoutPanelSuper);
            this.Name = "MODIFY2_TEST";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "MODIFY2_TEST";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MODIFY2_TEST_FormClosing);
            this.Load += new System.EventHandler(this.MODIFY2_TEST_Load);
            this.Shown += new System.EventHandler(this.MODIFY2_TEST_Shown);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OpenHelp);
            this.tableLayoutPanelSuper.ResumeLayout(false);
            this.tableLayoutPanelSuper.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
