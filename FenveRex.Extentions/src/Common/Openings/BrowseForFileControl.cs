/*
 * Adds a file-picking row (label, text box and Browse button) and a host check box to an element
 * browser's top layout panel, then applies the saved configuration. InitController must run first:
 * it stores the browser, registers this instance as the browser's multiconfiguration controller
 * and calls RefreshControls, which rebuilds the layout from the named panels it finds. Browse asks
 * for a path through the promptForFile delegate or an XML open-file dialog, and hands any
 * non-blank path to buttonBrowseClick through TaskExecutor. CloseDataRefresh and RefreshControls
 * both read _elementBrowser, so neither has a browser to work on before InitController.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using FenveRex.Extentions;
using NordeMex.Utilities;
using NordeMex.GlobalConstants;
using Autodesk.Revit.UI;

namespace FenveRex.Extentions.Common.Openings
{
    public class BrowseForFileControl : FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.Modless_MulticonfigurationController
    {
        /// <summary>
        /// Gets the chosen path and a flag; the Browse click always passes false for the flag and
        /// ignores the bool result.
        /// </summary>
        public Func<String, bool, bool> buttonBrowseClick;
        /// <summary>
        /// Called only from CloseDataRefresh, always with an empty string; its result is not read.
        /// </summary>
        public Func<String, bool> refreshCallback;
        /// <summary>
        /// When set, PromptToOpenFile returns this delegate's result instead of showing its own
        /// dialog; a null, empty or whitespace result makes Browse do nothing.
        /// </summary>
        public Func<String> promptForFile;

        private TableLayoutPanel _tlpBrowseForFile;
        private Label _lblBrowse;
        public Button _buttonBrowse;
        public TextBox _tbBrowse;
        /// <summary>
        /// Created with the object so both branches of RefreshControls can place it; its checked
        /// state is not read in this class.
        /// </summary>
        public CheckBox _checkBoxShowHideHost = new CheckBox();
        /// <summary>
        /// Read on each RefreshControls: true builds the full two-row layout with the browse row,
        /// false only adds the host check box to row 0.
        /// </summary>
        public bool ShowBrowseForFile = true;


        string _faceBasedOpening;
        string _labelFile;
        string _browse;
        string _host;

        /// <summary>
        /// The host caption is always read from the labelShowOpeningHost key, and the label caption
        /// is built from the menuItemFile key with a colon appended. Only faceBasedOpening and
        /// browse are stored as passed. Any exception is swallowed, so construction always
        /// completes.
        /// </summary>
        public BrowseForFileControl(string ConfigurationFolder, 
                                    string faceBasedOpening = "Face Based Opening",
                                    string labelFile = "File:", 
                                    string browse = "Browse...",
                                    string host = "Show Opening's Host")
            : base(ConfigurationFolder)
        {
            try
            {
                host = Mui.Localization.GetString("labelShowOpeningHost", "Show Opening's Host");

                this._faceBasedOpening = faceBasedOpening;
                this._labelFile = Mui.Localization.GetString("menuItemFile") + ":";
                this._browse = browse;
                this._host = host;

                if (this.SortFilterController != null)
                    this.SortFilterController.FromSelection = false;
            }
            catch { }
        }

        /// <summary>
        /// The ref parameter is only read. After registering this instance on the browser,
        /// RefreshControls builds the controls and loads the saved configuration.
        /// </summary>
        public void InitController(ref Controls.ElementBrowserModify2 elementBrowser)
        {
            _elementBrowser = elementBrowser;

            // A null SortFilterController throws here and the exception is ignored.
            try { this.SortFilterController.FromSelection = false; }
            catch { }

            _elementBrowser.FormMultiConfigurationController = this;

            RefreshControls();
        }
        /// <summary>
        /// Turns off FromSelection first, then runs refreshCallback, then reapplies the sort
        /// filter; any exception inside the try is ignored.
        /// </summary>
        public override void CloseDataRefresh()
        {
            if (this.SortFilterController != null)
                this.SortFilterController.FromSelection = false;

            try
            {
                if (refreshCallback != null)
                    refreshCallback(String.Empty);

                // InitController set the browser's controller to this instance, so this normally
                // calls SetSortFilter here.
                if (_elementBrowser.FormMultiConfigurationController != null && _elementBrowser.FormMultiConfigurationController.SortFilterController != null)
                    _elementBrowser.FormMultiConfigurationController.SetSortFilter();
            }
            catch { }
        }

        /// <summary>
        /// Runs the base refresh first, then finds the browser's panels by name. If
        /// tableLayoutPanelTopControls is not found, no browse controls are built and IsLoaded is
        /// left unchanged. An exception also returns early without setting IsLoaded.
        /// </summary>
        public override void RefreshControls()
        {
            base.RefreshControls();

            try
            {
                var tlpTopControls = NordeMex.Utilities.GuiControlUtils.GetControlByName(_elementBrowser, "tableLayoutPanelTopControls") as TableLayoutPanel;
                var panelTableLayoutControl = NordeMex.Utilities.GuiControlUtils.GetControlByName(_elementBrowser, panelTableLayoutControlName) as TableLayoutPanel;

                if (panelTableLayoutControl != null)
                    panelTableLayoutControl.Visible = false;

                if (tlpTopControls != null)
                {
                    tlpTopControls.Margin = new Padding(0, 0, 0, 0);
                    tlpTopControls.Padding = new Padding(0, 0, 0, 0);
                    // Row 0 will hold the browse row and row 1 the controls moved below it.
                    tlpTopControls.RowCount = 2;

                    _tlpBrowseForFile = new TableLayoutPanel();
                    _tlpBrowseForFile = new System.Windows.Forms.TableLayoutPanel();
                    this._lblBrowse = new System.Windows.Forms.Label();
                    this._tbBrowse = new System.Windows.Forms.TextBox();
                    this._buttonBrowse = new System.Windows.Forms.Button();
                    // Layout is suspended before the children are configured and added; it is
                    // resumed after the top panel is rearranged.
                    _tlpBrowseForFile.SuspendLayout();
                    InitalizeBrowseControls();

                    // 
                    // _tlpBrowseForFile
                    // 
                    _tlpBrowseForFile.AutoSize = true;
                    _tlpBrowseForFile.Margin = new Padding(0, 0, 0, 0);
                    _tlpBrowseForFile.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                    // One auto-sized column each for the label, the text box and the button, in
                    // that order.
                    _tlpBrowseForFile.ColumnCount = 3;
                    _tlpBrowseForFile.ColumnStyles.Add(new ColumnStyle());
                    _tlpBrowseForFile.ColumnStyles.Add(new ColumnStyle());
                    _tlpBrowseForFile.ColumnStyles.Add(new ColumnStyle());
                    _tlpBrowseForFile.Controls.Add(this._lblBrowse, 0, 0);
                    _tlpBrowseForFile.Controls.Add(this._tbBrowse, 1, 0);
                    _tlpBrowseForFile.Controls.Add(this._buttonBrowse, 2, 0);
                    _tlpBrowseForFile.Location = new System.Drawing.Point(12, 12);
                    _tlpBrowseForFile.Name = "_tlpBrowseForFile";
                    _tlpBrowseForFile.RowCount = 1;
                    _tlpBrowseForFile.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
                    _tlpBrowseForFile.Size = new System.Drawing.Size(749, 29);
                    _tlpBrowseForFile.TabIndex = 0;

                    if (ShowBrowseForFile)
                    {
                        // The extra column leaves room for the row-count labels at the last two
                        // columns. For example, 6 columns become 7, and the labels go to columns 5
                        // and 6 of row 1.
                        tlpTopControls.ColumnCount += 1;

                        // The dynamic section panel is dropped. Its check box is taken out of that
                        // panel and placed at row 1, column 0.
                        tlpTopControls.Controls.Remove(_elementBrowser.pnDynamicSection);
                        _elementBrowser._bem.PanelForDynamicSectionBox.Controls.Remove(_elementBrowser._bem.CheckBoxDynamicSectionBox);
                        tlpTopControls.Controls.Remove(_elementBrowser._bem.CheckBoxDynamicSectionBox);

                        tlpTopControls.Controls.Add(_elementBrowser._bem.CheckBoxDynamicSectionBox, 0, 1);

                        tlpTopControls.Controls.Remove(_elementBrowser.labelNumberOfRows);
                        tlpTopControls.Controls.Remove(_elementBrowser.labelNumberOfRowsValue);
                        tlpTopControls.Controls.Add(_elementBrowser.labelNumberOfRows, tlpTopControls.ColumnCount - 2, 1);
                        tlpTopControls.Controls.Add(_elementBrowser.labelNumberOfRowsValue, tlpTopControls.ColumnCount - 1, 1);

                        // Column 1 takes all spare width, which pushes the row-count labels to the
                        // right edge.
                        tlpTopControls.ColumnStyles[1] = new ColumnStyle(SizeType.Percent, 100F);

                        tlpTopControls.Controls.Add(_checkBoxShowHideHost, 1, 1);

                        tlpTopControls.Controls.Add(_tlpBrowseForFile, 0, 0);
                        // The browse row spans every column of row 0, including the one just
                        // added.
                        tlpTopControls.SetColumnSpan(_tlpBrowseForFile, tlpTopControls.ColumnCount);
                    }
                    else
                    {
                        // Without the browse row, only the check box is added, at column 5 of row
                        // 0 with a 35-pixel left margin; the browse panel is configured but never
                        // placed.
                        _checkBoxShowHideHost.Margin = new Padding(35, _checkBoxShowHideHost.Margin.Top, _checkBoxShowHideHost.Margin.Right, _checkBoxShowHideHost.Margin.Bottom);
                        tlpTopControls.Controls.Add(_checkBoxShowHideHost, 5, 0);
                    }

                    _tlpBrowseForFile.ResumeLayout(false);
                    _tlpBrowseForFile.PerformLayout();
                    tlpTopControls.ResumeLayout(false);
                    tlpTopControls.PerformLayout();

                    // The saved configuration is applied only after the layout is rebuilt, and
                    // IsLoaded is set last.
                    SetSavedConfiguration(null, null);
                    SetConfigurationControls();
                    IsLoaded = true;
                }
            }
            catch (Exception)
            { return; }
        }

        /// <summary>
        /// Sets designer-style properties; the captions come from the fields set in the
        /// constructor. The Click handler is attached to the newly created button.
        /// </summary>
        private void InitalizeBrowseControls()
        {
            //
            // _lblBrowse
            //
            this._lblBrowse.Anchor = AnchorStyles.Left;
            this._lblBrowse.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this._lblBrowse.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._lblBrowse.AutoSize = true;
            this._lblBrowse.Location = new System.Drawing.Point(3, 8);
            this._lblBrowse.Name = "_lblBrowse";
            this._lblBrowse.Size = new System.Drawing.Size(26, 13);
            this._lblBrowse.TabIndex = 0;
            this._lblBrowse.Text = _labelFile;
            //
            // _tbBrowse
            // 
            this._tbBrowse.Anchor = AnchorStyles.Left;
            this._tbBrowse.Location = new System.Drawing.Point(35, 6);
            this._tbBrowse.Name = "_tbBrowse";
            this._tbBrowse.Size = new System.Drawing.Size(258, 20);
            this._tbBrowse.TabIndex = 1;
            //
            // _buttonBrowse
            //
            this._buttonBrowse.Anchor = AnchorStyles.Left;
            this._buttonBrowse.Location = new System.Drawing.Point(299, 3);
            this._buttonBrowse.Name = "_buttonBrowse";
            this._buttonBrowse.Size = new System.Drawing.Size(75, 23);
            this._buttonBrowse.TabIndex = 2;
            this._buttonBrowse.Text = _browse;
            this._buttonBrowse.UseVisualStyleBackColor = true;
            this._buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            //
            // _checkBoxShowHideHost
            //
            this._checkBoxShowHideHost.Anchor = AnchorStyles.Left;
            this._checkBoxShowHideHost.AutoSize = true;
            this._checkBoxShowHideHost.Location = new System.Drawing.Point(618, 9);
            this._checkBoxShowHideHost.Name = "checkBoxShowHideHost";
            this._checkBoxShowHideHost.Size = new System.Drawing.Size(128, 17);
            this._checkBoxShowHideHost.TabIndex = 4;
            this._checkBoxShowHideHost.Text = _host;
            this._checkBoxShowHideHost.UseVisualStyleBackColor = true;
        }

        /// <summary>
        /// Without a promptForFile delegate, shows an open-file dialog filtered by
        /// GlobalConstantsBid.Filter_XML and returns the chosen path, or an empty string when the
        /// dialog is not confirmed with OK.
        /// </summary>
        public string PromptToOpenFile()
        {
            if (this.promptForFile == null)
            {
                String fileName = "";

                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = GlobalConstantsBid.Filter_XML;
                System.Windows.Forms.DialogResult result = openFileDialog.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                    fileName = openFileDialog.FileName;

                return fileName;
            }
            else
                return this.promptForFile();
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            string fileName = PromptToOpenFile();

            // A blank path or a missing buttonBrowseClick skips the call; otherwise the delegate
            // runs through ExecuteTaskModalOrModless with false as its flag.
            if (!string.IsNullOrWhiteSpace(fileName) && buttonBrowseClick != null)
                FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => buttonBrowseClick(fileName, false));
        }
    }
}
