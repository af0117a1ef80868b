namespace FenveRex.Extentions.ElementsFilter.Forms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    
    using Tallenex.Mui;
    using FenveRex.Extentions.ElementsFilter;
    
    /// <summary>Control for managing element filter.</summary>
    public class ElementFilterControl : UserControl
    {
        #region Static Fields

        private static readonly string[] filterLevelNames = {
            GlobalConstants.Global_Document,
            GlobalConstants.Global_Functionality,
            GlobalConstants.Global_HostFamily,
            GlobalConstants.Global_HostType,
            GlobalConstants.Global_Category,
            GlobalConstants.Global_Level,
            GlobalConstants.Global_Family,
            GlobalConstants.Global_Type,
            GlobalConstants.Global_RoomName,
            GlobalConstants.Global_RoomNumber,
            GlobalConstants.Global_Department,
            GlobalConstants.Global_ZoneName,
            GlobalConstants.Global_SpaceName,
            GlobalConstants.Global_SpaceNumber,
            GlobalConstants.Global_Phase,
            GlobalConstants.Global_Id
        };

        private static readonly bool[] filterLevelSelected = {
            false, false, false, false, true, true, false, false,
            false, false, false, false, false, false, false, false
        };

        #endregion

        #region Fields

        private List<int> _fixedIndices;

        private IContainer components;

        internal ListView listViewFilterLevelList;

        internal Button buttonMoveDown;

        internal Button buttonMoveUp;

        public Button buttonCancel;

        public Button buttonOK;

        private TableLayoutPanel tableLayoutPanelOKCancelMove;

        private TableLayoutPanel tableLayoutPanelMain;

        #endregion

        #region Constructors and Destructors

        /// <summary>Instantiates a new instance of the <see cref="ElementFilterControl"/> class.</summary>
        public ElementFilterControl()
        {
            this.InitializeComponent();
            
            Localization.SetControlsText(this);

            foreach (ListViewItem lvi in this.listViewFilterLevelList.Items)
            {
                lvi.Name = lvi.Text;
            }

            this.SetDefaultValues();
        }

        #endregion

        #region Current Properties

        private Size MinimumSize
        {
            get
            {
                return this.Size;
            }
            set
            {
                if (this.Size.Height <= value.Height && this.Size.Width <= value.Width)
                {
                    this.Size = value;
                }
            }
        }

        public bool CancelButtonVisible
        {
            get
            {
                return this.buttonCancel.Visible;
            }

            set
            {
                this.buttonCancel.Visible = value;
            }
        }

        #endregion

        #region Public Methods and Operators

        public void FixCategories(IList<string> fixedCategories)
        {
            if (fixedCategories != null)
            {
                this._fixedIndices = new List<int>();
                var fixedItems = new List<ListViewItem>();
                foreach (var category in fixedCategories)
                {
                    var index = this.listViewFilterLevelList.Items[category];
                    if (index == null)
                    {
                        continue;
                    }

                    index.ForeColor = SystemColors.InactiveCaptionText;
                    index.Checked = true;
                    var order = fixedCategories.Count - 1 - fixedCategories.IndexOf(index.Name);
                    var insIndex = this.listViewFilterLevelList.Items.Count - 1 - order;
                    this.listViewFilterLevelList.Items.Remove(index);
                    if (insIndex == this.listViewFilterLevelList.Items.Count)
                    {
                        this.listViewFilterLevelList.Items.Add(index);
                    }
                    else
                    {
                        this.listViewFilterLevelList.Items.Insert(insIndex, index);
                    }

                    fixedItems.Add(index);
                }

                this._fixedIndices = fixedItems.ConvertAll(item => item.Index);
            }
        }

        public void SetSelectedLevels(IEnumerable<string> filter)
        {
            if (filter != null)
            {
                foreach (ListViewItem lvi in this.listViewFilterLevelList.Items)
                {
                    lvi.Checked = false;
                }

                for (var line = filter.Count() - 1; line >= 0; line--)
                {
                    this.listViewFilterLevelList.Items.Remove(this.listViewFilterLevelList.Items[filter.ElementAt(line)]);
                    this.listViewFilterLevelList.Items.Insert(0, filter.ElementAt(line), filter.ElementAt(line), string.Empty).Checked = true;
                }
            }
        }

        public void SetSelectedLevels(List<string> fieldList, List<string> filter)
        {
            if (filter != null)
            {
                foreach (ListViewItem lvi in this.listViewFilterLevelList.Items)
                {
                    lvi.Checked = false;
                }

                for (var line = filter.Count() - 1; line >= 0; line--)
                {
                    this.listViewFilterLevelList.Items.Remove(this.listViewFilterLevelList.Items[filter.ElementAt(line)]);
                    this.listViewFilterLevelList.Items.Insert(0, filter.ElementAt(line), filter.ElementAt(line), string.Empty).Checked = true;
                }
            }
        }

        public void HideLevels(IEnumerable<string> hiddenCategories)
        {
            if (hiddenCategories != null)
            {
                foreach (var category in hiddenCategories)
                {
                    this.listViewFilterLevelList.Items.Remove(this.listViewFilterLevelList.Items[category]);
                }
            }
        }

        public List<string> SelectedFilter
        {
            get
            {
                var list = new List<string>();
                foreach (var i in this.listViewFilterLevelList.CheckedIndices)
                {
                    list.Add(this.listViewFilterLevelList.Items[(int)i].Name);
                }

                return list;
            }
        }

        #endregion

        #region Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void SetDefaultValues()
        {
            for (var i = 0; i <= filterLevelSelected.Count() - 1; i++)
            {
                var item = this.listViewFilterLevelList.Items[filterLevelNames[i]];
                if (item != null)
                {
                    item.Checked = filterLevelSelected[i];
                }
            }
        }

        private void moveUpButton_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem selected in this.listViewFilterLevelList.SelectedItems)
            {
                if (selected.Index > 0)
                {
                    var i = selected.Index;
                    var selectedItem = selected;
                    if (this._fixedIndices != null && this._fixedIndices.Remove(i - 1))
                    {
                        this._fixedIndices.Add(i);
                    }

                    this.listViewFilterLevelList.Items.RemoveAt(i);
                    this.listViewFilterLevelList.Items.Insert(i - 1, selectedItem).Selected = true;
                }
            }
        }

        private void moveDownButton_Click(object sender, EventArgs e)
        {
            for (var i = this.listViewFilterLevelList.SelectedItems.Count - 1; i >= 0; i--)
            {
                var selected = this.listViewFilterLevelList.SelectedItems[i];
                if (selected.Index < this.listViewFilterLevelList.Items.Count - 1)
                {
                    var index = selected.Index;
                    var selectedItem = selected;
                    if (this._fixedIndices != null && this._fixedIndices.Remove(index + 1))
                    {
                        this._fixedIndices.Add(index);
                    }

                    this.listViewFilterLevelList.Items.RemoveAt(index);
                    this.listViewFilterLevelList.Items.Insert(index + 1, selectedItem).Selected = true;
                }
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            if (this.CancelClicked != null)
            {
                this.CancelClicked(this, new EventArgs());
            }
        }

        private void saveFilterButton_Click(object sender, EventArgs e)
        {
            if (this.OkClicked != null)
            {
                this.OkClicked(this, new EventArgs());
            }
        }

        private void filterLevelList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this._fixedIndices != null)
            {
                foreach (var index in this._fixedIndices)
                {
                    if (this.listViewFilterLevelList.SelectedIndices.Contains(index))
                    {
                        this.listViewFilterLevelList.SelectedIndices.Remove(index);
                    }
                }
            }

            this.buttonMoveDown.Enabled = this.listViewFilterLevelList.SelectedIndices.Count > 0;
            this.buttonMoveUp.Enabled = this.listViewFilterLevelList.SelectedIndices.Count > 0;
        }

        private void filterLevelList_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, new EventArgs());
            }
        }

        private void filterLevelList_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (this._fixedIndices != null && this._fixedIndices.Contains(e.Index))
            {
                e.NewValue = CheckState.Checked;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (this.OkClicked != null)
            {
                this.OkClicked(this, new EventArgs());
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (this.CancelClicked != null)
            {
                this.CancelClicked(this, new EventArgs());
            }
        }

        private void InitializeComponent()
        {
            ListViewItem listViewItemDocument = new ListViewItem("Document");
            ListViewItem listViewItemLevel = new ListViewItem("Level");
            ListViewItem listViewItemDepartment = new ListViewItem("Department");
            ListViewItem listViewItemRoomName = new ListViewItem("RoomName");
            ListViewItem listViewItemRoomNumber = new ListViewItem("RoomNumber");
            ListViewItem listViewItemCategory = new ListViewItem("Category");
            ListViewItem listViewItemFamily = new ListViewItem("Family");
            ListViewItem listViewItemType = new ListViewItem("Type");
            ListViewItem listViewItemPhase = new ListViewItem("Phase");
            ListViewItem listViewItemMark = new ListViewItem("Mark");
            ListViewItem listViewItemId = new ListViewItem("Id");
            ListViewItem listViewItemFunctionality = new ListViewItem("Functionality");
            ListViewItem listViewItemHostFamily = new ListViewItem("HostFamily");
            ListViewItem listViewItemHostType = new ListViewItem("HostType");
            ListViewItem listViewItemHostMark = new ListViewItem("HostMark");
            ListViewItem listViewItemHostId = new ListViewItem("HostID");
            ListViewItem listViewItemSpaceName = new ListViewItem("SpaceName");
            ListViewItem listViewItemSpaceNumber = new ListViewItem("SpaceNumber");
            ListViewItem listViewItemZoneName = new ListViewItem("ZoneName");
            ListViewItem listViewItemSystemType = new ListViewItem("SystemType");
            ListViewItem listViewItemSystemName = new ListViewItem("SystemName");
            ListViewItem listViewItemBidPhase = new ListViewItem("BID_Phase");
            ListViewItem listViewItemBidKeynote = new ListViewItem("BID_Keynote");
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.buttonMoveDown = new Button();
            this.buttonMoveUp = new Button();
            this.listViewFilterLevelList = new ListView();
            this.tableLayoutPanelOKCancelMove = new TableLayoutPanel();
            this.tableLayoutPanelMain = new TableLayoutPanel();
            this.tableLayoutPanelOKCancelMove.SuspendLayout();
            this.tableLayoutPanelMain.SuspendLayout();
            this.SuspendLayout();

            // buttonCancel
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Dock = DockStyle.Fill;
            this.buttonCancel.Location = new Point(89, 32);
            this.buttonCancel.MinimumSize = new Size(80, 0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(89, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += this.buttonCancel_Click;

            // buttonOK
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonOK.Dock = DockStyle.Fill;
            this.buttonOK.Location = new Point(3, 32);
            this.buttonOK.MinimumSize = new Size(80, 0);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(80, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += this.buttonOK_Click;

            // buttonMoveDown
            this.buttonMoveDown.Dock = DockStyle.Fill;
            this.buttonMoveDown.Enabled = false;
            this.buttonMoveDown.Location = new Point(89, 3);
            this.buttonMoveDown.Name = "buttonMoveDown";
            this.buttonMoveDown.Size = new Size(89, 23);
            this.buttonMoveDown.TabIndex = 1;
            this.buttonMoveDown.Text = "Move &Down";
            this.buttonMoveDown.UseVisualStyleBackColor = true;
            this.buttonMoveDown.Click += this.moveDownButton_Click;

            // buttonMoveUp
            this.buttonMoveUp.Dock = DockStyle.Fill;
            this.buttonMoveUp.Enabled = false;
            this.buttonMoveUp.Location = new Point(3, 3);
            this.buttonMoveUp.Name = "buttonMoveUp";
            this.buttonMoveUp.Size = new Size(80, 23);
            this.buttonMoveUp.TabIndex = 0;
            this.buttonMoveUp.Text = "Move &Up";
            this.buttonMoveUp.UseVisualStyleBackColor = true;
            this.buttonMoveUp.Click += this.moveUpButton_Click;

            // listViewFilterLevelList
            this.listViewFilterLevelList.CheckBoxes = true;
            this.listViewFilterLevelList.Dock = DockStyle.Fill;
            this.listViewFilterLevelList.FullRowSelect = true;
            this.listViewFilterLevelList.HideSelection = false;
            listViewItemDocument.StateImageIndex = 0;
            listViewItemLevel.Checked = true;
            listViewItemLevel.StateImageIndex = 1;
            listViewItemDepartment.StateImageIndex = 0;
            listViewItemRoomName.StateImageIndex = 0;
            listViewItemRoomNumber.StateImageIndex = 0;
            listViewItemCategory.Checked = true;
            listViewItemCategory.StateImageIndex = 1;
            listViewItemFamily.StateImageIndex = 0;
            listViewItemType.StateImageIndex = 0;
            listViewItemPhase.StateImageIndex = 0;
            listViewItemMark.StateImageIndex = 0;
            listViewItemId.StateImageIndex = 0;
            listViewItemFunctionality.StateImageIndex = 0;
            listViewItemHostFamily.StateImageIndex = 0;
            listViewItemHostType.StateImageIndex = 0;
            listViewItemHostMark.StateImageIndex = 0;
            listViewItemHostId.StateImageIndex = 0;
            listViewItemSpaceName.StateImageIndex = 0;
            listViewItemSpaceNumber.StateImageIndex = 0;
            listViewItemZoneName.StateImageIndex = 0;
            listViewItemSystemType.StateImageIndex = 0;
            listViewItemSystemName.StateImageIndex = 0;
            listViewItemBidPhase.StateImageIndex = 0;
            listViewItemBidKeynote.StateImageIndex = 0;
            this.listViewFilterLevelList.Items.AddRange(new[]
            {
                listViewItemDocument,
                listViewItemLevel,
                listViewItemDepartment,
                listViewItemRoomName,
                listViewItemRoomNumber,
                listViewItemCategory,
                listViewItemFamily,
                listViewItemType,
                listViewItemPhase,
                listViewItemMark,
                listViewItemId,
                listViewItemFunctionality,
                listViewItemHostFamily,
                listViewItemHostType,
                listViewItemHostMark,
                listViewItemHostId,
                listViewItemSpaceName,
                listViewItemSpaceNumber,
                listViewItemZoneName,
                listViewItemSystemType,
                listViewItemSystemName,
                listViewItemBidPhase,
                listViewItemBidKeynote
            });
            this.listViewFilterLevelList.Location = new Point(3, 3);
            this.listViewFilterLevelList.Name = "listViewFilterLevelList";
            this.listViewFilterLevelList.Size = new Size(181, 423);
            this.listViewFilterLevelList.TabIndex = 3;
            this.listViewFilterLevelList.UseCompatibleStateImageBehavior = false;
            this.listViewFilterLevelList.View = View.List;
            this.listViewFilterLevelList.ItemCheck += this.filterLevelList_ItemCheck;
            this.listViewFilterLevelList.ItemChecked += this.filterLevelList_ItemChecked;
            this.listViewFilterLevelList.SelectedIndexChanged += this.filterLevelList_SelectedIndexChanged;

            // tableLayoutPanelOKCancelMove
            this.tableLayoutPanelOKCancelMove.AutoSize = true;
            this.tableLayoutPanelOKCancelMove.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelOKCancelMove.ColumnCount = 2;
            this.tableLayoutPanelOKCancelMove.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelOKCancelMove.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelOKCancelMove.Controls.Add(this.buttonCancel, 1, 1);
            this.tableLayoutPanelOKCancelMove.Controls.Add(this.buttonMoveUp, 0, 0);
            this.tableLayoutPanelOKCancelMove.Controls.Add(this.buttonOK, 0, 1);
            this.tableLayoutPanelOKCancelMove.Controls.Add(this.buttonMoveDown, 1, 0);
            this.tableLayoutPanelOKCancelMove.Dock = DockStyle.Fill;
            this.tableLayoutPanelOKCancelMove.Location = new Point(3, 432);
            this.tableLayoutPanelOKCancelMove.Name = "tableLayoutPanelOKCancelMove";
            this.tableLayoutPanelOKCancelMove.RowCount = 2;
            this.tableLayoutPanelOKCancelMove.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelOKCancelMove.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelOKCancelMove.Size = new Size(181, 58);
            this.tableLayoutPanelOKCancelMove.TabIndex = 4;

            // tableLayoutPanelMain
            this.tableLayoutPanelMain.AutoSize = true;
            this.tableLayoutPanelMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Controls.Add(this.listViewFilterLevelList, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelOKCancelMove, 0, 1);
            this.tableLayoutPanelMain.Dock = DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new Point(0, 0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 2;
            this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelMain.Size = new Size(187, 493);
            this.tableLayoutPanelMain.TabIndex = 5;

            // ElementFilterControl
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "ElementFilterControl";
            this.Size = new Size(187, 493);
            this.tableLayoutPanelOKCancelMove.ResumeLayout(false);
            this.tableLayoutPanelOKCancelMove.PerformLayout();
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        
        #region Events
        
        /// <summary>Fires when <ya>Ok</ya> button was clicked by user.</summary>
        public event EventHandler OkClicked;

        /// <summary>Fires when <ya>Cancel</ya> button was clicked by user.</summary>
        public event EventHandler CancelClicked;

        /// <summary>Fires when list of selected categories has been changed.</summary>
        public event EventHandler SelectionChanged;
        
        #endregion
    }
}
