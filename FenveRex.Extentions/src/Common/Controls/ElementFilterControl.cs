/*
 * A user control, built in code, for choosing which of a filter's fields are used and in what
 * order. Init fills the group list from the filter, checks the groups already chosen, and then
 * fills the field list. Every later check or uncheck of a group refills the fields while keeping
 * the checked fields and their order. The arrow buttons move the selected field, and OK hands both
 * lists to the filter to be saved before it closes the hosting form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using Tallenex.Mui;
using ElementFilter = FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilter;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// Chooses the grouping (or sort) of a browser: the groups of fields on top, the fields of the
    /// checked groups below, checked ones first in their order (moved up and down). OK saves the
    /// checked fields and groups as the filter's selection (ElementFilter.SerializeSelected) and
    /// closes the form with OK.
    /// </summary>
    public class ElementFilterControl : UserControl
    {
        private ElementFilter _filter;
        private ElementFilterSelected _filterSelected;
        /// <summary>
        /// True while Init adds the groups, so ItemChecked does not refill the fields once per
        /// group; Init fills them once afterwards.
        /// </summary>
        private bool _filling;

        public ListView listViewGroups;
        public ListView listViewFields;
        public Button buttonMoveUp;
        public Button buttonMoveDown;
        public Button buttonOK;

        public ElementFilterControl()
        {
            listViewGroups = new ListView { Name = "listViewGroups", View = View.List, CheckBoxes = true, Dock = DockStyle.Top, Height = 90 };
            listViewFields = new ListView { Name = "listViewFields", View = View.List, CheckBoxes = true, Dock = DockStyle.Fill, MultiSelect = false, HideSelection = false };
            buttonMoveUp = new Button { Name = "buttonMoveUp", Text = "\u2191", Width = 40 };
            buttonMoveDown = new Button { Name = "buttonMoveDown", Text = "\u2193", Width = 40 };
            buttonOK = new Button { Name = "buttonOK", Text = "OK", Width = 50 };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.AddRange(new Control[] { buttonMoveUp, buttonMoveDown, buttonOK });
            // The Fill list is added first because docked controls are laid out starting from the
            // last one added, so the Top list and the Bottom panel take their space before it
            // fills the rest.
            Controls.Add(listViewFields);
            Controls.Add(listViewGroups);
            Controls.Add(buttons);
            listViewGroups.ItemChecked += (sender, e) => { if (!_filling) FillFields(); };
            buttonMoveUp.Click += (sender, e) => MoveSelectedField(listViewFields, -1);
            buttonMoveDown.Click += (sender, e) => MoveSelectedField(listViewFields, 1);
            buttonOK.Click += buttonOK_Click;
        }

        public void Init(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            _filter = filter;
            // A missing selection or a missing list is replaced by an empty one, so the Contains
            // calls here and in FillFields never meet null.
            _filterSelected = filterSelected ?? new ElementFilterSelected();
            if (_filterSelected.Fields == null)
                _filterSelected.Fields = new List<string>();
            if (_filterSelected.Groups == null)
                _filterSelected.Groups = new List<string>();

            _filling = true;
            listViewGroups.Items.Clear();
            // Each item's Tag holds the group name, and its text holds the localized caption; the
            // rest of the control matches groups by Tag.
            foreach (Group group in _filter.Groups ?? new List<Group>())
            {
                ListViewItem item = new ListViewItem(Localization.GetString(group.mlCode, group.Name));
                item.Tag = group.Name;
                item.Checked = _filterSelected.Groups.Contains(group.Name);
                listViewGroups.Items.Add(item);
            }
            _filling = false;
            FillFields();
        }

        /// <summary>
        /// The chosen fields first, in their order (whatever their groups), then the other fields of the
        /// checked groups (all fields when the filter has no groups).
        /// </summary>
        private void FillFields()
        {
            // After the first fill, the list itself decides: its checked items, in their on-screen
            // order, survive a group change. On the first fill, the saved selection supplies them
            // instead.
            List<string> checkedFields = listViewFields.Items.Count > 0
                ? listViewFields.Items.Cast<ListViewItem>().Where(item => item.Checked).Select(item => (string)item.Tag).ToList()
                : _filterSelected.Fields;
            HashSet<string> groups = new HashSet<string>(listViewGroups.Items.Cast<ListViewItem>().Where(item => item.Checked).Select(item => (string)item.Tag));
            // A field stays when the filter has no groups at all, when its Group is checked, or
            // when any name in its GroupCollection is checked.
            List<Field> fields = (_filter.Fields ?? new List<Field>()).Where(field => listViewGroups.Items.Count == 0 || groups.Contains(field.Group)
                || (field.GroupCollection != null && field.GroupCollection.Any(groups.Contains))).ToList();

            listViewFields.Items.Clear();
            // Checked fields come first even if their group is now unchecked, and names no longer
            // in the filter are dropped. For example, saved fields B and A, with a checked group
            // holding A and C, give B checked, A checked, then C unchecked.
            foreach (string name in checkedFields)
            {
                Field field = (_filter.Fields ?? new List<Field>()).FirstOrDefault(f => f.Name == name);
                if (field != null)
                    AddField(field, true);
            }
            foreach (Field field in fields.Where(f => !checkedFields.Contains(f.Name)))
                AddField(field, false);
        }

        private void AddField(Field field, bool isChecked)
        {
            // A name already in the list is not added again, so a name saved twice appears once.
            if (listViewFields.Items.Cast<ListViewItem>().Any(item => (string)item.Tag == field.Name))
                return;
            ListViewItem listViewItem = new ListViewItem(Localization.GetString(field.mlCode, field.Caption ?? field.Name));
            listViewItem.Tag = field.Name;
            listViewItem.Checked = isChecked;
            listViewFields.Items.Add(listViewItem);
        }

        // Moves the list's selected item by step places (also the BID form's sort control's buttons).
        internal static void MoveSelectedField(ListView listViewFields, int step)
        {
            // Nothing happens without a selection or at either end. For example, items A, B, C
            // with B selected and step -1 become B, A, C; a second click then does nothing.
            if (listViewFields.SelectedItems.Count == 0)
                return;
            ListViewItem item = listViewFields.SelectedItems[0];
            int index = item.Index + step;
            if (index < 0 || index >= listViewFields.Items.Count)
                return;
            listViewFields.Items.Remove(item);
            listViewFields.Items.Insert(index, item);
            // The item is selected again after it is re-inserted, so the next click moves the same
            // item.
            item.Selected = true;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // SerializeSelected reads the checked fields and groups, with their order, straight
            // from the two lists.
            _filter.SerializeSelected(listViewFields, listViewGroups);
            Form form = FindForm();
            // Without a hosting form, the selection is saved but nothing closes.
            if (form != null)
            {
                form.DialogResult = DialogResult.OK;
                form.Close();
            }
        }
    }
}
