/*
 * A dialog that hosts an ElementBrowserAQ1 grid of Revit elements, with an adjust-view button and
 * a close button. The constructor that takes a UIApplication hides several browser menu options
 * and initialises the browser from a parameter XML file. One of the two ShowDialog overloads is
 * then used. The list-taking one sets the browser's controller, loads the elements and wires the
 * optional multi-configuration controller and schedulable-field colouring before showing the form.
 * The static bounds fields are shared by every instance: Load reads them and FormClosing writes
 * them. After the dialog returns, the caller can read ExitCode to tell the adjust-view button from
 * a plain close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.Geometry;
using NordeMex.ElementExtentions;
using Tallenex.Gui.Forms;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using FenveRex.Extentions.Common.Interfaces;
using NordeMex.Utilities;
using FenveRex.Extentions.Migrate2013.Schedules;
using Tallenex.Mui;
using FenveRex.Extentions.Utilities;
using Font = System.Drawing.Font;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using NordeMex.DebugUtilities;

namespace FenveRex.Extentions.BID.AnalyzeQuantities
{
    /// <summary>
    /// FormAnalyseQuantities1
    /// </summary>
    public class FormAnalyseQuantities1 : System.Windows.Forms.Form, IBidBrowserForm, F1Help, IExitCodes
    {
        #region Variables and Constants

        /// <summary>
        /// These are static so the last position and size carry over to the next instance in the
        /// same session. An X of zero means no window has closed yet.
        /// </summary>
        private static int locationX;
        private static int locationY;
        private static int height;
        private static int width;
        private AnalyseQuantities1 _caller;
        private UIApplication _uiApp;
        private Autodesk.Revit.DB.Document _dbDocument;

        /// <summary>
        /// Defaults to Undefined because that member is zero. In this form only the adjust-view
        /// button sets it, so RefreshData is never assigned here.
        /// </summary>
        public ExitCodes ExitCode;

        /// <summary>
        /// Passed unchanged to Utilities.SetRowFilter. A new instance starts with false, and
        /// without setUiData nothing in this form changes it.
        /// </summary>
        public bool ClearSelect;
        /// <summary>
        /// Optional and public, so it must be set before Load or the list-taking ShowDialog runs.
        /// When null, those methods and CloseDataRefresh skip all sort-filter, checkbox and width
        /// handling.
        /// </summary>
        public MultiConfigurationController2 FormMultiConfigurationController;

        /// <summary>
        /// Read only in Load, and only when FormMultiConfigurationController is set. Otherwise it
        /// has no effect.
        /// </summary>
        public bool ShowSelectCategories = false;

        private System.ComponentModel.IContainer components;
        public ElementBrowserAQ1 elementBrowser;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonAdjustView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOKCancel;

        /// <summary>
        /// Must be set before the list-taking ShowDialog, which is the only place it is read.
        /// </summary>
        public bool CheckForScheduleColumns;

        #endregion Variables and Constants
        #region Constructors

        public FormAnalyseQuantities1()
        {
            InitializeComponent();
            if (!this.DesignMode)
            {
                // Runs after InitializeComponent, so the controls whose text it sets already
                // exist.
                Localization.SetControlsText(this);
                this.HelpRequested += new HelpEventHandler(OpenHelp);
                this.buttonCancel.Text = Mui.Localization.GetString("buttonOK");
                this.buttonAdjustView.Text = Mui.Localization.GetString("buttonAdjustView");
                // The handler casts the sender to a string, so this event must be raised with the
                // category names as its sender.
                this.elementBrowser.SelectedCategoriesChanged += this.SelectedCategoriesChanged;
            }
        }

        /// <summary>
        /// The sender is the category names as a string, not a control. An empty or whitespace
        /// value restores the plain localized title. Any failure is swallowed so the title update
        /// never breaks the browser.
        /// </summary>
        public void SelectedCategoriesChanged(object sender, EventArgs e)
        {
            try
            {
                // A non-string sender makes the cast throw. The empty catch then leaves the title
                // as it was.
                string categoryNames = (string)sender;
                if (!String.IsNullOrWhiteSpace(categoryNames))
                {
                    // For example, with categoryNames "Walls, Doors" the title becomes the
                    // localized form name followed by " - Walls, Doors".
                    this.Text = Mui.Localization.GetString(this.Name) + " - " + categoryNames;
                }
                else
                {
                    this.Text = Mui.Localization.GetString(this.Name);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor so localization and the category handler are in
        /// place before the browser is configured.
        /// </summary>
        public FormAnalyseQuantities1(UIApplication uiApp, AnalyseQuantities1 caller, string selectedParametersXmlFile)
            : this()
        {
            this._caller = caller;
            this._uiApp = uiApp;
            // ActiveUIDocument must be non-null here, otherwise construction fails with a null
            // reference.
            this._dbDocument = this._uiApp.ActiveUIDocument.Document;
            // A failure while hiding browser options is ignored, so Init still runs.
            try
            {
                elementBrowser.IncludeCalculateValue = false;
                elementBrowser.IncludeCopy = false;
                elementBrowser.IncludePaste = false;
                elementBrowser.IncludeCopyValue = false;
                elementBrowser.bidBrowser.menuItemDeleteRows.Visible = false;
            }
            catch
            {
            }
            // Called outside the try, so any exception from Init reaches whoever constructs the
            // form.
            elementBrowser.Init(selectedParametersXmlFile);
        }

        #endregion Constructors
        #region Events

        /// <summary>
        /// With setUiData, the current UI state is collected and restored on the first tree
        /// selection only. The handler removes itself, and ClearSelect stays false until then;
        /// SetRowFilter passes ClearSelect on.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowDialog(bool setUiData)
        {
            if (setUiData)
            {
                // Captures the browser state before the dialog opens. SetUiData in the tree
                // handler later restores it.
                this.elementBrowser.bidBrowser.CollectUiData();
                ClearSelect = false;
                this.elementBrowser.bidBrowser.TreeAfterSelect += new EventHandler(bidBrowser_TreeAfterSelect);
            }
            return base.ShowDialog();
        }

        private void bidBrowser_TreeAfterSelect(object sender, EventArgs args)
        {
            // Removing a freshly created delegate still works, because delegates match by target
            // and method. The handler therefore runs only once.
            this.elementBrowser.bidBrowser.TreeAfterSelect -= new EventHandler(bidBrowser_TreeAfterSelect);
            this.elementBrowser.bidBrowser.SetUiData();
            ClearSelect = true;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Both paths close the dialog with an OK result.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonAdjustView_Click(object sender, EventArgs e)
        {
            // The caller reads ExitCode to learn that the view should be adjusted. DialogResult is
            // left unchanged.
            this.ExitCode = ExitCodes.AdjustView;
            Close();
        }

        public void SetRowFilter(TreeNode node)
        {
            // Whatever ClearSelect holds at the moment of the call is used. Before the first tree
            // selection under setUiData it is false.
            Utilities.Utilities.SetRowFilter(this.elementBrowser, node, ClearSelect);
        }

        public void OpenHelp(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            // The sender and arguments are ignored. F1 reaches this through the HelpRequested
            // subscription in the constructor.
            ConfigAppDomain.ShowHelp();
        }

        private void FormAnalyseQuantities1_Load(object sender, EventArgs e)
        {
            SetPosition();
            if (FormMultiConfigurationController != null)
            {
                // The generic button shows only when a configuration controller exists and
                // ShowSelectCategories is set.
                this.elementBrowser.bidBrowser.GenericButton1.Visible = false;
                if (this.ShowSelectCategories)
                {
                    this.elementBrowser.bidBrowser.GenericButton1.Visible = true;
                }
                if (FormMultiConfigurationController.SortFilterController != null)
                {
                    // Load fires inside base.ShowDialog, so this runs after the InitController
                    // call in the list-taking ShowDialog.
                    FormMultiConfigurationController.SetSortFilter();
                }
            }
        }

        private void SetPosition()
        {
            // With no saved position, the window opens at 100,100 with its designer size.
            if (locationX != 0)
            {
                // Restores the size as well, so the designer size is used only for the first
                // window of the session.
                this.Location = new Point(locationX, locationY);
                this.Size = new Size(width, height);
            }
            else
            {
                this.Location = new Point(100, 100);
            }
        }

        private void FormAnalyseQuantities1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saved on closing so the next instance reopens at the same place and size.
            System.Drawing.Rectangle bounds = this.WindowState == FormWindowState.Normal ? this.Bounds : this.RestoreBounds;
            // For a maximized or minimized window the restore rectangle is stored, so the next
            // window opens at its normal size rather than full screen.
            locationX = bounds.X;
            locationY = bounds.Y;
            height = bounds.Height;
            width = bounds.Width;
        }

        public void CloseDataRefresh()
        {
            // Reloads the browser configuration first, then reapplies the sort filter, matching
            // what Load does.
            elementBrowser.RefreshConfiguration();
            if (FormMultiConfigurationController != null)
            {
                if (FormMultiConfigurationController.SortFilterController != null)
                {
                    FormMultiConfigurationController.SetSortFilter();
                }
            }
        }
        #endregion Events
        #region Initialization

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The OK button is created hidden. The OK/cancel panel is placed in column 4 of the
        /// browser's own button table.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelOKCancel = new System.Windows.Forms.TableLayoutPanel();
            this.elementBrowser = new global::FenveRex.Extentions.BID.AnalyzeQuantities.ElementBrowserAQ1();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonAdjustView = new System.Windows.Forms.Button();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanelOKCancel.SuspendLayout();
            this.SuspendLayout();
            // 
            // elementBrowser
            //
            this.elementBrowser.Dock = DockStyle.Fill;
            this.elementBrowser.bidBrowser.tableLayoutPanelButtons.Controls.Add(tableLayoutPanelOKCancel, 4, 0);
            this.elementBrowser.Location = new System.Drawing.Point(9, 9);
            this.elementBrowser.Margin = new System.Windows.Forms.Padding(0);
            this.elementBrowser.Name = "elementBrowser";
            this.elementBrowser.Size = new System.Drawing.Size(824, 376);
            this.elementBrowser.TabIndex = 0;
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel4.AutoSize = true;
            this.tableLayoutPanel4.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel4.ColumnCount = 3;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.Controls.Add(this.buttonCancel, 2, 0);
            this.tableLayoutPanel4.Controls.Add(this.buttonOK, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.buttonAdjustView, 0, 0);
            this.tableLayoutPanel4.Location = new System.Drawing.Point(572, 353);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(258, 29);
            this.tableLayoutPanel4.TabIndex = 5;
            // 
            // tableLayoutPanelOKCancel
            //
            this.tableLayoutPanelOKCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelOKCancel.AutoSize = true;
            this.tableLayoutPanelOKCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelOKCancel.ColumnCount = 3;
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonAdjustView, 0, 0);
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonCancel, 2, 0);
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonOK, 1, 0);
            this.tableLayoutPanelOKCancel.Location = new System.Drawing.Point(626, 383);
            this.tableLayoutPanelOKCancel.Name = "tableLayoutPanel4";
            this.tableLayoutPanelOKCancel.RowCount = 1;
            this.tableLayoutPanelOKCancel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelOKCancel.Size = new System.Drawing.Size(170, 29);
            this.tableLayoutPanelOKCancel.TabIndex = 4;
            // 
            // buttonCancel
            //
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(175, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            //
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(89, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Visible = false;
            // 
            // buttonAdjustView
            //
            this.buttonAdjustView.AutoSize = true;
            this.buttonAdjustView.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonAdjustView.Location = new System.Drawing.Point(3, 3);
            this.buttonAdjustView.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonAdjustView.Name = "buttonAdjustView";
            this.buttonAdjustView.Size = new System.Drawing.Size(80, 23);
            this.buttonAdjustView.TabIndex = 0;
            this.buttonAdjustView.Text = "Adjust View";
            this.buttonAdjustView.UseVisualStyleBackColor = true;
            this.buttonAdjustView.Click += new System.EventHandler(this.buttonAdjustView_Click);
            // 
            // FormAnalyseQuantities1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(842, 394);
            this.Controls.Add(this.tableLayoutPanel4);
            this.Controls.Add(this.elementBrowser);
            this.Name = "FormAnalyseQuantities1";
            this.ShowIcon = false;
            this.Text = "Analyse Quantities 1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormAnalyseQuantities1_FormClosing);
            this.Load += new System.EventHandler(this.FormAnalyseQuantities1_Load);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.tableLayoutPanelOKCancel.ResumeLayout(false);
            this.tableLayoutPanelOKCancel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion Initialization

        /// <summary>
        /// Returns Cancel without showing the form when the browser's Init reports failure.
        /// </summary>
        public DialogResult ShowDialog(List<Document> allDocuments, List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, ElementInfoControler controller)
        {
            // The marquee progress stays up while the browser loads and is hidden just before the
            // dialog opens.
            Progress.Show(Mui.Localization.GetString("globalCaptionProceedingData"), true);
            Progress.ProgressMargue();
            if (controller == null)
            {
                // With no controller supplied, a default one is built whose grouping file name is
                // the category file name prefixed with "groupingap_".
                elementBrowser.controler = new ElementInfoControlerModify2("groupingap_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile, null);
            }
            else
            {
                elementBrowser.controler = controller;
            }
            if (elementBrowser.Init(this._uiApp, allDocuments, elements, selectedElements) == false)
            {
                return DialogResult.Cancel;
            }
            // A ref argument must be a variable of exactly ElementBrowserModify2, so the
            // ElementBrowserAQ1 field is copied into a local of that type. A replacement made
            // through ref would land in the local, not in the field.
            IModifyElementsController2 controler2 = elementBrowser.controler as IModifyElementsController2;
            if (controler2 != null)
            {
                ElementBrowserModify2 browser = this.elementBrowser;
                controler2.InitController(ref browser);
            }
            ElementBrowserModify2 bidBrowser = this.elementBrowser;
            if (FormMultiConfigurationController != null)
            {
                if (bidBrowser != null)
                {
                    // Set before InitController so the formula refresh checkbox is created
                    // disabled.
                    FormMultiConfigurationController.ForceDisableCalculateFormulasRefreshCheckBox = true;
                    // The second argument is passed as true. It is the same browser instance the
                    // optional IModifyElementsController2 step received.
                    FormMultiConfigurationController.InitController(ref bidBrowser, true);
                }
            }
            // If anything in the width adjustment fails, it is swallowed and the form keeps its
            // current width.
            try
            {
                if (FormMultiConfigurationController != null)
                {
                    if (FormMultiConfigurationController._checkBoxUpdateParametersByFormulas != null)
                    {
                        // Widens the form by the checkbox width so the extra control fits without
                        // shrinking the grid.
                        this.Width = this.Width + FormMultiConfigurationController._checkBoxUpdateParametersByFormulas.Width;
                    }
                }
            }
            catch { }
            // The check avoids hiding a progress display that is no longer shown.
            if (Progress.IsShown)
            {
                Progress.Hide();
            }
            // Schedulable-field highlighting is set up only when requested and when the browser
            // knows its categories.
            if (this.CheckForScheduleColumns)
            {
                if (this.elementBrowser.SelectedCategories != null)
                {
                    if (FormMultiConfigurationController != null)
                    {
                        SchedulableFieldColorController schedulableFieldColorController = new SchedulableFieldColorController(
                                delegate(bool isChecked)
                                {
                                    OnSchedulableFieldColorCheckBoxChanged(isChecked);
                                });
                        // The configuration controller's refresh hook is pointed at the colour
                        // controller before RefreshCustomControls runs, so that refresh includes
                        // the colour checkbox.
                        FormMultiConfigurationController._refreshControls = schedulableFieldColorController.RefreshControls;
                        FormMultiConfigurationController.RefreshCustomControls();
                        // Called once with null arguments so the current checkbox state is applied
                        // before the dialog is shown.
                        schedulableFieldColorController.OnCheckChanged(null, null);
                        // The form grows by the colour controller's width, after any growth for
                        // the formula checkbox, so both extra controls fit.
                        this.Width = this.Width + schedulableFieldColorController.GetWidth();
                    }
                    // With several categories, InvalidElementId requests fields across all
                    // categories. With exactly one, that category's id is used.
                    if (elementBrowser.SelectedCategories.Count > 1)
                    {
                        elementBrowser._schedulableFields = ScheduleManager.GetCategorySchedulableFields(this._uiApp.ActiveUIDocument.Document,
                            ElementId.InvalidElementId);
                    }
                    else
                    {
                        elementBrowser._schedulableFields = ScheduleManager.GetCategorySchedulableFields(this._uiApp.ActiveUIDocument.Document,
                            elementBrowser.SelectedCategories.First().Id);
                    }
                }
            }
            // Reached even when no colouring is set up. The browser's schedulable fields are left
            // unset when CheckForScheduleColumns is false or no categories are known.
            return base.ShowDialog();
        }

        /// <summary>
        /// The formatting handler is always detached first, so repeated toggling never attaches it
        /// twice. Refresh repaints the grid to apply or clear the colors.
        /// </summary>
        public void OnSchedulableFieldColorCheckBoxChanged(bool isChecked)
        {
            try
            {
                try
                {
                    // Detaching first means a later attach leaves exactly one subscription,
                    // however many times the checkbox is toggled.
                    this.elementBrowser.bidBrowser.DataGridView.CellFormatting -= new DataGridViewCellFormattingEventHandler(elementBrowser.DataGridView_CellFormatting);
                }
                catch
                {
                }
                if (isChecked)
                {
                    // The grid's CellFormatting now goes through the browser's formatter. The
                    // Refresh below makes existing cells pick it up.
                    this.elementBrowser.bidBrowser.DataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(elementBrowser.DataGridView_CellFormatting);
                }
                else
                {
                    try
                    {
                        this.elementBrowser.bidBrowser.DataGridView.CellFormatting -= new DataGridViewCellFormattingEventHandler(elementBrowser.DataGridView_CellFormatting);
                    }
                    catch
                    {
                    }
                }
                // Repaints the whole grid so cells formatted before the toggle are redrawn with or
                // without the colours.
                this.elementBrowser.bidBrowser.DataGridView.Refresh();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The values are explicit. Undefined is zero, so it is what ExitCode holds until a button
        /// changes it.
        /// </summary>
        public enum ExitCodes
        {
            Undefined = 0,
            RefreshData = 1,
            AdjustView = 2,
        }
    }
}
