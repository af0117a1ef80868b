using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenveRex.Extentions.BIDGUI.UserControls
{
    public partial class UcBidData : UserControl
    {
        private void InitializeComponent()
        {
            this.splitContainerTreeAndDataGridView = new SplitContainer();
            this.tableLayoutPanelTree = new TableLayoutPanel();
            this.tableLayoutPanelGrouping = new TableLayoutPanel();
            this.buttonConfigureGrouping = new Button();
            this.treeView = new TreeView();
            this.tableLayoutPanelLeftSide = new TableLayoutPanel();
            this.dataGridView = new DataGridView();
            this.tableLayoutPanelButtons = new TableLayoutPanel();
            this.buttonExport2Excel = new Button();
            this.buttonDrawTable = new Button();

            this.buttonSelectParameters = new Button();
            this.buttonSelectCategories = new Button();
            this.tableLayoutPanelMainControl = new TableLayoutPanel();
            this.tableLayoutPanelBottomStrip = new TableLayoutPanel();
            this.tableLayoutPanelOKCancel = new TableLayoutPanel();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.labelSelectedItems = new Label();
            this.tableLayoutPanelDynamic = new TableLayoutPanel();

            ((System.ComponentModel.ISupportInitialize)(this.splitContainerTreeAndDataGridView)).BeginInit();
            this.splitContainerTreeAndDataGridView.Panel1.SuspendLayout();
            this.splitContainerTreeAndDataGridView.Panel2.SuspendLayout();
            this.splitContainerTreeAndDataGridView.SuspendLayout();
            this.tableLayoutPanelTree.SuspendLayout();
            this.tableLayoutPanelGrouping.SuspendLayout();
            this.tableLayoutPanelLeftSide.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.tableLayoutPanelButtons.SuspendLayout();
            this.tableLayoutPanelMainControl.SuspendLayout();
            this.tableLayoutPanelBottomStrip.SuspendLayout();
            this.tableLayoutPanelOKCancel.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerTreeAndDataGridView
            // 
            this.splitContainerTreeAndDataGridView.Dock = DockStyle.Fill;
            this.splitContainerTreeAndDataGridView.FixedPanel = FixedPanel.Panel1;
            this.splitContainerTreeAndDataGridView.Location = new System.Drawing.Point(0, 0);
            this.splitContainerTreeAndDataGridView.Margin = new Padding(0);
            this.splitContainerTreeAndDataGridView.Name = "splitContainerTreeAndDataGridView";
            // 
            // splitContainerTreeAndDataGridView.Panel1
            // 
            this.splitContainerTreeAndDataGridView.Panel1.Controls.Add(this.tableLayoutPanelTree);
            // 
            // splitContainerTreeAndDataGridView.Panel2
            // 
            this.splitContainerTreeAndDataGridView.Panel2.Controls.Add(this.tableLayoutPanelLeftSide);
            this.splitContainerTreeAndDataGridView.Size = new System.Drawing.Size(748, 342);
            this.splitContainerTreeAndDataGridView.SplitterDistance = 177;
            this.splitContainerTreeAndDataGridView.TabIndex = 0;
            // 
            // tableLayoutPanelTree
            // 
            this.tableLayoutPanelTree.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelTree.ColumnCount = 1;
            this.tableLayoutPanelTree.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelTree.Controls.Add(this.tableLayoutPanelGrouping, 0, 1);
            this.tableLayoutPanelTree.Controls.Add(this.treeView, 0, 0);
            this.tableLayoutPanelTree.Dock = DockStyle.Fill;
            this.tableLayoutPanelTree.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelTree.Margin = new Padding(0);
            this.tableLayoutPanelTree.Name = "tableLayoutPanelTree";
            this.tableLayoutPanelTree.RowCount = 2;
            this.tableLayoutPanelTree.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelTree.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelTree.Size = new System.Drawing.Size(177, 342);
            this.tableLayoutPanelTree.TabIndex = 0;
            // 
            // tableLayoutPanelGrouping
            // 
            this.tableLayoutPanelGrouping.AutoSize = true;
            this.tableLayoutPanelGrouping.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelGrouping.ColumnCount = 1;
            this.tableLayoutPanelGrouping.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelGrouping.Controls.Add(this.buttonConfigureGrouping, 0, 0);
            this.tableLayoutPanelGrouping.Dock = DockStyle.Fill;
            this.tableLayoutPanelGrouping.Location = new System.Drawing.Point(0, 313);
            this.tableLayoutPanelGrouping.Margin = new Padding(0);
            this.tableLayoutPanelGrouping.Name = "tableLayoutPanelGrouping";
            this.tableLayoutPanelGrouping.RowCount = 1;
            this.tableLayoutPanelGrouping.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelGrouping.RowStyles.Add(new RowStyle(SizeType.Absolute, 29F));
            this.tableLayoutPanelGrouping.Size = new System.Drawing.Size(177, 29);
            this.tableLayoutPanelGrouping.TabIndex = 0;
            // 
            // buttonConfigureGrouping
            // 
            this.buttonConfigureGrouping.Anchor = AnchorStyles.Left;
            this.buttonConfigureGrouping.AutoSize = true;
            this.buttonConfigureGrouping.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonConfigureGrouping.Location = new System.Drawing.Point(3, 3);
            this.buttonConfigureGrouping.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonConfigureGrouping.Name = "buttonConfigureGrouping";
            this.buttonConfigureGrouping.Size = new System.Drawing.Size(108, 23);
            this.buttonConfigureGrouping.TabIndex = 0;
            this.buttonConfigureGrouping.Text = "Configure Grouping";
            this.buttonConfigureGrouping.UseVisualStyleBackColor = true;
            this.buttonConfigureGrouping.Click += new EventHandler(this.buttonConfigureGrouping_Click);
            // 
            // treeView
            // 
            this.treeView.Dock = DockStyle.Fill;
            this.treeView.HideSelection = false;
            this.treeView.Location = new System.Drawing.Point(3, 3);
            this.treeView.Name = "treeView";
            this.treeView.Size = new System.Drawing.Size(171, 307);
            this.treeView.TabIndex = 1;
            this.treeView.AfterSelect += new TreeViewEventHandler(this.treeView_AfterSelect);
            this.treeView.MouseClick += new MouseEventHandler(this.treeView_MouseClick);
            // 
            // tableLayoutPanelLeftSide
            // 
            this.tableLayoutPanelLeftSide.ColumnCount = 2;
            this.tableLayoutPanelLeftSide.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelLeftSide.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelLeftSide.Controls.Add(this.dataGridView, 0, 0);
            this.tableLayoutPanelLeftSide.Controls.Add(this.tableLayoutPanelButtons, 0, 1);
            this.tableLayoutPanelLeftSide.Dock = DockStyle.Fill;
            this.tableLayoutPanelLeftSide.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelLeftSide.Margin = new Padding(0);
            this.tableLayoutPanelLeftSide.Name = "tableLayoutPanelLeftSide";
            this.tableLayoutPanelLeftSide.RowCount = 2;
            this.tableLayoutPanelLeftSide.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelLeftSide.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelLeftSide.Size = new System.Drawing.Size(567, 342);
            this.tableLayoutPanelLeftSide.TabIndex = 0;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Dock = DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(3, 3);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.Size = new System.Drawing.Size(561, 307);
            this.dataGridView.TabIndex = 1;
            this.dataGridView.DataSourceChanged += new System.EventHandler(this.dataGridView_DataSourceChanged);
            this.dataGridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.dataGridView_CellBeginEdit);
            this.dataGridView.CellDoubleClick += new DataGridViewCellEventHandler(this.dataGridView_CellDoubleClick);
            this.dataGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.dataGridView_CellValidating);
            this.dataGridView.CellValueChanged += new DataGridViewCellEventHandler(this.dataGridView_CellValueChanged);
            this.dataGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(this.dataGridView_RowsAdded);
            this.dataGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.dataGridView_RowsRemoved);
            this.dataGridView.Sorted += new System.EventHandler(this.dataGridView_Sorted);
            // 
            // tableLayoutPanelButtons
            // 
            this.tableLayoutPanelButtons.AutoSize = true;
            this.tableLayoutPanelButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelButtons.ColumnCount = 5;
            this.tableLayoutPanelLeftSide.SetColumnSpan(this.tableLayoutPanelButtons, 2);
            this.tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));


            this.tableLayoutPanelButtons.Controls.Add(this.buttonExport2Excel, 0, 0);
            this.tableLayoutPanelButtons.Controls.Add(this.buttonDrawTable, 1, 0);
            this.tableLayoutPanelButtons.Controls.Add(this.buttonSelectParameters, 2, 0);
            this.tableLayoutPanelButtons.Controls.Add(this.buttonSelectCategories, 3, 0);
            
            this.tableLayoutPanelButtons.Dock = DockStyle.Fill;
            this.tableLayoutPanelButtons.Location = new System.Drawing.Point(0, 313);
            this.tableLayoutPanelButtons.Margin = new Padding(0);
            this.tableLayoutPanelButtons.Name = "tableLayoutPanelButtons";
            this.tableLayoutPanelButtons.RowCount = 1;
            this.tableLayoutPanelButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelButtons.Size = new System.Drawing.Size(567, 29);
            this.tableLayoutPanelButtons.TabIndex = 0;
            // 
            // buttonExport2Excel
            // 
            this.buttonExport2Excel.Anchor = AnchorStyles.Left;
            this.buttonExport2Excel.AutoSize = true;
            this.buttonExport2Excel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonExport2Excel.Location = new System.Drawing.Point(3, 3);
            this.buttonExport2Excel.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonExport2Excel.Name = "buttonExport2Excel";
            this.buttonExport2Excel.Size = new System.Drawing.Size(88, 23);
            this.buttonExport2Excel.TabIndex = 0;
            this.buttonExport2Excel.Text = "Export to Excel";
            this.buttonExport2Excel.UseVisualStyleBackColor = true;
            this.buttonExport2Excel.Click += new EventHandler(this.buttonExport2Excel_Click);
            // 
            // buttonDrawTable
            // 
            this.buttonDrawTable.Anchor = AnchorStyles.Left;
            this.buttonDrawTable.AutoSize = true;
            this.buttonDrawTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonDrawTable.Location = new System.Drawing.Point(97, 3);
            this.buttonDrawTable.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonDrawTable.Name = "buttonDrawTable";
            this.buttonDrawTable.Size = new System.Drawing.Size(80, 23);
            this.buttonDrawTable.TabIndex = 0;
            this.buttonDrawTable.Text = "Draw Table";
            this.buttonDrawTable.UseVisualStyleBackColor = true;
            this.buttonDrawTable.Click += new EventHandler(this.buttonDrawTable_Click);
            // 
            // buttonSelectParameters
            // 
            this.buttonSelectParameters.Anchor = AnchorStyles.Left;
            this.buttonSelectParameters.AutoSize = true;
            this.buttonSelectParameters.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonSelectParameters.Location = new System.Drawing.Point(183, 3);
            this.buttonSelectParameters.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonSelectParameters.Name = "buttonSelectParameters";
            this.buttonSelectParameters.Size = new System.Drawing.Size(103, 23);
            this.buttonSelectParameters.TabIndex = 1;
            this.buttonSelectParameters.Text = "Select Parameters";
            this.buttonSelectParameters.UseVisualStyleBackColor = true;
            this.buttonSelectParameters.Click += new EventHandler(this.buttonSelectParameters_Click);
            // 
            // buttonSelectCategories
            // 
            this.buttonSelectCategories.Anchor = AnchorStyles.Left;
            this.buttonSelectCategories.AutoSize = true;
            this.buttonSelectCategories.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonSelectCategories.Location = new System.Drawing.Point(292, 3);
            this.buttonSelectCategories.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonSelectCategories.Name = "buttonSelectCategories";
            this.buttonSelectCategories.Size = new System.Drawing.Size(100, 23);
            this.buttonSelectCategories.TabIndex = 1;
            this.buttonSelectCategories.Text = "Select Categories";
            this.buttonSelectCategories.UseVisualStyleBackColor = true;
            this.buttonSelectCategories.Click += new EventHandler(this.buttonSelectCategories_Click);
            // 
            // tableLayoutPanelMainControl
            // 
            this.tableLayoutPanelMainControl.ColumnCount = 1;
            this.tableLayoutPanelMainControl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelMainControl.Controls.Add(this.splitContainerTreeAndDataGridView, 0, 2);
            this.tableLayoutPanelMainControl.Controls.Add(this.tableLayoutPanelBottomStrip, 0, 3);
            this.tableLayoutPanelMainControl.Controls.Add(this.tableLayoutPanelDynamic, 0, 1);
            this.tableLayoutPanelMainControl.Dock = DockStyle.Fill;
            this.tableLayoutPanelMainControl.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMainControl.Margin = new Padding(0);
            this.tableLayoutPanelMainControl.Name = "tableLayoutPanelMainControl";
            this.tableLayoutPanelMainControl.RowCount = 4;
            this.tableLayoutPanelMainControl.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelMainControl.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelMainControl.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelMainControl.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelMainControl.Size = new System.Drawing.Size(748, 371);
            this.tableLayoutPanelMainControl.TabIndex = 1;
            // 
            // tableLayoutPanelBottomStrip
            // 
            this.tableLayoutPanelBottomStrip.AutoSize = true;
            this.tableLayoutPanelBottomStrip.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelBottomStrip.ColumnCount = 3;
            this.tableLayoutPanelBottomStrip.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelBottomStrip.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelBottomStrip.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelBottomStrip.Controls.Add(this.tableLayoutPanelOKCancel, 2, 0);
            this.tableLayoutPanelBottomStrip.Controls.Add(this.labelSelectedItems, 0, 0);
            this.tableLayoutPanelBottomStrip.Dock = DockStyle.Fill;
            this.tableLayoutPanelBottomStrip.Location = new System.Drawing.Point(0, 342);
            this.tableLayoutPanelBottomStrip.Margin = new Padding(0);
            this.tableLayoutPanelBottomStrip.Name = "tableLayoutPanelBottomStrip";
            this.tableLayoutPanelBottomStrip.RowCount = 1;
            this.tableLayoutPanelBottomStrip.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelBottomStrip.Size = new System.Drawing.Size(748, 29);
            this.tableLayoutPanelBottomStrip.TabIndex = 1;
            // 
            // tableLayoutPanelOKCancel
            // 
            this.tableLayoutPanelOKCancel.Anchor = AnchorStyles.Right;
            this.tableLayoutPanelOKCancel.AutoSize = true;
            this.tableLayoutPanelOKCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelOKCancel.ColumnCount = 2;
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonOK, 0, 0);
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonCancel, 1, 0);
            this.tableLayoutPanelOKCancel.Location = new System.Drawing.Point(576, 0);
            this.tableLayoutPanelOKCancel.Margin = new Padding(0);
            this.tableLayoutPanelOKCancel.Name = "tableLayoutPanelOKCancel";
            this.tableLayoutPanelOKCancel.RowCount = 1;
            this.tableLayoutPanelOKCancel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelOKCancel.Size = new System.Drawing.Size(172, 29);
            this.tableLayoutPanelOKCancel.TabIndex = 1;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = AnchorStyles.None;
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.None;
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(89, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // labelSelectedItems
            // 
            this.labelSelectedItems.Anchor = AnchorStyles.Left;
            this.labelSelectedItems.AutoSize = true;
            this.labelSelectedItems.Location = new System.Drawing.Point(3, 8);
            this.labelSelectedItems.Name = "labelSelectedItems";
            this.labelSelectedItems.Size = new System.Drawing.Size(40, 13);
            this.labelSelectedItems.TabIndex = 0;
            this.labelSelectedItems.Text = "0 items";
            this.labelSelectedItems.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanelDynamic
            // 
            this.tableLayoutPanelDynamic.Anchor = AnchorStyles.Left;
            this.tableLayoutPanelDynamic.AutoSize = true;
            this.tableLayoutPanelDynamic.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelDynamic.ColumnCount = 1;
            this.tableLayoutPanelDynamic.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelDynamic.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelDynamic.Margin = new Padding(0);
            this.tableLayoutPanelDynamic.Name = "tableLayoutPanelDynamic";
            this.tableLayoutPanelDynamic.RowCount = 1;
            this.tableLayoutPanelDynamic.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelDynamic.Size = new System.Drawing.Size(0, 0);
            this.tableLayoutPanelDynamic.TabIndex = 2;
            // 
            // UcBidData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelMainControl);
            this.Name = "UcBidData";
            this.Size = new System.Drawing.Size(748, 371);
            this.splitContainerTreeAndDataGridView.Panel1.ResumeLayout(false);
            this.splitContainerTreeAndDataGridView.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerTreeAndDataGridView)).EndInit();
            this.splitContainerTreeAndDataGridView.ResumeLayout(false);
            this.tableLayoutPanelTree.ResumeLayout(false);
            this.tableLayoutPanelTree.PerformLayout();
            this.tableLayoutPanelGrouping.ResumeLayout(false);
            this.tableLayoutPanelGrouping.PerformLayout();
            this.tableLayoutPanelLeftSide.ResumeLayout(false);
            this.tableLayoutPanelLeftSide.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.tableLayoutPanelButtons.ResumeLayout(false);
            this.tableLayoutPanelButtons.PerformLayout();
            this.tableLayoutPanelMainControl.ResumeLayout(false);
            this.tableLayoutPanelMainControl.PerformLayout();
            this.tableLayoutPanelBottomStrip.ResumeLayout(false);
            this.tableLayoutPanelBottomStrip.PerformLayout();
            this.tableLayoutPanelOKCancel.ResumeLayout(false);
            this.tableLayoutPanelOKCancel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
