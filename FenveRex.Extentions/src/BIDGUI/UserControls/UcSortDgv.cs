/*
 * Builds a checked field list and four buttons in code, then waits for Init to fill the list from
 * an ElementFilter and an earlier selection before the dialog is shown. Until OK is pressed, the
 * order of the items in the list is the only record of the sort order. OK reads the checked items
 * from top to bottom, stores them through the filter, and also writes them back into the selection
 * object passed to Init. Init has to run before OK, because the OK handler uses the filter it
 * stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance;
using Tallenex.Mui;

namespace FenveRex.Extentions.BIDGUI.UserControls
{
    /// <summary>
    /// The panel of the sort dialog (FormSortDgv): the filter's fields as a checked list, the
    /// selected ones first and checked in their order, moved up and down to give the sort order.
    /// OK saves the checked fields in their order as the filter's selection (read back through
    /// ElementFilter.DeserializeSelected) and closes the dialog with OK.
    /// </summary>
    public class UcSortDgv : UserControl
    {
        /// <summary>
        /// Set by Init and used by the OK handler to call SerializeSelected.
        /// </summary>
        private ElementFilter _filter;
        /// <summary>
        /// May be null. When it is given, OK overwrites its Fields with the new order, so the
        /// caller sees the result in the same object.
        /// </summary>
        private ElementFilterSelected _filterSelected;

        public ListView listViewFields;
        public Button buttonMoveUp;
        public Button buttonMoveDown;
        public Button buttonOK;
        public Button buttonCancel;

        public UcSortDgv()
        {
            // Check boxes mark the fields to keep. Single selection means the move buttons act on
            // at most one item. HideSelection false keeps that item highlighted while a button has
            // the focus.
            listViewFields = new ListView { Name = "listViewFields", View = View.List, CheckBoxes = true, MultiSelect = false, HideSelection = false };
            buttonMoveUp = new Button { Name = "buttonMoveUp", Text = Localization.GetString("globalCaptionMoveUp") };
            buttonMoveDown = new Button { Name = "buttonMoveDown", Text = Localization.GetString("globalCaptionMoveDown") };
            buttonOK = new Button { Name = "buttonOK", Text = Localization.GetString("globalCaptionOK") };
            buttonCancel = new Button { Name = "buttonCancel", Text = Localization.GetString("globalCaptionCancel") };
            // A two-by-two grid docked at the bottom, with the move buttons in the first row and
            // OK and Cancel in the second.
            TableLayoutPanel buttons = new TableLayoutPanel { Dock = DockStyle.Bottom, ColumnCount = 2, RowCount = 2, AutoSize = true };
            buttons.Controls.Add(buttonMoveUp, 0, 0);
            buttons.Controls.Add(buttonMoveDown, 1, 0);
            buttons.Controls.Add(buttonOK, 0, 1);
            buttons.Controls.Add(buttonCancel, 1, 1);
            listViewFields.Dock = DockStyle.Fill;
            Controls.Add(listViewFields);
            Controls.Add(buttons);
            // Passes this list and a step of -1 (up) or 1 (down) to the shared MoveSelectedField
            // helper.
            buttonMoveUp.Click += (sender, e) => Common.Controls.ElementFilterControl.MoveSelectedField(listViewFields, -1);
            buttonMoveDown.Click += (sender, e) => Common.Controls.ElementFilterControl.MoveSelectedField(listViewFields, 1);
            buttonOK.Click += buttonOK_Click;
            buttonCancel.Click += buttonCancel_Click;
        }

        public void Init(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            _filter = filter;
            _filterSelected = filterSelected;
            listViewFields.Items.Clear();
            // A null selection or a null field list counts as nothing selected, so every field
            // then appears in filter order, unchecked.
            List<string> selected = filterSelected != null && filterSelected.Fields != null ? filterSelected.Fields : new List<string>();
            // Selected fields come first, in the order of the saved list, followed by the rest in
            // filter order. For example, fields A, B, C with selection [C, A] give C, A, B, with C
            // and A checked. Saved names that the filter no longer has are dropped.
            IEnumerable<Field> fields = filter.Fields.Where(f => selected.Contains(f.Name)).OrderBy(f => selected.IndexOf(f.Name))
                .Concat(filter.Fields.Where(f => !selected.Contains(f.Name)));
            foreach (Field field in fields)
            {
                // The list shows the caption, or the name when the caption is empty. The name goes
                // into Tag because OK saves names, not captions.
                ListViewItem item = new ListViewItem(string.IsNullOrEmpty(field.Caption) ? field.Name : field.Caption);
                item.Tag = field.Name;
                item.Checked = selected.Contains(field.Name);
                listViewFields.Items.Add(item);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            ElementFilterSelected selection = new ElementFilterSelected();
            // The checked items, in their current list order, become the sort order. Unchecked
            // items are left out even if they were moved.
            selection.Fields = listViewFields.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => (string)i.Tag).ToList();
            // Groups are saved as an empty list, so this selection carries fields only.
            selection.Groups = new List<string>();
            _filter.SerializeSelected(selection);
            if (_filterSelected != null)
                _filterSelected.Fields = selection.Fields;
            // Sets DialogResult on the form that hosts this panel before closing it, so the caller
            // of ShowDialog can read the outcome.
            Form form = FindForm();
            form.DialogResult = DialogResult.OK;
            form.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Form form = FindForm();
            form.DialogResult = DialogResult.Cancel;
            form.Close();
        }
    }
}
