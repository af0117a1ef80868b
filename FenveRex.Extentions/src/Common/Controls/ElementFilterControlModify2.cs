/*
 * A Windows Forms control for choosing which fields of an ElementFilter are shown and in what
 * order. The upper list holds checkable field items, each tagged with the field Name; the lower
 * list holds checkable groups; four buttons move fields up or down, confirm, or cancel. Init has
 * to run first: it makes sure the selection contains "Common" and at least one field, then builds
 * both lists from saved positions, from the filter's stored field list, or from the selected
 * groups. Checking or unchecking a group copies the check boxes back into _filterSelected, then
 * inserts or removes that group's fields around fixed anchor items, while the item-check handler
 * keeps "Level" checked as a fallback. OK passes both lists to the filter's serialize methods,
 * restores the original selection lists and closes the host form with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Windows;
using System.Text;
using NordeMex;
using NordeMex.Global;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using Tallenex.Mui;
using Localization = Tallenex.Mui.Localization;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// Контрол фильтра
    /// </summary>
    public class ElementFilterControlModify2 : UserControl
    {
        /// <summary>
        /// Source of every field and group; Init assigns it, and the refresh, restore and OK paths
        /// read it, so none of them can run before Init.
        /// </summary>
        private ElementFilter _filter;
        private bool _sys = true;
        /// <summary>
        /// Selection being edited: field names in Fields, group names in Groups, and optional saved
        /// positions in Indexes that pair with Fields by position. RefreshFieldData swaps new lists
        /// into Fields and Groups; btOK_Click puts the originals back.
        /// </summary>
        public ElementFilterSelected _filterSelected;
        /// <summary>
        /// Gate for both check-box handlers: while it is false they change nothing beyond clearing
        /// the selection, so Init clears it before refilling the lists and the Checked changes made
        /// during the fill are ignored.
        /// </summary>
        public bool _isLoaded = false;
        /// <summary>
        /// Holds the Fields list reference that _filterSelected had right after EnforceCommonGroup;
        /// RefreshFieldData assigns new lists without touching this one, and btOK_Click assigns it
        /// back.
        /// </summary>
        private List<string> originalSelectedFields;
        /// <summary>
        /// Same as originalSelectedFields, for the Groups list.
        /// </summary>
        private List<string> originalSelectedGroups;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// Group list: Tag is the group Name and Text its localized caption; its checked items
        /// become _filterSelected.Groups in RefreshFieldData.
        /// </summary>
        internal System.Windows.Forms.ListView listViewGroups;
        internal System.Windows.Forms.Panel bottomnPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button buttonMoveUp;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonMoveDown;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        /// <summary>
        /// Field list: Tag is the field Name and Text the caption. ContainsField and most lookups
        /// compare Tag, while ListViewItemsConains and RemoveFormListViewByViewIfChecked compare
        /// Text.
        /// </summary>
        public System.Windows.Forms.ListView listViewFields;
        private System.Windows.Forms.TableLayoutPanel tlpMain;
        public System.Windows.Forms.SplitContainer splitContainer1;
        public System.Windows.Forms.ColumnHeader columnHeader1;

        /// <summary>
        /// Конструктор
        /// </summary>
        public ElementFilterControlModify2()
        {
            InitializeComponent();
            if (!this.DesignMode)
            {
                // The localization pass over the control's texts is skipped in design mode, so the
                // designer keeps its own captions such as "btMoveUp".
                Localization.SetControlsText(this);
            }
        }
        /// <summary>
        /// Возвращает свойства
        /// </summary>
        public ElementFilterSelected GetElementFilterSelected
        {
            // Returns the same object passed to Init. After OK, its Fields and Groups are again
            // the lists it held after EnforceCommonGroup; after Cancel they may be the lists
            // RefreshFieldData built last.
            get
            {
                return this._filterSelected;
            }
        }
        /// <summary>
        /// Удалит поля из ListView по указанному фильтру
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="group"></param>
        /// <param name="groupName"></param>
        public void RemoveFormListView(ElementFilter filter, string group, string groupName)
        {
            // For every filter field whose GroupCollection contains group, removes each list item
            // whose Tag equals that field's name. A field listed under several groups is removed
            // as soon as any one of those groups is unchecked, even if another of its groups stays
            // checked.
            foreach (var field in filter.Fields)
            {
                if (field.GroupCollection.Any(x => x == group))
                {
                    foreach (ListViewItem it in listViewFields.Items)
                    {
                        var itemTag = it.Tag.ToString();
                        if (itemTag == field.Name)
                        {
                            listViewFields.Items.Remove(it);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Удалит поля из ListView по указанному фильтру, если рассматриваемая категория отмечена чекбоксом
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="group"></param>
        /// <param name="groupName"></param>
        public void RemoveFormListViewByViewIfChecked(ElementFilter filter, string group, string groupName)
        {
            // Acts only when group equals the localized text for the groupName key, so group is
            // compared as a caption, not a Tag. Items are then matched by Text against field.Name,
            // which only finds items whose caption equals their name.
            if (group == Localization.GetString(groupName))
            {
                foreach (var field in filter.Fields)
                {
                    if (field.GroupCollection.Any(x => x == Localization.GetString(groupName)))
                    {
                        foreach (ListViewItem it in listViewFields.Items)
                        {
                            if (it.Text == field.Name)
                                listViewFields.Items.Remove(it);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Adds the fields of the group just checked, placing them after an anchor item that
        /// belongs to another group already checked, and then re-checks the saved field names. The
        /// anchor depends on which other group is selected, tested in a fixed priority order. When
        /// the chosen anchor tag is not in the list, that group's fields are not inserted. When no
        /// anchor branch applies, the fields go to the top of the list. Groups other than Common,
        /// Mechanical, Architectural and Host are appended at the end instead.
        /// </summary>
        private void InsertIntoListView(string group, ElementFilter filter, ElementFilterSelected filterSelected)
        {
            

            // With no groups selected, every filter field is appended unchecked; AddNewField skips
            // names already listed.
            if (filterSelected.Groups.Count == 0)
            {
                foreach (var field in filter.Fields)
                {
                    AddNewField(field, false);
                }
                SelectSelected(filterSelected);
                return;
            }
            IEnumerator<ListViewItem> enumerator;
            // Common is anchored after "Room Number" when Architectural is selected, otherwise
            // after "Space Number" for Mechanical, otherwise after "Host ID" for Host; each search
            // stops after its first insert.
            if (group == "Common")
            {
                // The variable names are crossed: levels holds the field named "Document" and
                // documents the field named "Level". InsertInListViewAfterIndex skips both names,
                // so they are inserted separately below.
                var levels = filter.Fields.Where(x => x.Name == "Document").ToList();
                var documents = filter.Fields.Where(x => x.Name == "Level").ToList();
                if (filterSelected.Groups.Any(x => x == "Architectural"))
                {
                    using (enumerator = listViewFields.Items.Cast<ListViewItem>().GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            ListViewItem item = enumerator.Current;
                            if (item.Tag.ToString() == "Room Number")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Common", filter);
                                break;
                            }
                        }
                    }
                    // Document is inserted at position 0 and then Level at position 1. Example:
                    // [A, B] becomes [Document, A, B] and then [Document, Level, A, B].
                    if (levels != null)
                    {
                        if (levels.Count > 0)
                        {
                            Field newField = levels[0];
                            var listItem = new ListViewItem();
                            string caption = newField.Name;
                            if (!string.IsNullOrEmpty(newField.Caption))
                                caption = newField.Caption;
                            else if (!string.IsNullOrEmpty(newField.mlCode))
                                caption = Localization.GetString(newField.mlCode, newField.Name);
                            // Caption rule, as in AddNewField: the Caption if set, otherwise the
                            // localized mlCode text, otherwise the Name; the Tag stays the Name.
                            listItem.Text = caption;
                            listItem.Tag = newField.Name;
                            listItem.Checked = false;
                            listViewFields.Items.Insert(0, listItem);
                        }
                    }
                    // Inserted at 1 after Document took 0, so Level always sits second.
                    if (documents != null)
                    {
                        if (documents.Count > 0)
                        {
                            Field newField = documents[0];
                            var listItem = new ListViewItem();
                            string caption = newField.Name;
                            if (!string.IsNullOrEmpty(newField.Caption))
                                caption = newField.Caption;
                            else if (!string.IsNullOrEmpty(newField.mlCode))
                                caption = Localization.GetString(newField.mlCode, newField.Name);
                            listItem.Text = caption;
                            listItem.Tag = newField.Name;
                            listItem.Checked = false;
                            listViewFields.Items.Insert(1, listItem);
                        }
                    }
                }
                else if (filterSelected.Groups.Any(x => x == "Mechanical"))
                {
                    // Same placement as the Architectural case, anchored on "Space Number".
                    using (enumerator = listViewFields.Items.Cast<ListViewItem>().GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            ListViewItem item = enumerator.Current;
                            if (item.Tag.ToString() == "Space Number")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Common", filter);
                                break;
                            }
                        }
                    }
                    // Document then Level go to the front exactly as in the Architectural case.
                    if (levels != null)
                    {
                        if (levels.Count > 0)
                        {
                            Field newField = levels[0];
                            var listItem = new ListViewItem();
                            string caption = newField.Name;
                            if (!string.IsNullOrEmpty(newField.Caption))
                                caption = newField.Caption;
                            else if (!string.IsNullOrEmpty(newField.mlCode))
                                caption = Localization.GetString(newField.mlCode, newField.Name);
                            listItem.Text = caption;
                            listItem.Tag = newField.Name;
                            listItem.Checked = false;
                            listViewFields.Items.Insert(0, listItem);
                        }
                    }
                    if (documents != null)
                    {
                        if (documents.Count > 0)
                        {
                            Field newField = documents[0];
                            var listItem = new ListViewItem();
                            string caption = newField.Name;
                            if (!string.IsNullOrEmpty(newField.Caption))
                                caption = newField.Caption;
                            else if (!string.IsNullOrEmpty(newField.mlCode))
                                caption = Localization.GetString(newField.mlCode, newField.Name);
                            listItem.Text = caption;
                            listItem.Tag = newField.Name;
                            listItem.Checked = false;
                            listViewFields.Items.Insert(1, listItem);
                        }
                    }
                }
                else if (filterSelected.Groups.Any(x => x == "Host"))
                {
                    // Same placement again, anchored on "Host ID".
                    using (enumerator = listViewFields.Items.Cast<ListViewItem>().GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            ListViewItem item = enumerator.Current;
                            if (item.Tag.ToString() == "Host ID")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Common", filter);
                                break;
                            }
                        }
                    }
                    // Document and Level are put in front here as well.
                    if (levels != null)
                    {
                        if (levels.Count > 0)
                        {
                            Field newField = levels[0];
                            var listItem = new ListViewItem();
                            string caption = newField.Name;
                            if (!string.IsNullOrEmpty(newField.Caption))
                                caption = newField.Caption;
                            else if (!string.IsNullOrEmpty(newField.mlCode))
                                caption = Localization.GetString(newField.mlCode, newField.Name);
                            listItem.Text = caption;
                            listItem.Tag = newField.Name;
                            listItem.Checked = false;
                            listViewFields.Items.Insert(0, listItem);
                        }
                    }
                    if (documents != null)
                    {
                        if (documents.Count > 0)
                        {
                            Field newField = documents[0];
                            var listItem = new ListViewItem();
                            string caption = newField.Name;
                            if (!string.IsNullOrEmpty(newField.Caption))
                                caption = newField.Caption;
                            else if (!string.IsNullOrEmpty(newField.mlCode))
                                caption = Localization.GetString(newField.mlCode, newField.Name);
                            listItem.Text = caption;
                            listItem.Tag = newField.Name;
                            listItem.Checked = false;
                            listViewFields.Items.Insert(1, listItem);
                        }
                    }
                }
                else
                {
                    // No anchor group is selected: if any filter field belongs to Common, all
                    // Common fields are inserted from index 0 (index -1 plus one). Document and
                    // Level are then pushed in front of them.
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Common"))
                        {
                            InsertInListViewAfterIndex(listViewFields, -1, "Common", filter);
                            break;
                        }
                    }
                    // Document goes to position 0 as in the other Common cases.
                    if (levels != null)
                    {
                        if (levels.Count > 0)
                        {
                            Field newField = levels[0];
                            var listItem = new ListViewItem();
                            string caption = newField.Name;
                            if (!string.IsNullOrEmpty(newField.Caption))
                                caption = newField.Caption;
                            else if (!string.IsNullOrEmpty(newField.mlCode))
                                caption = Localization.GetString(newField.mlCode, newField.Name);
                            listItem.Text = caption;
                            listItem.Tag = newField.Name;
                            listItem.Checked = false;
                            listViewFields.Items.Insert(0, listItem);
                        }
                    }
                    // Level goes to position 1 as in the other Common cases.
                    if (documents != null)
                    {
                        if (documents.Count > 0)
                        {
                            Field newField = documents[0];
                            var listItem = new ListViewItem();
                            string caption = newField.Name;
                            if (!string.IsNullOrEmpty(newField.Caption))
                                caption = newField.Caption;
                            else if (!string.IsNullOrEmpty(newField.mlCode))
                                caption = Localization.GetString(newField.mlCode, newField.Name);
                            listItem.Text = caption;
                            listItem.Tag = newField.Name;
                            listItem.Checked = false;
                            listViewFields.Items.Insert(1, listItem);
                        }
                    }
                }
            }
            else if (group == "Mechanical")
            {
                // Mechanical fields follow "Level" when Common is selected, otherwise "Department"
                // when Architectural is, otherwise they go to the top.
                if (filterSelected.Groups.Any(x => x == "Common"))
                {
                    using (enumerator = listViewFields.Items.Cast<ListViewItem>().GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            ListViewItem item = enumerator.Current;
                            if (item.Tag.ToString() == "Level")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Mechanical", filter);
                                break;
                            }
                        }
                    }
                }
                else if (filterSelected.Groups.Any(x => x == "Architectural"))
                {
                    using (enumerator = listViewFields.Items.Cast<ListViewItem>().GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            ListViewItem item = enumerator.Current;
                            if (item.Tag.ToString() == "Department")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Mechanical", filter);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // The loop only checks that the group has at least one field; the single call
                    // then inserts every Mechanical field from index 0.
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Mechanical"))
                        {
                            InsertInListViewAfterIndex(listViewFields, -1, "Mechanical", filter);
                            break;
                        }
                    }
                }
            }
            else if (group == "Architectural")
            {
                // Architectural fields follow "Space Number" when Mechanical is selected,
                // otherwise "Level" when Common is, otherwise they go to the top.
                if (filterSelected.Groups.Any(x => x == "Mechanical"))
                {
                    using (enumerator = listViewFields.Items.Cast<ListViewItem>().GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            ListViewItem item = enumerator.Current;
                            if (item.Tag.ToString() == "Space Number")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Architectural", filter);
                                break;
                            }
                        }
                    }
                }
                else if (filterSelected.Groups.Any(x => x == "Common"))
                {
                    using (enumerator = listViewFields.Items.Cast<ListViewItem>().GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            ListViewItem item = enumerator.Current;
                            // An item with a null Tag makes ToString throw; the catch skips that
                            // item and the search goes on.
                            try
                            {
                                if (item.Tag.ToString() == "Level")
                                {
                                    InsertInListViewAfterIndex(listViewFields, item.Index, "Architectural", filter);
                                    break;
                                }
                                continue;
                            }
                            catch { }
                        }
                    }
                }
                else
                {
                    // Inserts all Architectural fields from index 0 once at least one exists.
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Architectural"))
                        {
                            InsertInListViewAfterIndex(listViewFields, -1, "Architectural", filter);
                            break;
                        }
                    }
                }
            }
            else if (group == "Host")
            {
                // Host fields follow "Level" with Common, otherwise "System Type" with Mechanical,
                // otherwise "Department" with Architectural, otherwise they go to the top.
                if (filterSelected.Groups.Any(x => x == "Common"))
                {
                    using (enumerator = listViewFields.Items.Cast<ListViewItem>().GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            ListViewItem item = enumerator.Current;
                            if (item.Tag.ToString() == "Level")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Host", filter);
                                break;
                            }
                        }
                    }
                }
                else if (filterSelected.Groups.Any(x => x == "Mechanical"))
                {
                    using (enumerator = listViewFields.Items.Cast<ListViewItem>().GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            ListViewItem item = enumerator.Current;
                            if (item.Tag.ToString() == "System Type")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Host", filter);
                                break;
                            }
                        }
                    }
                }
                else if (filterSelected.Groups.Any(x => x == "Architectural"))
                {
                    using (enumerator = listViewFields.Items.Cast<ListViewItem>().GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            ListViewItem item = enumerator.Current;
                            if (item.Tag.ToString() == "Department")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Host", filter);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Inserts all Host fields from index 0 once at least one exists.
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Host"))
                        {
                            InsertInListViewAfterIndex(listViewFields, -1, "Host", filter);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Other groups, such as Costs, Selected Parameters, Child or Assembly, are
                // appended at the end without the GlobalConstants quantity parameter; AddNewField
                // ignores names already present.
                foreach (var field in filter.Fields)
                {
                    if (field.GroupCollection.Any(x => x == group)
                        && field.Name!= GlobalConstants.ParameterName_res_Quantity)
                        AddNewField(field, false);
                }
            }
            // Runs after placement, so newly inserted items, which start unchecked, pick up their
            // saved check state.
            SelectSelected(filterSelected);
        }

        /// <summary>
        /// Sets Checked on each item whose Tag is listed in filterSelected.Fields; items not listed
        /// keep their current state and are never cleared here.
        /// </summary>
        private void SelectSelected(ElementFilterSelected filterSelected)
        {
            foreach (ListViewItem it in listViewFields.Items)
            {
                if (filterSelected.Fields.Any(x => x == it.Tag.ToString()))
                {
                    it.Checked = true;
                }
            }
        }



        /// <summary>
        /// Inserts every field of groupName except Level and Document, in filter order, at
        /// consecutive positions after index. Example: index 3 with three matching fields puts them
        /// at 4, 5 and 6 and moves the old item 4 to 7; index -1 starts at 0. The listViewFields
        /// parameter hides the field of the same name. Unlike AddNewField, this path does not call
        /// ContainsField.
        /// </summary>
        private void InsertInListViewAfterIndex(ListView listViewFields, int index, string groupName, ElementFilter filter)
        {
            foreach (var field in filter.Fields)
            {
                if (field.GroupCollection.Any(x => x == groupName) && field.Name != "Level"
                    && field.Name != "Document")
                {
                    var listItem = new ListViewItem();
                    string caption = field.Name;
                    if (!string.IsNullOrEmpty(field.Caption))
                        caption = field.Caption;
                    else if (!string.IsNullOrEmpty(field.mlCode))
                        caption = Localization.GetString(field.mlCode, field.Name);
                    listItem.Text = caption;
                    listItem.Tag = field.Name;
                    listItem.Checked = false;
                    listViewFields.Items.Insert(++index, listItem);
                    // The column is refitted after each insert so it keeps up with the widest
                    // caption.
                    AutoResizeColumns();
                }
            }
        }

        /// <summary>
        /// Заполнение ListView
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="filterSelected"></param>
        /// <param name="selectedGroupItem"></param>
        public void FillFieldsListView(ElementFilter filter, ElementFilterSelected filterSelected, ListViewItem selectedGroupItem)
        {
            // Incremental update after one group's check box changed. filterSelected must already
            // hold the groups checked now, as RefreshFieldData provides. With no group checked,
            // the list is rebuilt from all filter fields. An unchecked group has its fields
            // removed. A checked group is merged in by InsertIntoListView.
            var groupName = selectedGroupItem.Tag.ToString();
            var isChecked = selectedGroupItem.Checked;
            if (filterSelected.Groups.Count == 0)
            {
                listViewFields.Items.Clear();
                foreach (var field in filter.Fields)
                {
                    AddNewField(field, false);
                }
                SelectSelected(filterSelected);
                return;
            }

            // Only the eight known group tags lead to a removal; any other unchecked group leaves
            // the list unchanged, and in every case the method returns here.
            if (!isChecked)
            {
                if (groupName == "Common")
                    RemoveFormListView(filter, groupName, "globalCaptionCommon");
                if (groupName == "Mechanical")
                    RemoveFormListView(filter, groupName, "globalCaptionMechanical");
                if (groupName == "Architectural")
                    RemoveFormListView(filter, groupName, "globalCaptionArchitectural");
                if (groupName == "Host")
                    RemoveFormListView(filter, groupName, "globalCaptionHost");
                if (groupName == "Costs")
                    RemoveFormListView(filter, groupName, "globalCaptionCosts");
                if (groupName == "Selected Parameters")
                    RemoveFormListView(filter, groupName, "globalCaptionSelectedParemeters");
                if (groupName == "Child")
                    RemoveFormListView(filter, groupName, "globalCaptionChild");
                if (groupName == "Assembly")
                    RemoveFormListView(filter, groupName, "globalCaptionAssembly");
                return;
            }
            // When the group just checked is the only one, the list is cleared first so only its
            // fields remain. With more groups, the existing items stay and the new ones are merged
            // around them.
            if (filterSelected.Groups.Count == 1)
            {
                this.listViewFields.Items.Clear();
            }
            if (filterSelected.Groups.Count == 0)
            {
                this.listViewFields.Items.Clear();
            }
            // The group's Tag, not its caption, selects the placement branch in
            // InsertIntoListView.
            this.InsertIntoListView(groupName, filter, filterSelected);
        }

        /// <summary>
        /// Заполнение ListView
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="filterSelected"></param>
        public virtual void FillFieldsListView(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            // Full build used by Init and FromXml. It appends the fields of each selected group in
            // a fixed group order through AddFieldEPP2, which checks saved names and never adds a
            // name twice, so a field shared by two groups appears where the first of them puts it.
            // With Common selected the order is Document, Level, Mechanical, Architectural, Common
            // with the Host fields right after the Common field "Id", Costs, Selected Parameters,
            // Assembly. Without Common it is Mechanical, Architectural, Host, Costs, Selected
            // Parameters, Assembly.
            if (filterSelected.Groups.Any(x => x == "Common"))
            {
                // The names are crossed again: level is the "Document" field and document the
                // "Level" field, so Document is listed first.
                var level = filter.GetField("Document");
                var document = filter.GetField("Level");
                AddFieldEPP2(level);
                AddFieldEPP2(document);
                if (filterSelected.Groups.Any(x => x == "Mechanical"))
                {
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Mechanical"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Architectural"))
                {
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Architectural"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
                // This inner test repeats the outer one and is always true inside this branch.
                if (filterSelected.Groups.Any(x => x == "Common"))
                {
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Common"))
                        {
                            // This condition is true for every name, so Level and Document pass
                            // too; AddFieldEPP2 finds them already listed and adds nothing.
                            if (field.Name != "Level" || field.Name != "Document")
                            {
                                AddFieldEPP2(field);
                                // Host fields are placed right after the Common field named "Id".
                                // If no Common field has that name, no Host field is added in this
                                // branch.
                                if (field.Name == "Id")
                                {
                                    if (filterSelected.Groups.Any(x => x == "Host"))
                                    {
                                        if (filterSelected.Groups.Any(x => x == "Host"))
                                        {
                                            foreach (var fieldHost in filter.Fields)
                                            {
                                                if (fieldHost.GroupCollection.Any(x => x == "Host"))
                                                {
                                                    AddFieldEPP2(fieldHost);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Costs"))
                {
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Costs"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Selected Parameters"))
                {
                    foreach (var field in filter.Fields)
                    {
                        // Both the literal "Quantity" and the GlobalConstants quantity name are
                        // kept out of the list.
                        if (field.GroupCollection.Any(x => x == "Selected Parameters")
                            && field.Name != "Quantity"
                            && field.Name != GlobalConstants.ParameterName_res_Quantity)
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Assembly"))
                {
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Assembly"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
            }
            else
            {
                // Without Common, no Document or Level field is put in front and no Common field
                // is added; Host fields simply follow Architectural.
                if (filterSelected.Groups.Any(x => x == "Mechanical"))
                {
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Mechanical"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Architectural"))
                {
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Architectural"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Host"))
                {
                    // Repeats the enclosing test, so it is always true here.
                    if (filterSelected.Groups.Any(x => x == "Host"))
                    {
                        foreach (var field in filter.Fields)
                        {
                            if (field.GroupCollection.Any(x => x == "Host"))
                            {
                                AddFieldEPP2(field);
                            }
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Costs"))
                {
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Costs"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Selected Parameters"))
                {
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Selected Parameters")
                            && field.Name != "Quantity"
                            && field.Name != GlobalConstants.ParameterName_res_Quantity)
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Assembly"))
                {
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Assembly"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses only the first element of document. A null list adds nothing, while an empty list
        /// makes the List indexer throw. The field is added checked when its name is in
        /// _filterSelected.Fields, otherwise unchecked, and never when already present, so Init
        /// must have set _filterSelected first.
        /// </summary>
        public void AddFieldEPP(List<Field> document)
        {
            if (document != null)
            {
                var field = document[0];
                if (_filterSelected.Fields.Any(x => x == field.Name) && !ContainsField(field.Name))
                    AddNewField(field, true);
                if (!ContainsField(field.Name))
                    AddNewField(field, false);
            }

        }
        /// <summary>
        /// Same rule for one field. The first test adds it checked if it is a saved selection; the
        /// second then finds it present, or adds it unchecked if it was not selected. A null field
        /// throws when its Name is read.
        /// </summary>
        public virtual void AddFieldEPP2(Field field)
        {
            if (_filterSelected.Fields.Any(x => x == field.Name) && !ContainsField(field.Name))
                AddNewField(field, true);

            if (!ContainsField(field.Name))
                AddNewField(field, false);
        }
        /// <summary>
        /// Makes sure Groups contains "Common" and Fields is not empty before the lists are built.
        /// If Groups is null or lacks Common, it is replaced by a new list holding only "Common",
        /// dropping any other group names. Fields then gets "Level" if it is null or empty.
        /// Example: Groups [Mechanical] with Fields [] become [Common] and [Level].
        /// </summary>
        private void EnforceCommonGroup(ElementFilterSelected selectedFilter)
        {
            if (selectedFilter.Groups != null)
            {
                var isCommonGroupPresent = false;
                // Each "Common" entry calls AddLevelField; repeats do no harm because
                // AddLevelField acts only on a null or empty list.
                foreach (var item in selectedFilter.Groups) if (!String.IsNullOrWhiteSpace(item) && item == "Common")
                    {
                        AddLevelField(selectedFilter);

                        isCommonGroupPresent = true;
                    }

                if (!isCommonGroupPresent)
                {
                    selectedFilter.Groups = new List<string> { "Common" };
                    AddLevelField(selectedFilter);
                }
            }
            else
            {
                selectedFilter.Groups = new List<string> { "Common" };
                AddLevelField(selectedFilter);
            }
        }

        /// <summary>
        /// Adds "Level" only to an empty list and creates a new list [Level] for null; a non-empty
        /// selection is left as it is.
        /// </summary>
        private static void AddLevelField(ElementFilterSelected selectedFilter)
        {
            if (selectedFilter.Fields != null)
            {
                if (selectedFilter.Fields.Count == 0)
                    selectedFilter.Fields.Add("Level");
            }
            else selectedFilter.Fields = new List<string> { "Level" };
        }
        /// <summary>
        /// Инициализатор
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="filterSelected"></param>
        public void Init(ElementFilter filter, ElementFilterSelected filterSelected)
        {

            // Needed before the control is used: normalizes filterSelected, stores it and the
            // filter, empties both lists and fills them again. FromXml returns false only when the
            // filter's stored field list or _filterSelected is null. In that case the fields come
            // from the selected groups and the groups from AddGroups.
            EnforceCommonGroup(filterSelected);

            // Cleared before any item is added so the check-box handlers leave the fill alone.
            _isLoaded = false;
            _filterSelected = filterSelected;
            _filter = filter;
            // Taken after EnforceCommonGroup, so the saved lists already include Common and the
            // Level fallback; only references are kept, not copies.
            originalSelectedFields = filterSelected.Fields;
            originalSelectedGroups = filterSelected.Groups;

            this.listViewFields.Items.Clear();
            this.listViewGroups.Items.Clear();
            if (!FromXml())
            {
                this.listViewFields.Items.Clear();
                // Fallback build: fields of the selected groups, then the selected groups checked,
                // followed by the remaining filter groups unchecked.
                this.FillFieldsListView(this._filter, this._filterSelected);
                AddGroups(filter, filterSelected);
                // If the Selected Parameters group is checked, its items are dropped and appended
                // again at the end.
                RefreshSelectedParametersFields(filter, filterSelected);
            }
            else
            {
                // The same Selected Parameters refresh can reorder items, so saved positions are
                // applied again right after it.
                RefreshSelectedParametersFields(filter, filterSelected);
                AddSelectedFieldsWithIndexes(this._filterSelected);
            }
            // Run once the list is final; with nothing selected yet, both move buttons end up
            // disabled.
            this.SetMoveButtons();
        }

        /// <summary>
        /// Adds the selected groups first, checked and in selection order, then every other filter
        /// group unchecked. ContainsGroup guards only the second loop, so a name repeated in
        /// filterSelected.Groups appears twice. An exception while looking up or adding one group
        /// drops only that group. Example: selected [Common, Host] with filter groups Common,
        /// Mechanical, Host gives Common (checked), Host (checked), Mechanical.
        /// </summary>
        private void AddGroups(ElementFilter filter, ElementFilterSelected filterSelected)
        {

            foreach (var item in filterSelected.Groups)
            {
                try
                {
                    Group group = filter.GetGroup(item);
                    var listItem = new ListViewItem();
                    listItem.Text = Localization.GetString(group.mlCode, group.Name);
                    listItem.Tag = group.Name;
                    listItem.Checked = true;
                    this.listViewGroups.Items.Add(listItem);
                }
                catch
                {

                }
            }

            if (_filter.Groups != null)
            {
                foreach (var group in _filter.Groups)
                {
                    try
                    {
                        if (!ContainsGroup(group.Name))
                        {
                            var listItem = new ListViewItem();
                            listItem.Text = Localization.GetString(group.mlCode, group.Name);
                            listItem.Tag = group.Name;
                            listViewGroups.Items.Add(listItem);
                        }
                    }
                    catch { }
                }
            }
        }

        private void RefreshSelectedParametersFields(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            foreach (ListViewItem group in listViewGroups.Items)
            {
                // The group is found by its displayed caption compared with the localized
                // "globalCaptionSelectedParemeters" text, and only while it is checked.
                if (group.Text == Localization.GetString("globalCaptionSelectedParemeters") && group.Checked)
                {
                    // For each item, the first filter field with the same name decides. The item
                    // is kept when that field is outside Selected Parameters. It is removed when
                    // that field belongs to Selected Parameters, or when no filter field has that
                    // name.
                    foreach (ListViewItem item in listViewFields.Items)
                    {
                        var deleteL = true;
                        foreach (var field in _filter.Fields)
                        {
                            if ((item.Tag as string) == field.Name && field.GroupCollection.Any(x => x == "Selected Parameters"))
                            {
                                deleteL = true;
                                break;
                            }
                            else if ((item.Tag as string) == field.Name)
                            {
                                deleteL = false;
                                break;
                            }
                        }
                        if (deleteL)
                            listViewFields.Items.Remove(item);
                    }
                    // Appends the group's fields again through InsertIntoListView, leaving out the
                    // GlobalConstants quantity name, and re-checks the saved ones.
                    InsertIntoListView(group.Tag.ToString(), filter, filterSelected);
                }
            }

        }

        /// <summary>
        /// Загрузка из xml файла
        /// </summary>
        /// <returns></returns>
        private bool FromXmlOld()
        {
            // Restore path used when no usable Indexes exist. DeserializeAllFields supplies the
            // stored field order and group list. Each stored field is appended, checked when its
            // name is in _filterSelected.Fields. Stored groups are added if not yet present,
            // checked when in _filterSelected.Groups; filter groups that were not stored are not
            // added here. Returns false and adds nothing when the stored data or the selection is
            // null.
            var selected = this._filter.DeserializeAllFields();
            this._filter.DeserializeSelected();
            var selectedFilter = this._filterSelected;
            if (selected!=null && selectedFilter!=null)
            {
                foreach (var fieldName in selected.Fields)
                {
                    Field field = this._filter.GetField(fieldName);
                    // If GetField returns null for a stored name, reading field.Name throws and
                    // the catch skips that name.
                    try
                    {
                        if (this._filterSelected.Fields.Any(x => x == field.Name) && !ContainsField(field.Name))
                            AddNewField(field, true);

                        if (!ContainsField(field.Name))
                            AddNewField(field, false);
                    }
                    catch { }
                }
                if (selected.Groups != null)
                {
                    foreach (var groupName in selected.Groups)
                    {
                        // A stored group that cannot be looked up or captioned is skipped by the
                        // catch.
                        try
                        {
                            Group group = this._filter.GetGroup(groupName);
                            if (!this.ContainsGroup(group.Name))
                            {
                                var listItem = new ListViewItem();
                                listItem.Text = Localization.GetString(group.mlCode, group.Name);
                                listItem.Tag = group.Name;
                                if (selectedFilter.Groups.Any(x => x == listItem.Tag.ToString()))
                                {
                                    listItem.Checked = true;
                                }
                                this.listViewGroups.Items.Add(listItem);
                            }
                        }
                        catch { }
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Saved positions are used only when Indexes has exactly one entry per selected field
        /// name. In that case the list is built from the groups, the groups are added, and each
        /// selected field is moved to its saved position. Otherwise FromXmlOld takes over. Fields
        /// is not null here because EnforceCommonGroup has run in Init.
        /// </summary>
        private bool FromXml()
        {
            if(_filterSelected.Indexes!=null && _filterSelected.Indexes.Count == _filterSelected.Fields.Count)
            {
                this.listViewFields.Items.Clear();
                this.FillFieldsListView(this._filter, this._filterSelected);
                this.AddGroups(this._filter, this._filterSelected);
                this.AddSelectedFieldsWithIndexes(this._filterSelected);
                return true;
            }

            return FromXmlOld();
        }

        /// <summary>
        /// Выбор настраиваемых полей по последнему сделанному выбору
        /// </summary>
        /// <param name="_filterSelected"></param>
        private void AddSelectedFieldsWithIndexes(ElementFilterSelected _filterSelected)
        {
            // Pairs Fields and Indexes by position: the field named Fields[k] is moved to
            // Indexes[k]. Moves run one after another in filter-field order. Example: list
            // [Document, Area, Level], Fields [Area, Level], Indexes [2, 0], filter order Level
            // then Area: Level moves to 0, giving [Level, Document, Area], and Area is already at
            // 2. A null or short Indexes list throws inside the try, and that field stays where it
            // is.
            foreach (var field in this._filter.Fields)
            {
                try
                {
                    if (_filterSelected.Fields.Any(x => x == field.Name) && ContainsField(field.Name))
                        this.SelectField(field.Name, _filterSelected.Indexes[_filterSelected.Fields.IndexOf(field.Name)]);
                }
                catch { }
            }
        }

        /// <summary>
        /// Перемещает параметры
        /// </summary>
        /// <param name="name"></param>
        /// <param name="newIndex"></param>
        private void SelectField(string name, int newIndex)
        {
            // Moves the item tagged name to newIndex, clamping any index past the end to the last
            // position: with 5 items, 7 becomes 4. If several items carry the tag, the last one
            // found is moved. A name not in the list changes nothing.
            var count = listViewFields.Items.Count;
            if (newIndex >= count)
                newIndex = count - 1;
            var index = -1;
            foreach (ListViewItem it in listViewFields.Items)
            {
                var tag = it.Tag as string;
                if (tag == name)
                {
                    index = it.Index;
                }
            }
            if (index != -1)
            {
                if (index != newIndex)
                {
                    var item = listViewFields.Items[index];
                    listViewFields.Items.RemoveAt(index);
                    listViewFields.Items.Insert(newIndex, item);
                }
            }

        }


        /// <summary>
        /// Создание нового элемента для добавления в лист окна.
        /// </summary>
        /// <param name="field">Поле для нового элемента</param>
        /// <param name="itemChecked">Отмечен ли новый элемент</param>
        public void AddNewField(Field field, bool itemChecked)
        {
            // Caption priority is Field.Caption when set, otherwise the localized text for mlCode,
            // otherwise the Name. The Tag is always the Name, which is how ContainsField and the
            // rest of the control identify items. A name already listed is not added again, but
            // the column is refitted either way.
            var listItem = new ListViewItem();
            string caption = field.Name;
            if (!string.IsNullOrEmpty(field.Caption))
                caption = field.Caption;
            else if (!string.IsNullOrEmpty(field.mlCode))
                caption = Localization.GetString(field.mlCode, field.Name);
            listItem.Text = caption;
            listItem.Tag = field.Name;
            listItem.Checked = itemChecked;
            if (!ContainsField(listItem.Tag as string))
                this.listViewFields.Items.Add(listItem);
            this.AutoResizeColumns();
        }
        /// <summary>
        /// Поиск строки среди выбранных полей
        /// </summary>
        /// <param name="value">Строка для поиска</param>
        /// <returns>Есть ли поле с такой строкой</returns>
        public bool ListViewItemsConains(string value)
        {
            // Compares the displayed Text, not the Tag, so it finds a field by caption; a field
            // whose caption differs from its name is not found by its name.
            foreach (ListViewItem item in this.listViewFields.Items)
            {
                if (item.Text == value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Вставление новой строки в конец списка выбранных сущностей
        /// </summary>
        /// <param name="field">Строка для вставления</param>
        /// <param name="itemChecked">Выбран ли соответствующий чекбокс</param>
        private void AddNewFieldString(string field, bool itemChecked)
        {
            // The given string serves as both Text and Tag of the new item.
            var listItem = new ListViewItem();
            string caption = field;

            if (string.IsNullOrEmpty(field))
                caption = field;

            listItem.Text = caption;
            listItem.Tag = field;
            listItem.Checked = itemChecked;
            if (ListViewItemsConains(listItem.Tag as string))
                this.listViewFields.Items.Add(listItem);
        }

        /// <summary>
        /// Проверяет наличие поля в списке
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool ContainsField(string name)
        {
            // Matches on Tag, which holds the field Name. A Tag that is not a string reads as null
            // and so matches only a null name.
            foreach (ListViewItem item in this.listViewFields.Items)
            {
                var itemtag = item.Tag as string;
                if (itemtag == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Проверяет наличие группы в списке
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool ContainsGroup(string name)
        {
            // Same Tag match for the group list, where Tag holds the group Name.
            foreach (ListViewItem item in this.listViewGroups.Items)
            {
                var itemtag = item.Tag as string;
                if (itemtag == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Обработка события выбора чекбокса группы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void listViewGroups_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Does nothing until _isLoaded is true, and any exception inside is swallowed.
            try
            {
                if (_isLoaded)
                {

                    var groupTag = e.Item.Tag as string;
                    // The Tag is compared with the group name "Common", not its caption.
                    // Unchecking Common is undone at once; the reassignment raises ItemChecked
                    // again, which finds Common checked and does nothing.
                    if (!string.IsNullOrWhiteSpace(groupTag) && groupTag == "Common")
                    {
                        if (!e.Item.Checked)
                            e.Item.Checked = true;
                    }
                    else
                    {
                        // Any other group copies the check boxes into _filterSelected and adds or
                        // removes that group's fields.
                        RefreshFieldData(e.Item);

                        // If the rebuild leaves no field checked, the item tagged "Level" is
                        // checked as a fallback; without such an item nothing is checked.
                        if (listViewFields.CheckedItems.Count == 0)
                        {

                            ListViewItem itemLevel = null;

                            foreach (ListViewItem item in listViewFields.Items)
                            {
                                var tag = item.Tag as string;

                                if (!string.IsNullOrWhiteSpace(tag) && tag == "Level")
                                {
                                    itemLevel = item;
                                }
                            }

                            // Setting Checked raises listViewFields_ItemCheck, which also selects
                            // the Level item.
                            if (itemLevel != null) listViewFields.Items[listViewFields.Items.IndexOf(itemLevel)].Checked = true;
                        }
                    }
                }
            }
            catch { }
        }

        #region Обработчики событий нажатия кнопок
     

        /// <summary>
        /// Обновление данных о свойствах
        /// </summary>
        /// <param name="selectedGroupItem"></param>
        public void RefreshFieldData(ListViewItem selectedGroupItem)
        {
            // Rebuilds the selection from the check boxes. Fields becomes the checked field tags
            // in list order and Groups the checked group tags, both as new lists, so the originals
            // kept by Init are untouched. FillFieldsListView then adds or removes
            // selectedGroupItem's fields based on these new groups.
            var selectedFieldList = new List<string>();

            foreach (ListViewItem item in listViewFields.Items)
            {
                if (item.Checked)
                    selectedFieldList.Add(item.Tag as string);
            }

            var selectedGroupList = new List<string>();

            foreach (ListViewItem item in listViewGroups.Items)
            {
                if (item.Checked)
                    selectedGroupList.Add(item.Tag as string);
            }

            this._filterSelected.Fields = selectedFieldList;
            this._filterSelected.Groups = selectedGroupList;

            this.FillFieldsListView(this._filter, this._filterSelected, selectedGroupItem);
        }

        /// <summary>
        /// Удаление из ListView неотмеченных элементов
        /// </summary>
        private void RemoveNotChecked()
        {
            foreach (ListViewItem item in listViewFields.Items)
            {
                if (!item.Checked)
                {
                    listViewFields.Items.Remove(item);
                }
                else
                {
                    var selGroupList = new List<string>();
                    foreach (ListViewItem group in listViewGroups.Items)
                    {
                        if (group.Checked)
                            selGroupList.Add(group.Tag as string);
                    }
                    if (selGroupList.Count > 0)
                    {
                        foreach (var gr in selGroupList)
                        {
                            foreach (var field in _filter.Fields)
                            {
                                if (field.Name == item.Tag.ToString())
                                {
                                    var contentsInList = false;
                                    if (field.GroupCollection.Count > 0)
                                    {
                                        for (int i = 0; i < field.GroupCollection.Count; i++)
                                        {
                                            if (field.GroupCollection[i] == gr)
                                            {
                                                contentsInList = true;
                                            }
                                        }
                                    }
                                    if (!contentsInList)
                                    {
                                        listViewFields.Items.Remove(item);
                                    }
                                    else
                                    {
                                        listViewFields.Items.Remove(item);
                                    }
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Обработчик события нажатия кнопки "Вверх"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btMoveUp_Click(object sender, EventArgs e)
        {
            // Moves each selected item one place up by removing it and inserting it again at index
            // - 1, selected; an item already at the top stays where it is.
            foreach (ListViewItem transferToItem in listViewFields.SelectedItems)
            {
                if (transferToItem.Index > 0)
                {
                    var index = transferToItem.Index;
                    var listItem = transferToItem;
                    listViewFields.Items.RemoveAt(index);
                    listViewFields.Items.Insert(index - 1, listItem).Selected = true;
                }
            }
            SetMoveButtons();
        }

        /// <summary>
        /// Обработчик события нажатия кнопки "Вниз"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btMoveDown_Click(object sender, EventArgs e)
        {
            // Walks the selection from last to first, so the lowest selected item moves first and
            // the one above it does not jump over it. Example: with five items and items 2 and 3
            // selected, item 3 goes to 4, then item 2 goes to 3. An item that is already last
            // stays.
            for (int i = this.listViewFields.SelectedItems.Count - 1; i >= 0; i--)
            {
                var transferToItem = this.listViewFields.SelectedItems[i];
                if (transferToItem.Index < this.listViewFields.Items.Count - 1)
                {
                    int index = transferToItem.Index;
                    ListViewItem item = transferToItem;
                    this.listViewFields.Items.RemoveAt(index);
                    this.listViewFields.Items.Insert(index + 1, item).Selected = true;
                }
            }
            this.SetMoveButtons();
        }
        #endregion

        #region Инструменты управления при взаимодействии с формой


        /// <summary>
        /// Установка состояния кнопок перемещения по спискам
        /// </summary>
        public void SetMoveButtons()
        {
            // Both buttons start enabled. With no selection, both are disabled. Up is disabled if
            // any selected item is first, Down if any selected item is last. Example: three items
            // with the middle one selected leave both enabled; also selecting the last disables
            // Down.
            buttonMoveUp.Enabled = true;
            buttonMoveDown.Enabled = true;

            if (this.listViewFields.SelectedItems.Count == 0)
            {
                buttonMoveUp.Enabled = false;
                buttonMoveDown.Enabled = false;
                return;
            }
            foreach (ListViewItem item in this.listViewFields.SelectedItems)
            {
                if (item.Index == 0)
                {
                    this.buttonMoveUp.Enabled = false;
                }
                if (item.Index == this.listViewFields.Items.Count - 1)
                {

                    this.buttonMoveDown.Enabled = false;
                }
            }
        }
        #endregion

        #region Обработчики событий формы

        private void btOK_Click(object sender, EventArgs e)
        {
            // Passes both lists to SerializeSelected. SerializeAllFields runs as well only when
            // Indexes is missing or its count differs from Fields. At this point Fields is the
            // list RefreshFieldData built last if any group was toggled, so this test has to run
            // before the originals are restored below.
            this._filter.SerializeSelected(listViewFields, listViewGroups);

            if (_filterSelected.Indexes == null || _filterSelected.Indexes.Count != _filterSelected.Fields.Count)
            {
                _filter.SerializeAllFields(listViewFields, listViewGroups);
            }

            // The selection object gets back the lists it held after Init, replacing the ones
            // built from the check boxes.
            _filterSelected.Fields = originalSelectedFields;
            _filterSelected.Groups = originalSelectedGroups;

            // The control has to sit on a Form; that form is given DialogResult.OK and closed.
            Form parentForm = this.FindForm();
            parentForm.DialogResult = DialogResult.OK;
            parentForm.Close();
        }

        /// <summary>
        /// Обработка события выбора нового элемента в списке выбранных сущностей
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void listViewFields_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Keeps the move buttons in step with every selection change.
            SetMoveButtons();
        }

        /// <summary>
        /// Обработка события смены состояния чекбокса выбранного элемента списка выбранных сущностей
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void listViewFields_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the change, so e.CurrentValue is the old state and
            // CheckedItems still counts this item. The selection is always cleared first. An item
            // being checked is then selected. When the last checked item is being unchecked, Level
            // refuses the change through e.NewValue; any other item checks Level instead, so Level
            // stays checked. Before _isLoaded is true, only the clearing happens.
            try
            {
                foreach (ListViewItem item in this.listViewFields.SelectedItems)
                {
                    item.Selected = false;
                }

                if (e.CurrentValue == CheckState.Unchecked && this._isLoaded)
                {
                    listViewFields.Items[e.Index].Selected = true;
                }
                else if (this._isLoaded)
                {
                    var tag = listViewFields.Items[e.Index].Tag as string;

                    if (!string.IsNullOrWhiteSpace(tag))
                    {
                        if (tag == "Level")
                        {
                            if (e.NewValue == CheckState.Unchecked && listViewFields.CheckedItems.Count == 1)
                            {
                                e.NewValue = CheckState.Checked;
                            }
                        }
                        else
                        {
                            if (listViewFields.CheckedItems.Count == 1 && e.NewValue == CheckState.Unchecked)
                            {
                                ListViewItem itemLevel = null;

                                foreach (ListViewItem item in listViewFields.Items)
                                {
                                    var tagT = item.Tag as string;
                                    if (!string.IsNullOrWhiteSpace(tagT) && tagT == "Level")
                                    {
                                        itemLevel = item;
                                    }
                                }

                                if (itemLevel != null)
                                {
                                    listViewFields.Items[listViewFields.Items.IndexOf(itemLevel)].Checked = true;
                                }

                            }
                        }

                    }
                }
            }
            catch { }
        }

        #endregion

        /// <summary>
        /// Обработка события загрузки элемента управления
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ElementFilterControl_Load(object sender, EventArgs e)
        {
            // On load, _sys is set back to true and the field column is fitted once.
            this._sys = true;
            AutoResizeColumns();
        }

        /// <summary>
        /// Размеры сеток
        /// </summary>
        private void AutoResizeColumns()
        {
            // A column Width of -1 makes the ListView size the column to its widest item; any
            // exception here is ignored.
            try
            {
                listViewFields.Columns[0].Width = -1;
            }
            catch { }
        }

        private void listViewGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void listViewGroups_Click(object sender, EventArgs e)
        {
            this._sys = false;
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            // Closes the host form without calling either serialize method. Unlike btOK_Click, it
            // does not restore the lists taken by Init, so _filterSelected keeps what
            // RefreshFieldData last stored.
            this.FindForm().Close();
        }

        private void bottomnPanel_Paint(object sender, PaintEventArgs e)
        {

        }

        private void tableLayoutPanel2_Resize(object sender, EventArgs e)
        {
            // Copies the panel's width to splitContainer1 only above 168 pixels, which is the
            // width InitializeComponent gives the whole control.
            if (tableLayoutPanel2.Width > 168)
            {
                splitContainer1.Width = tableLayoutPanel2.Width;
            }
        }

        private void listViewGroups_Click_1(object sender, EventArgs e)
        {
            listViewGroups_SelectedIndexChanged(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container, if one exists, before the base control
            // cleanup.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a horizontal SplitContainer with the checkable field list (one Details
        /// column with no header) in the top panel. The fixed bottom panel holds the checkable
        /// group list above a 2x2 grid with Up and Down in the first row and OK and Cancel in the
        /// second. It wires ItemCheck and ItemSelectionChanged on the field list, ItemChecked on
        /// the group list, the four button clicks and Load. Both SelectedIndexChanged and Click on
        /// the group list go to the empty SelectedIndexChanged handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.listViewFields = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.listViewGroups = new System.Windows.Forms.ListView();
            this.bottomnPanel = new System.Windows.Forms.Panel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonMoveUp = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonMoveDown = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.bottomnPanel.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tlpMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Location = new System.Drawing.Point(3, 3);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel3);
            this.splitContainer1.Panel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel1);
            this.splitContainer1.Panel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.splitContainer1.Panel2MinSize = 100;
            this.splitContainer1.Size = new System.Drawing.Size(162, 453);
            this.splitContainer1.SplitterDistance = 241;
            this.splitContainer1.TabIndex = 6;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.AutoSize = true;
            this.tableLayoutPanel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.Controls.Add(this.listViewFields, 0, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(162, 241);
            this.tableLayoutPanel3.TabIndex = 6;
            // 
            // listViewFields
            // 
            this.listViewFields.CheckBoxes = true;
            this.listViewFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listViewFields.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewFields.FullRowSelect = true;
            this.listViewFields.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewFields.HideSelection = false;
            this.listViewFields.Location = new System.Drawing.Point(3, 3);
            this.listViewFields.Name = "listViewFields";
            this.listViewFields.Size = new System.Drawing.Size(156, 235);
            this.listViewFields.TabIndex = 4;
            this.listViewFields.UseCompatibleStateImageBehavior = false;
            this.listViewFields.View = System.Windows.Forms.View.Details;
            this.listViewFields.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listViewFields_ItemCheck);
            this.listViewFields.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewFields_ItemSelectionChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 25;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.listViewGroups, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.bottomnPanel, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(162, 208);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // listViewGroups
            // 
            this.listViewGroups.CheckBoxes = true;
            this.listViewGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewGroups.FullRowSelect = true;
            this.listViewGroups.HideSelection = false;
            this.listViewGroups.Location = new System.Drawing.Point(3, 3);
            this.listViewGroups.Name = "listViewGroups";
            this.listViewGroups.Size = new System.Drawing.Size(156, 144);
            this.listViewGroups.TabIndex = 4;
            this.listViewGroups.UseCompatibleStateImageBehavior = false;
            this.listViewGroups.View = System.Windows.Forms.View.List;
            this.listViewGroups.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewGroups_ItemChecked);
            this.listViewGroups.SelectedIndexChanged += new System.EventHandler(this.listViewGroups_SelectedIndexChanged);
            this.listViewGroups.Click += new System.EventHandler(this.listViewGroups_SelectedIndexChanged);
            // 
            // bottomnPanel
            // 
            this.bottomnPanel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.bottomnPanel.AutoSize = true;
            this.bottomnPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.bottomnPanel.Controls.Add(this.tableLayoutPanel2);
            this.bottomnPanel.Location = new System.Drawing.Point(0, 150);
            this.bottomnPanel.Margin = new System.Windows.Forms.Padding(0);
            this.bottomnPanel.Name = "bottomnPanel";
            this.bottomnPanel.Size = new System.Drawing.Size(162, 58);
            this.bottomnPanel.TabIndex = 5;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.buttonMoveUp, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonCancel, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.buttonMoveDown, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonOK, 0, 1);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(162, 58);
            this.tableLayoutPanel2.TabIndex = 2;
            // 
            // buttonMoveUp
            // 
            this.buttonMoveUp.AutoSize = true;
            this.buttonMoveUp.Location = new System.Drawing.Point(3, 3);
            this.buttonMoveUp.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonMoveUp.Name = "buttonMoveUp";
            this.buttonMoveUp.Size = new System.Drawing.Size(75, 23);
            this.buttonMoveUp.TabIndex = 0;
            this.buttonMoveUp.Text = "btMoveUp";
            this.buttonMoveUp.UseVisualStyleBackColor = true;
            this.buttonMoveUp.Click += new System.EventHandler(this.btMoveUp_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.Location = new System.Drawing.Point(84, 32);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // buttonMoveDown
            // 
            this.buttonMoveDown.AutoSize = true;
            this.buttonMoveDown.Location = new System.Drawing.Point(84, 3);
            this.buttonMoveDown.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonMoveDown.Name = "buttonMoveDown";
            this.buttonMoveDown.Size = new System.Drawing.Size(75, 23);
            this.buttonMoveDown.TabIndex = 0;
            this.buttonMoveDown.Text = "btMoveDo";
            this.buttonMoveDown.UseVisualStyleBackColor = true;
            this.buttonMoveDown.Click += new System.EventHandler(this.btMoveDown_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.Location = new System.Drawing.Point(3, 32);
            this.buttonOK.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // tlpMain
            // 
            this.tlpMain.ColumnCount = 1;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpMain.Controls.Add(this.splitContainer1, 0, 0);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(0, 0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 1;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 394F));
            this.tlpMain.Size = new System.Drawing.Size(168, 459);
            this.tlpMain.TabIndex = 7;
            // 
            // ElementFilterControlModify2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tlpMain);
            this.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.Name = "ElementFilterControlModify2";
            this.Size = new System.Drawing.Size(168, 459);
            this.Load += new System.EventHandler(this.ElementFilterControl_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.bottomnPanel.ResumeLayout(false);
            this.bottomnPanel.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tlpMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
