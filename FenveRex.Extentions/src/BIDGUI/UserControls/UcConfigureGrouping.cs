/*
 * Lets the user pick which field groups and which ordered, checked fields group a report, using
 * two checkable ListViews that are filled from an ElementFilter and an ElementFilterSelected. Init
 * first makes sure Common is among the selected groups. It then restores a stored layout through
 * FromXml or FromXmlOld, or builds a default one with FillFieldsListView and AddGroups. When a
 * group's check changes and _isLoaded is true, listViewGroups_ItemChecked calls RefreshFieldData.
 * That copies both lists' checked state into _filterSelected, and the three-argument
 * FillFieldsListView then removes or inserts that group's fields. The Up and Down buttons reorder
 * the selected fields. OK serializes both lists through the filter; OK and Cancel both put back
 * the selection lists held at Init and close the form.
 */
using FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance;
using Tallenex.Mui;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Tallenex.Gui;
using System.Windows.Forms;
using NordeMex.Global;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.BIDGUI.UserControls
{
	/// <summary>
	/// Panel for choosing the field categories (groups) and the ordered, checked fields that group
	/// a report. The lower list holds the groups and the upper list the fields. Each field item's
	/// Tag is the field name and its Text is the caption shown. The "Common" group and the "Level"
	/// field are kept selected.
	/// </summary>
	public class UcConfigureGrouping : UserControl
	{
		/// <summary>
		/// Set by Init. It supplies the field and group catalogue (Fields, Groups, GetField,
		/// GetGroup) and the stored forms read by FromXml and FromXmlOld and written by btOK_Click.
		/// </summary>
		BidDataFormInfoPersistance.ElementFilter _filter;
		/// <summary>
		/// The selection object passed to Init and edited in place: EnforceCommonGroup may add to
		/// it, RefreshFieldData replaces its Fields and Groups with new lists, and OK or Cancel
		/// assign the lists held at Init back to it.
		/// </summary>
		public ElementFilterSelected _filterSelected;
		/// <summary>
		/// The check handlers act only while this is true. Init sets it to false.
		/// </summary>
		public bool _isLoaded;
		/// <summary>
		/// References taken in Init after EnforceCommonGroup has run. RefreshFieldData assigns new
		/// lists instead of editing these, so its changes do not reach them.
		/// </summary>
		private List<string> originalSelectedFields;
		private List<string> originalSelectedGroups;

		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		/// <summary>
		/// Each item's Tag is the group name that the code compares against, such as "Common". Its
		/// Text is the localized caption, which RefreshSelectedParametersFields compares against.
		/// </summary>
		internal ListView listViewGroups;
		internal Panel bottomnPanel;
		private TableLayoutPanel tableLayoutPanel2;
		private Button buttonMoveUp;
		private Button buttonCancel;
		private Button buttonMoveDown;
		private Button buttonOK;
		private TableLayoutPanel tableLayoutPanel3;
		/// <summary>
		/// The item order here is what the user arranges with the move buttons. btOK_Click passes
		/// the list to SerializeSelected as it stands.
		/// </summary>
		public ListView listViewFields;
		private TableLayoutPanel tlpMain;
		public SplitContainer splitContainer1;
		public ColumnHeader columnHeader1;

		public UcConfigureGrouping()
		{
			InitializeComponent();

			// Localization is skipped in the designer, where the localization source may not be
			// available.
			if (!DesignMode)
			{
				Localization.SetControlsText(this);
			}
		}


		/// <summary>
		/// Returns the live object, so a caller reading it during editing sees the lists that
		/// RefreshFieldData last assigned.
		/// </summary>
		public ElementFilterSelected GetElementFilterSelected
		{
			get { return _filterSelected; }
		}

        /// <summary>
        /// Removes every item whose field belongs to the given group. Items are matched by Tag,
        /// which is the field name. groupName is not read here.
        /// </summary>
        public void RemoveFormListView(ElementFilter filter, string group,string groupName)
		{
			// A field that belongs to several groups is removed as soon as any one of them is
			// unchecked, even if another of its groups is still checked.
			foreach (Field field in filter.Fields)
			{
				if (field.GroupCollection.Any(x => x == group))
				{
					foreach (ListViewItem item in listViewFields.Items)
					{
						if (item.Tag.ToString() == field.Name)
						{
							listViewFields.Items.Remove(item);
							continue;
						}
					}
				}
			}
		}
        /// <summary>
        /// Removes items only when the group equals the localized caption of groupName. Here items
        /// are matched by the displayed Text, not by Tag.
        /// </summary>
        public void RemoveFormListViewByViewIfChecked(ElementFilter filter, string group, string groupName)
        {
            if (group ==  Localization.GetString(groupName))
            {
                foreach (Field field in filter.Fields)
                {
                    if (field.GroupCollection.Any(x => x == Localization.GetString(groupName)))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            if (item.Text ==  field.Name)  
                            {
                                listViewFields.Items.Remove(item);
                            }
                            
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds a newly checked group's fields into the list. Where they go depends on which other
        /// groups are already checked: they are inserted after an anchor field of one of those
        /// groups, or at the top if none is found. Items already checked in filterSelected are
        /// checked again at the end.
        /// </summary>
        void InsertIntoListView(string group, ElementFilter filter, ElementFilterSelected filterSelected)
        {
            // With no groups selected, every field is listed unchecked and then the saved
            // selection is checked.
            if (filterSelected.Groups.Count == 0)
            {                
                // AddNewField adds to the end, so the list follows the filter's field order. All
                // items start unchecked.
                foreach (var field in filter.Fields)
                {                  
                        AddNewField(field, false);                                     
                }
                SelectSelected(filterSelected);
                return;
            }

            // For Common, the anchor comes from the first checked group in the order
            // Architectural, Mechanical, Host. Example: with Architectural and Host both checked,
            // Common's fields go below "Room Number" and Host is not looked at.
            if (group == "Common")
            {
                // Document and Level are handled separately because InsertInListViewAfterIndex
                // skips them. They are then placed at the top.
                var doc = filter.Fields.Where(x => x.Name == "Document").ToList();
                
                var level = filter.Fields.Where(x => x.Name == "Level").ToList();  

                // If no listed item has the Tag "Room Number", no anchor is found and Common's
                // other fields are not inserted. Document and Level below are still placed.
                if (filterSelected.Groups.Any(x => x == "Architectural"))
                {
                    foreach (ListViewItem item in listViewFields.Items)
                    {
                        if (item.Tag.ToString() == "Room Number")
                        {
                            InsertInListViewAfterIndex(listViewFields, item.Index, "Common", filter);
                            break;
                        }

                    }

                   
                        // The list is empty when the filter has no field named Document, and then
                        // nothing is inserted for it.
                        if (doc != null && doc.Count != 0)
                        {
                            var d = doc[0];
                            var item = new ListViewItem();
                            var text = d.Name;

                            // The caption is chosen the same way as in AddNewField: Caption, then
                            // the localized mlCode with Name as its fallback, then Name.
                            if (!string.IsNullOrEmpty(d.Caption))
                            {
                                text = d.Caption;
                            }
                            else if (!string.IsNullOrEmpty(d.mlCode))
                            {
                                text = Localization.GetString(d.mlCode, d.Name);
                            }

                            item.Text = text;
                            item.Tag = d.Name;
                            // Starts unchecked. SelectSelected at the end of the method checks it
                            // if its name is in the saved selection.
                            item.Checked = false;

                            // Document goes to position 0 and Level to position 1. The group's
                            // other fields were inserted first, so these two end up above them.
                            listViewFields.Items.Insert(0, item);
                        }
                        if (level != null && level.Count != 0)
                        {
                            var l = level[0];
                            var item = new ListViewItem();
                            var text = l.Name;

                            if (!string.IsNullOrEmpty(l.Caption))
                            {
                                text = l.Caption;
                            }
                            else if (!string.IsNullOrEmpty(l.mlCode))
                            {
                                text = Localization.GetString(l.mlCode, l.Name);
                            }

                            item.Text = text;
                            item.Tag = l.Name;
                            item.Checked = false;

                            // Index 1 is counted after the Document insert. Without a Document
                            // item, Level becomes the second item: [A, B] turns into [A, Level,
                            // B].
                            listViewFields.Items.Insert(1, item);
                        }

                }
                else if (filterSelected.Groups.Any(x => x == "Mechanical"))
                {
                    foreach (ListViewItem item in listViewFields.Items)
                    {
                        if (item.Tag.ToString() == "Space Number")
                        {
                            InsertInListViewAfterIndex(listViewFields, item.Index, "Common", filter);
                            break;
                        }

                    }

                    if (doc != null && doc.Count != 0)
                    {
                        var d = doc[0];
                        var item = new ListViewItem();
                        var text = d.Name;

                        if (!string.IsNullOrEmpty(d.Caption))
                        {
                            text = d.Caption;
                        }
                        else if (!string.IsNullOrEmpty(d.mlCode))
                        {
                            text = Localization.GetString(d.mlCode, d.Name);
                        }

                        item.Text = text;
                        item.Tag = d.Name;
                        item.Checked = false;

                        listViewFields.Items.Insert(0, item);
                    }
                    if (level != null && level.Count != 0)
                    {
                        var l = level[0];
                        var item = new ListViewItem();
                        var text = l.Name;

                        if (!string.IsNullOrEmpty(l.Caption))
                        {
                            text = l.Caption;
                        }
                        else if (!string.IsNullOrEmpty(l.mlCode))
                        {
                            text = Localization.GetString(l.mlCode, l.Name);
                        }

                        item.Text = text;
                        item.Tag = l.Name;
                        item.Checked = false;

                        listViewFields.Items.Insert(1, item);
                    }
                }
                else if (filterSelected.Groups.Any(x => x == "Host"))
                {
                    foreach (ListViewItem item in listViewFields.Items)
                    {
                        if (item.Tag.ToString() == "Host ID")
                        {
                            InsertInListViewAfterIndex(listViewFields, item.Index, "Common", filter);
                            break;
                        }

                    }

                    if (doc != null && doc.Count != 0)
                    {
                        var d = doc[0];
                        var item = new ListViewItem();
                        var text = d.Name;

                        if (!string.IsNullOrEmpty(d.Caption))
                        {
                            text = d.Caption;
                        }
                        else if (!string.IsNullOrEmpty(d.mlCode))
                        {
                            text = Localization.GetString(d.mlCode, d.Name);
                        }

                        item.Text = text;
                        item.Tag = d.Name;
                        item.Checked = false;

                        listViewFields.Items.Insert(0, item);
                    }
                    if (level != null && level.Count != 0)
                    {
                        var l = level[0];
                        var item = new ListViewItem();
                        var text = l.Name;

                        if (!string.IsNullOrEmpty(l.Caption))
                        {
                            text = l.Caption;
                        }
                        else if (!string.IsNullOrEmpty(l.mlCode))
                        {
                            text = Localization.GetString(l.mlCode, l.Name);
                        }

                        item.Text = text;
                        item.Tag = l.Name;
                        item.Checked = false;

                        listViewFields.Items.Insert(1, item);
                    }
                }
                else
                {
                    // The loop only confirms that the filter has at least one Common field. The
                    // break makes sure the whole group is inserted at the top once.
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Common"))
                        {
                            // An anchor of -1 starts the insert at index 0.
                            InsertInListViewAfterIndex(listViewFields, -1, "Common", filter);
                            break;
                        }
                    }



                    // Trace: Common fields [Id, Name] inserted from the top give [Id, Name, …].
                    // Document at 0 gives [Document, Id, Name, …], and Level at 1 gives [Document,
                    // Level, Id, Name, …].
                    if (doc != null && doc.Count != 0)
                    {
                        var d = doc[0];
                        var item = new ListViewItem();
                        var text = d.Name;

                        if (!string.IsNullOrEmpty(d.Caption))
                        {
                            text = d.Caption;
                        }
                        else if (!string.IsNullOrEmpty(d.mlCode))
                        {
                            text = Localization.GetString(d.mlCode, d.Name);
                        }

                        item.Text = text;
                        item.Tag = d.Name;
                        item.Checked = false;

                        listViewFields.Items.Insert(0, item);
                    }
                    if (level != null && level.Count != 0)
                    {
                        var l = level[0];
                        var item = new ListViewItem();
                        var text = l.Name;

                        if (!string.IsNullOrEmpty(l.Caption))
                        {
                            text = l.Caption;
                        }
                        else if (!string.IsNullOrEmpty(l.mlCode))
                        {
                            text = Localization.GetString(l.mlCode, l.Name);
                        }

                        item.Text = text;
                        item.Tag = l.Name;
                        item.Checked = false;

                        listViewFields.Items.Insert(1, item);
                    }
                }

            }
            else
            {
                // A non-Common group is inserted after the anchor field of the first matching
                // checked group, tested in the order given here.
                if (group == "Mechanical")
                {
                    // Mechanical goes after "Level" when Common is checked, otherwise after
                    // "Department" when Architectural is checked, otherwise at the top.
                    if (filterSelected.Groups.Any(x => x == "Common"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            if (item.Tag.ToString() == "Level")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Mechanical", filter);
                                break;
                            }

                        }
                    }
                    else if (filterSelected.Groups.Any(x => x == "Architectural"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            if (item.Tag.ToString() == "Department")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Mechanical", filter);
                                break;
                            }

                        }
                    }
                    else
                    {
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
                    // Architectural goes after "Space Number" when Mechanical is checked,
                    // otherwise after "Level" when Common is checked, otherwise at the top.
                    if (filterSelected.Groups.Any(x => x == "Mechanical"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            if (item.Tag.ToString() == "Space Number")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Architectural", filter);
                                break;
                            }

                        }
                    }
                    else if (filterSelected.Groups.Any(x => x == "Common"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            // An exception raised while handling one item is swallowed, and the
                            // loop goes on to the next item.
                            try
                            {
                                if (item.Tag.ToString() == "Level")
                                {
                                    InsertInListViewAfterIndex(listViewFields, item.Index, "Architectural", filter);
                                    break;
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                    else
                    {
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
                    // Host checks its anchors in the order Common ("Level"), Mechanical ("System
                    // Type"), Architectural ("Department"), and falls back to the top.
                    if (filterSelected.Groups.Any(x => x == "Common"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            if (item.Tag.ToString() == "Level")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Host", filter);
                                break;
                            }

                        }
                    }
                    else if (filterSelected.Groups.Any(x => x == "Mechanical"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            if (item.Tag.ToString() == "System Type")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Host", filter);
                                break;
                            }

                        }
                    }
                    else if (filterSelected.Groups.Any(x => x == "Architectural"))
                    {
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            if (item.Tag.ToString() == "Department")
                            {
                                InsertInListViewAfterIndex(listViewFields, item.Index, "Host", filter);
                                break;
                            }

                        }
                    }
                    else
                    {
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
                    // Groups without an anchor rule are appended to the end of the list. The
                    // quantity parameter is never added for them.
                    foreach (var field in filter.Fields)
                    {
                        // Fields come in filter order. AddNewField does not add an item whose
                        // displayed text already equals the field name.
                        if (field.GroupCollection.Any(x => x == group))
                        {
                            if (field.Name != GlobalConstants.ParameterName_res_Quantity)
                            {
                                AddNewField(field, false);
                            }
                        }
                    }
                }

            }
            // Every branch except the empty-selection one, which returned early, reaches this
            // point. It restores the checks on items that were created unchecked.
            SelectSelected(filterSelected);
        }

        /// <summary>
        /// Checks every listed item whose name is in the saved selection. Items not in the
        /// selection are left as they are.
        /// </summary>
        private void SelectSelected(ElementFilterSelected filterSelected)
        {
            foreach (ListViewItem it in listViewFields.Items)
            {
                // The match is on Tag, the field name. filterSelected.Fields was rebuilt from the
                // checked items by RefreshFieldData just before, so fields that were checked
                // before the change stay checked.
                if (filterSelected.Fields.Any(x => x == it.Tag.ToString()))
                {
                    it.Checked = true;
                }
            }
        }

        /// <summary>
        /// Inserts the group's fields, in filter order, right after index. Example: with anchor
        /// index 3, the fields go to 4, 5, 6 and so on. Level and Document are excluded because
        /// their place is fixed by the caller.
        /// </summary>
        void InsertInListViewAfterIndex(ListView listViewFields,int index,string groupName, ElementFilter filter)
        {
            // Unlike AddNewField, this does not test whether the item is already listed.
            foreach (Field field in filter.Fields)
            {
                if (field.GroupCollection.Any(x => x == groupName) && field.Name != "Level" && field.Name != "Document")
                {
                    var item = new ListViewItem();
                    var text = field.Name;
                    
                    if (!string.IsNullOrEmpty(field.Caption))
                    {
                        text = field.Caption;
                    }
                    else if (!string.IsNullOrEmpty(field.mlCode))
                    {
                        text = Localization.GetString(field.mlCode, field.Name);
                    }

                    item.Text = text;
                    item.Tag = field.Name;
                    item.Checked = false;
                   
                    // The pre-increment keeps each field after the previous one, so the group's
                    // order is preserved.
                    listViewFields.Items.Insert(++index, item);
                    // Runs after each insert so the single column stays wide enough for the
                    // longest caption.
                    AutoResizeColumns();
                }
            }
        }

        /// <summary>
        /// Reacts to one group being checked or unchecked. filterSelected must already hold the new
        /// group state, as set by RefreshFieldData.
        /// </summary>
        public void FillFieldsListView(ElementFilter filter,ElementFilterSelected filterSelected, ListViewItem selectedGroupItem)
        {
            // ItemChecked fires after the check has changed, so Checked already holds the new
            // state of this group.
            var group = selectedGroupItem.Tag.ToString();
            var groupIsChecked = selectedGroupItem.Checked;

            // When no group is left selected, the list is rebuilt with all fields.
            if (filterSelected.Groups.Count == 0)
            {
                // The list is cleared so the rebuilt list follows filter order instead of mixing
                // with the current items.
                listViewFields.Items.Clear();
                foreach (var field in filter.Fields)
                {                 
                        AddNewField(field, false);                                   
                }
                SelectSelected(filterSelected);
                return;
            }

            // Unchecking removes the group's fields. The caption key argument is not used for
            // matching.
            if (!groupIsChecked)
            {
                // Only the group names tested below are removed. Unchecking any other group leaves
                // its fields in the list.
                if (group == "Common")
                {
                   RemoveFormListView(filter, group,"globalCaptionCommon");
                }
                if (group == "Mechanical")
                {
                    RemoveFormListView(filter, group, "globalCaptionMechanical");
                }
                if (group == "Architectural")
                {
                    RemoveFormListView(filter, group, "globalCaptionArchitectural");
                }
                if (group == "Host")
                {
                    RemoveFormListView(filter, group, "globalCaptionHost");
                }
                if (group == "Costs")
                {
                    RemoveFormListView(filter, group, "globalCaptionCosts");
                }
                if (group == "Selected Parameters")
                {
                    RemoveFormListView(filter, group, "globalCaptionSelectedParemeters");
                }
                if (group == "Child")
                {
                    RemoveFormListView(filter, group, "globalCaptionChild");
                }
                if (group == "Assembly")
                {
                    RemoveFormListView(filter, group, "globalCaptionAssembly");
                }
                if (group == "Group")
                {
                    RemoveFormListView(filter, group, "globalCaptionGroup");
                }


            }
            else
            {
                // If this is the only checked group, the list is cleared first so that fields from
                // the default fill do not remain.
                if (filterSelected.Groups.Count == 1)
                {
                        // Clearing only happens when the group just checked is the only one. With
                        // more groups, the new fields are placed among the existing items.
                        listViewFields.Items.Clear();                  

                }

                // filterSelected.Groups already contains this group, so InsertIntoListView sees it
                // among the checked groups when it picks an anchor.
                InsertIntoListView(group, filter, filterSelected);

            }
        }

        /// <summary>
        /// Builds the field list in group order. When Common is selected, Document and Level are
        /// added first, ahead of everything else. AddFieldEPP2 adds each field once, checked if it
        /// is in the saved selection.
        /// </summary>
        public virtual void FillFieldsListView(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            // Groups are added in a fixed order, not in the order of filterSelected.Groups. With
            // Common the order is Document, Level, Mechanical, Architectural, Common (Host right
            // after Id), Costs, Selected Parameters, Assembly, Group.
            if(filterSelected.Groups.Any(x => x == "Common"))
            {
                // GetField looks a field up by name. Its result goes straight to AddFieldEPP2,
                // which reads field.Name.
                Field doc = filter.GetField("Document");
                

                Field level = filter.GetField("Level");


                // AddFieldEPP2 skips names that are already listed by Tag. So Document and Level
                // keep the first two places when the Common loop below meets them again.
                AddFieldEPP2(doc);
                AddFieldEPP2(level);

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
                if (filterSelected.Groups.Any(x => x == "Common"))
                {
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Common"))
                        {
                            if (field.Name != "Level" || field.Name != "Document")
                            {
                                AddFieldEPP2(field);
                                // Host fields are added directly after Id, so that they sit next
                                // to it in the list.
                                if (field.Name == "Id")
                                {
                                    // Host fields are added in this branch only here, so they
                                    // appear only if a Common field named "Id" exists.
                                    if (filterSelected.Groups.Any(x => x == "Host"))
                                    {
                                        if (filterSelected.Groups.Any(x => x == "Host"))
                                        {
                                            foreach (var f in filter.Fields)
                                            {
                                                if (f.GroupCollection.Any(x => x == "Host"))
                                                {
                                                    AddFieldEPP2(f);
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
                        if (field.GroupCollection.Any(x => x == "Selected Parameters"))
                        {
                            // Quantity fields are never offered for grouping.
                            if (field.Name != "Quantity" && field.Name != GlobalConstants.ParameterName_res_Quantity)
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
                if (filterSelected.Groups.Any(x => x == "Group"))
                {
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Group"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }


                // When Common is selected, the branch above has already added every selected
                // group, so the list is complete here.
                return;
            }

            // Without Common the fixed order is Mechanical, Architectural, Host, Costs, Selected
            // Parameters, Assembly, Group, each in filter order.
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
                    if (field.GroupCollection.Any(x => x == "Selected Parameters"))
                    {
                        if (field.Name != "Quantity" && field.Name != GlobalConstants.ParameterName_res_Quantity)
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
            if (filterSelected.Groups.Any(x => x == "Group"))
            {
                foreach (var field in filter.Fields)
                {
                    if (field.GroupCollection.Any(x => x == "Group"))
                    {
                        AddFieldEPP2(field);
                    }
                }

            }
        }

        /// <summary>
        /// Adds only the first element of the list. It throws if the list is empty.
        /// </summary>
        public void AddFieldEPP(List<Field> document)
        {
            // A null list adds nothing. A field already listed by Tag is not added again.
            if (document != null)
            {
                var field = document[0];
                if (_filterSelected.Fields.Any(x => (x == field.Name)) && !ContainsField(field.Name))
                {
                    AddNewField(field, true);
                }
                if (!ContainsField(field.Name))
                {
                    AddNewField(field, false);
                }
            }
        }
        /// <summary>
        /// Adds the field checked when it was saved as selected, and unchecked otherwise. The
        /// second test skips it when the first call already added it, so a field is never listed
        /// twice by name.
        /// </summary>
        public virtual void AddFieldEPP2(Field field)
        {
        
                // This reads _filterSelected, which Init sets, so it must not run before Init. A
                // field whose name is in the saved selection is added checked; any other field is
                // added unchecked.
                if (_filterSelected.Fields.Any(x => (x == field.Name)) && !ContainsField(field.Name))
                {
                    AddNewField(field, true);
                }
                if (!ContainsField(field.Name))
                {
                    AddNewField(field, false);
                
            }

        }
        /// <summary>
        /// Guarantees that Common is selected. If it is missing, all other selected groups are
        /// replaced by Common alone. In both cases Level is added when no field is selected.
        /// </summary>
        private void EnforceCommonGroup(ElementFilterSelected selectedFilter)
        {
            if (selectedFilter.Groups != null)
            {
                bool commonGroupExists = false;

                // A null or blank entry is skipped by the whitespace test.
                foreach (var group in selectedFilter.Groups)
                {
                    if
                        (
                            !string.IsNullOrWhiteSpace(group)
                        &&
                            group == "Common"
                        )
                    {
                        // This may run once for each "Common" entry. Only the first call can
                        // change anything, because AddLevelField acts only on an empty selection.
                        AddLevelField(selectedFilter);
                        commonGroupExists = true;
                    }
                }

                if (!commonGroupExists)
                {
                    // Example: Groups ["Mechanical", "Costs"] with Fields [] become Groups
                    // ["Common"] and Fields ["Level"]. With Fields ["Id"], Fields stay ["Id"].
                    selectedFilter.Groups = new List<string> { "Common" };
                    AddLevelField(selectedFilter);
                }
            }
            else
            {
                // A null group list is handled like one without Common.
                selectedFilter.Groups = new List<string> { "Common" };
                AddLevelField(selectedFilter);
            }
        }

        /// <summary>
        /// Adds Level only when the field selection is null or empty. An existing selection is
        /// never changed.
        /// </summary>
        private static void AddLevelField(ElementFilterSelected selectedFilter)
        {
            if (selectedFilter.Fields != null)
            {
                if (selectedFilter.Fields.Count == 0)
                {
                    selectedFilter.Fields.Add("Level");
                }
            }
            else
            {
                // A null field list is replaced with a new list that holds only "Level".
                selectedFilter.Fields = new List<string> { "Level" };
            }
        }

        /// <summary>
        /// Loads the panel. EnforceCommonGroup runs before the original lists are stored, so the
        /// stored lists include any Common or Level it added. These are the same list objects, not
        /// copies.
        /// </summary>
        public void Init(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            // This runs on the caller's object before it is stored, so the caller sees the added
            // Common group or Level field too.
            EnforceCommonGroup(filterSelected);

            // Set false before the lists are filled, so the check handlers skip their main work
            // while items are built with checks already set.
            _isLoaded = false;

			_filterSelected = filterSelected;
			_filter = filter;

			originalSelectedFields = filterSelected.Fields;
			originalSelectedGroups = filterSelected.Groups;

			// Both lists are cleared, so calling Init again does not keep items from an earlier
			// call.
			listViewFields.Items.Clear();
			listViewGroups.Items.Clear();

			// FromXml fills both lists from saved data. When there is none, a default list is
			// built from the selected groups.
			if (!FromXml())
			{
				listViewFields.Items.Clear();

				// Fields are built before groups, because this overload uses only
				// filterSelected.Groups and not the group list.
				FillFieldsListView(_filter, _filterSelected);
				AddGroups(filter, filterSelected);
				// Runs after AddGroups, because it reads the checked state of the group items.
				RefreshSelectedParametersFields(filter, filterSelected);
			}
			else
			{
				RefreshSelectedParametersFields(filter, filterSelected);
				// Saved positions are applied last, after every field exists in the list.
				AddSelectedFieldsWithIndexes(_filterSelected);
			}

			// Items created during loading are not selected, so this normally leaves both move
			// buttons disabled.
			SetMoveButtons();
		}

		/// <summary>
		/// Selected groups are added first and checked, then the rest of the filter's groups
		/// unchecked. A group that cannot be resolved is skipped.
		/// </summary>
		private void AddGroups(ElementFilter filter, ElementFilterSelected filterSelected)
		{
			// Selected groups come first and in the order of filterSelected.Groups. A name that
			// GetGroup cannot resolve, or whose result fails when read, is dropped by the catch.
			foreach (var item in filterSelected.Groups)
			{
				try
				{
					var group = filter.GetGroup(item);

					var listViewItem = new ListViewItem();
					listViewItem.Text = Localization.GetString(group.mlCode, group.Name);
					listViewItem.Tag = group.Name;
					listViewItem.Checked = true;

					listViewGroups.Items.Add(listViewItem);
				}
				catch
				{
                }
            }

			// This reads _filter rather than the filter parameter. Init and FromXml set _filter
			// before calling, and pass it or the same object.
			if (_filter.Groups != null)
			{
				foreach (var grp in _filter.Groups)
				{
					try
					{
						// The name test stops a group that was already added checked from being
						// added a second time unchecked.
						if (!ContainsGroup(grp.Name))
						{
							ListViewItem listViewItem = new ListViewItem();
							listViewItem.Text = Localization.GetString(grp.mlCode, grp.Name);
							listViewItem.Tag = grp.Name;

							listViewGroups.Items.Add(listViewItem);
						}
					}
					catch
					{
                    }
                }
			}
		}

		/// <summary>
		/// When the selected-parameters group is checked, items are removed and the group's fields
		/// are inserted again. The group is recognised by its localized caption, not its Tag.
		/// </summary>
		private void RefreshSelectedParametersFields(ElementFilter filter, ElementFilterSelected filterSelected)
		{
			foreach (var item in listViewGroups.Items)
			{
				var groupItem = (ListViewItem)item;

				// The group is found by its localized caption text and not by Tag. A different
				// localization key or caption means this group is never refreshed.
				if ((groupItem.Text == Localization.GetString("globalCaptionSelectedParemeters")) && groupItem.Checked)
				{
					foreach (var itemField in listViewFields.Items)
					{
						var field = (ListViewItem)itemField;
						var fieldIsInFilterSelectedParameters = false;
						// The field is looked up by its Tag name. Only the first filter field with
						// that name decides whether the item belongs to Selected Parameters.
						foreach (var filterField in _filter.Fields)
						{
							if ((field.Tag as string) == filterField.Name)
							{
								fieldIsInFilterSelectedParameters = filterField.GroupCollection.Any(x => x == "Selected Parameters");
								break;
							}
						}
						if (fieldIsInFilterSelectedParameters)
							listViewFields.Items.Remove(field);
					}

					// If the Tag is "Selected Parameters", which has no anchor rule in
					// InsertIntoListView, the group's fields are added again at the end of the
					// list and their saved checks are restored.
					InsertIntoListView(groupItem.Tag.ToString(), filter, filterSelected);
				}
			}
		}
		/// <summary>
		/// Uses the older stored form, which has no positions. It returns false only when no stored
		/// field list or selection exists, so that Init builds defaults.
		/// </summary>
		private bool FromXmlOld()
        {
            // DeserializeAllFields gives the stored full field and group lists in stored order.
            // DeserializeSelected is the stored selection.
            ElementFilterSelected fieldSelectedAll = _filter.DeserializeAllFields();
            ElementFilterSelected fieldSelected = _filter.DeserializeSelected();
            ElementFilterSelected filterSelected = _filterSelected;

            if (fieldSelectedAll == null ||  filterSelected == null)
            {
                return false;
            }

            // Items are added in stored order, so the list shows the arrangement that was saved.
            // Names already listed are skipped.
            foreach (var actualField in fieldSelectedAll.Fields)
            {
                // GetField can fail for a stored name that is no longer in the filter. The catch
                // below skips that name.
                var field = _filter.GetField(actualField);
                try
                {
                    if (_filterSelected.Fields.Any(x => x == field.Name) && !ContainsField(field.Name))
                    {
                        AddNewField(field, true);
                    }
                    if (!ContainsField(field.Name))
                    {
                        AddNewField(field, false);
                    }
                }
                catch
                {

                }

            }

            // Groups are taken from the stored list, and a group is checked when it is in the
            // current selection. Names that cannot be resolved are dropped by the catch.
            if (fieldSelectedAll.Groups != null)
            {
                foreach (var grp in fieldSelectedAll.Groups)
                {
                    try
                    {
                       
                        var group = _filter.GetGroup(grp);
                        if (!ContainsGroup(group.Name))
                        {
                            ListViewItem listViewItem = new ListViewItem();
                            listViewItem.Text = Localization.GetString(group.mlCode, group.Name);
                            listViewItem.Tag = group.Name;

                            if (filterSelected.Groups.Any(x => x == group.Name))
                                listViewItem.Checked = true;

                            listViewGroups.Items.Add(listViewItem);
                        }
                    }
                    catch
                    {

                    }
                }
            }

            return true;
        }

        private bool FromXml()
        {
            // Indexes is read through Fields.IndexOf, so both lists must have the same length. If
            // they differ, the older format is used.
            if (_filterSelected.Indexes != null && _filterSelected.Indexes.Count == _filterSelected.Fields.Count)
            {
                // On this path the default group-order list is built first, and then the saved
                // indexes move the selected fields. Unselected fields stay in the default order.
                listViewFields.Items.Clear();
                FillFieldsListView(_filter, _filterSelected);
                AddGroups(_filter, _filterSelected);
                AddSelectedFieldsWithIndexes(_filterSelected);
                return true;
            }

            return FromXmlOld();
        }

        /// <summary>
        /// Moves each selected field to its saved position. The selected fields are taken out first
        /// and put back in order of saved position, so each lands at its saved index.
        /// </summary>
        private void AddSelectedFieldsWithIndexes(ElementFilterSelected _filterSelected)
        {
            // The parameter hides the field of the same name. Both callers pass the same object
            // that the field holds.
            var moved = new List<KeyValuePair<int, ListViewItem>>();
            foreach (var actualField in _filter.Fields)
            {
                try
                {
                    var field = actualField;
                    if (_filterSelected.Fields.Any(x => x == field.Name) && ContainsField(field.Name))
                    {
                        // The name's position in Fields picks its entry in Indexes. Example:
                        // Fields [Level, Id] and Indexes [0, 3] give Id the saved index 3.
                        int savedIndex = _filterSelected.Indexes[_filterSelected.Fields.IndexOf(field.Name)];
                        // First matches on Tag and throws if no item matches. ContainsField has
                        // just confirmed that one exists.
                        var movedItem = listViewFields.Items.Cast<ListViewItem>().First(x => (x.Tag as string) == field.Name);
                        moved.Add(new KeyValuePair<int, ListViewItem>(savedIndex, movedItem));
                        listViewFields.Items.Remove(movedItem);
                    }
                }
                catch
                {

                }



            }
            // Items are put back in ascending saved index, so earlier inserts do not shift later
            // ones. Trace: remaining [A, B, C] with moves {3: X, 0: Y} gives [Y, A, B, C], then
            // [Y, A, B, X, C]. Math.Min turns an index past the end into an append.
            foreach (var pair in moved.OrderBy(x => x.Key))
            {
                listViewFields.Items.Insert(Math.Min(pair.Key, listViewFields.Items.Count), pair.Value);
            }
        }

        /// <summary>
        /// Moves the named item to newIndex, clamped to the last position. Example: with 5 items,
        /// index 7 becomes 4. A name that is not listed leaves the list unchanged.
        /// </summary>
        private void SelectField(string name, int newIndex)
		{
			int itemsCount = listViewFields.Items.Count;

			if (newIndex >= itemsCount)
			{
				newIndex = itemsCount - 1;
			}

			int cacheIndex = -1;

			// The loop does not stop at the first match, so if two items share the name, the last
			// one is moved.
			foreach (ListViewItem item in listViewFields.Items)
			{
				var itemName = item.Tag as string;

				if (itemName == name)
				{
					cacheIndex = item.Index;
				}
			}

			// Nothing moves when the name is not listed or is already at the target. Otherwise the
			// item is taken out and inserted at newIndex.
			if (cacheIndex != -1 && cacheIndex != newIndex)
			{
				var item = listViewFields.Items[cacheIndex];
				listViewFields.Items.RemoveAt(cacheIndex);
				listViewFields.Items.Insert(newIndex, item);
			}
		}

        /// <summary>
        /// The caption takes priority over the localized code, and the name is the last fallback.
        /// The Tag always holds the name.
        /// </summary>
        public void AddNewField(Field field, bool itemChecked)
        {
            // Tag is always the field name, which the ContainsField, SelectSelected and
            // serialization lookups depend on. Text is only for display.
            ListViewItem listViewItem = new ListViewItem();
            var text = field.Name;

            if (!string.IsNullOrEmpty(field.Caption))
            {
                text = field.Caption;
            }
            else if (!string.IsNullOrEmpty(field.mlCode))
            {
                text = Localization.GetString(field.mlCode, field.Name);
            }

            listViewItem.Text = text;
            listViewItem.Tag = field.Name;
            listViewItem.Checked = itemChecked;
            // Duplicates are detected by comparing the field name with each item's displayed text.
            if (!ListViewItemsConains(listViewItem.Tag as string))
            {
                listViewFields.Items.Add(listViewItem);
            }
            // Runs even when the item was not added, so the column width is refreshed either way.
            AutoResizeColumns();
        }

        /// <summary>
        /// Compares the displayed Text, not the Tag. For a field with a caption, Text differs from
        /// the name, so callers that must test the name use ContainsField first.
        /// </summary>
        public bool ListViewItemsConains(string value)
        {
            foreach (ListViewItem item in listViewFields.Items)
            {
                if (item.Text == value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Text and Tag are both the raw string, so the text-based duplicate test matches it
        /// exactly. Unlike AddNewField, it does not resize the column.
        /// </summary>
        private void AddNewFieldString(string field, bool itemChecked)
		{
			ListViewItem listViewItem = new ListViewItem();

			listViewItem.Text = field;
			listViewItem.Tag = field;
			listViewItem.Checked = itemChecked;
            if (!ListViewItemsConains(listViewItem.Tag as string))
            {
                listViewFields.Items.Add(listViewItem);
            }
		}

		/// <summary>
		/// Matches on Tag, which is the field name, unlike ListViewItemsConains.
		/// </summary>
		public bool ContainsField(string name)
		{
			foreach (ListViewItem listViewItem in listViewFields.Items)
			{
				var item = listViewItem.Tag as string;

				if (item == name)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Matches on Tag, the group name. AddGroups and FromXmlOld use it to keep each group
		/// listed once.
		/// </summary>
		private bool ContainsGroup(string name)
		{
			foreach (ListViewItem listViewItem in listViewGroups.Items)
			{
				var item = listViewItem.Tag as string;

				if (item == name)
				{
					return true;
				}
			}

			return false;
		}


		/// <summary>
		/// Common cannot be unchecked. Forcing the check back raises this event again, and that
		/// second call returns at once. If a change leaves no field checked, Level is checked so
		/// the report keeps at least one grouping field.
		/// </summary>
		public virtual void listViewGroups_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			// Any exception from the refresh is swallowed, so a failure while rebuilding the list
			// does not propagate out of the event handler.
			try
			{
				if (_isLoaded)
				{
					var groupName = e.Item.Tag as string;
					if (!string.IsNullOrWhiteSpace(groupName) && groupName == "Common")
					{
						if (e.Item.Checked == false)
						{
							// Setting Checked again raises ItemChecked once more. The nested call
							// reaches the same Common test and returns, so RefreshFieldData never
							// runs for Common.
							e.Item.Checked = true;
						}
						return;
					}

					// RefreshFieldData reads the checked states as they are now, including the
					// change that raised this event.
					RefreshFieldData(e.Item);

					if (listViewFields.CheckedItems.Count == 0)
					{
						ListViewItem itemToCheck = null;

						foreach (ListViewItem lvItem in listViewFields.Items)
						{
							var lvItemTag = lvItem.Tag as string;
							// The last item tagged "Level" is the one checked. If no such item is
							// listed, no field ends up checked.
							if (!string.IsNullOrWhiteSpace(lvItemTag) && lvItemTag == "Level")
							{
								itemToCheck = lvItem;
							}
						}

						if (itemToCheck != null)
						{
							// Setting Checked here raises listViewFields_ItemCheck. With _isLoaded
							// set, that handler makes Level the only selected item.
							listViewFields.Items[listViewFields.Items.IndexOf(itemToCheck)].Checked = true;
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Copies the checked state of both lists into _filterSelected, replacing its lists with
		/// new ones, and then updates the fields for the changed group.
		/// </summary>
		public void RefreshFieldData(ListViewItem selectedGroupItem)
		{
			// The new lists follow the current item order in both ListViews.
			List<string> selectedFields = new List<string>();
			foreach (ListViewItem item in listViewFields.Items)
			{
				if (item.Checked)
				{
					selectedFields.Add(item.Tag as string);
				}
			}
			List<string> selectedGroups = new List<string>();
			foreach (ListViewItem item in listViewGroups.Items)
			{
				if (item.Checked)
				{
					selectedGroups.Add(item.Tag as string);
				}
			}

			// New lists are assigned instead of editing the old ones, so originalSelectedFields
			// and originalSelectedGroups keep what they held at Init.
			_filterSelected.Fields = selectedFields;
			_filterSelected.Groups = selectedGroups;

            

            // The selection must be written first, because the removal and insertion logic reads
            // the new group state from _filterSelected.
            FillFieldsListView(_filter, _filterSelected, selectedGroupItem);
		}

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
					List<string> selectsGroup = new List<string>();
					foreach (ListViewItem groupItem in listViewGroups.Items)
					{
						if (groupItem.Checked)
						{
							selectsGroup.Add(groupItem.Tag as string);
						}
					}

					if (selectsGroup.Count > 0)
					{
						foreach (var selected in selectsGroup)
						{
							foreach (Field field in _filter.Fields)
							{
								if (field.Name == item.Tag.ToString())
								{
									bool sw = false;
									if (field.GroupCollection.Count > 0)
									{
										for (int i = 0; i < field.GroupCollection.Count; i++)
										{
											if (field.GroupCollection[i] == selected)
											{
												sw = true;
											}
										}
									}

									if (!sw)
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

		private void btMoveUp_Click(object sender, EventArgs e)
		{
			// Goes from top to bottom, so a selected item at index 0 stays put and the items below
			// it move up past it.
			foreach (ListViewItem item in listViewFields.SelectedItems)
			{
				if (item.Index > 0)
				{
					int index = item.Index;
					ListViewItem actualItem = item;
					listViewFields.Items.RemoveAt(index);
					// The item loses its place in SelectedItems when it is removed. Setting
					// Selected again keeps it selected, so repeated clicks keep moving the same
					// items.
					listViewFields.Items.Insert(index - 1, actualItem).Selected = true;
				}
			}

			// Runs after moving, so an item that has reached the top disables the Up button.
			SetMoveButtons();
		}

		private void btMoveDown_Click(object sender, EventArgs e)
		{
			// SelectedItems is read by position from the end. Each reinsert reselects its item,
			// which stays last among the ones not yet moved.
			int count = listViewFields.SelectedItems.Count;
			// Goes from the bottom up, so neighbouring selected items move together and do not
			// swap with each other.
			for (int i = count - 1; i >= 0; i--)
			{
				var item = listViewFields.SelectedItems[i];

				// The last item is skipped, so a selection that includes the bottom item moves
				// only the others.
				if (item.Index < listViewFields.Items.Count - 1)
				{
					int index = item.Index;
					ListViewItem actualItem = item;
					listViewFields.Items.RemoveAt(index);
					listViewFields.Items.Insert(index + 1, actualItem).Selected = true;
				}
			}

			SetMoveButtons();
		}

		/// <summary>
		/// Disables Up when any selected item is first and Down when any is last, and disables both
		/// with no selection.
		/// </summary>
		public void SetMoveButtons()
		{
			// Both buttons start enabled, and each selected item can only switch one of them off,
			// so one item at either edge is enough to disable that direction.
			buttonMoveUp.Enabled = true;
			buttonMoveDown.Enabled = true;

			if (listViewFields.SelectedItems.Count == 0)
			{
				buttonMoveUp.Enabled = false;
				buttonMoveDown.Enabled = false;
				return;
			}

			foreach (ListViewItem item in listViewFields.SelectedItems)
			{
				if (item.Index == 0)
				{
					buttonMoveUp.Enabled = false;
				}
				if (item.Index == listViewFields.Items.Count - 1)
				{
					buttonMoveDown.Enabled = false;
				}
			}
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			// The selection is saved from the lists as they are now. The full field list is saved
			// only when the stored positions don't match the selected fields.
			_filter.SerializeSelected(listViewFields, listViewGroups);
            if(_filterSelected.Indexes == null || _filterSelected.Indexes.Count != _filterSelected.Fields.Count)
            {
                _filter.SerializeAllFields(listViewFields, listViewGroups);
            }
			

			// Puts back the list objects held at Init, since RefreshFieldData replaced them with
			// new lists while the panel was open.
			_filterSelected.Fields = originalSelectedFields;
			_filterSelected.Groups = originalSelectedGroups;
			// FindForm returns the containing form. The control must be hosted in one for OK to
			// set the result and close.
			Form form = FindForm();
			form.DialogResult = DialogResult.OK;
			form.Close();
		}

		public virtual void listViewFields_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			// The Up and Down buttons follow every selection change.
			SetMoveButtons();
		}

		/// <summary>
		/// ItemCheck fires before the change. CurrentValue is the old state, so Unchecked here
		/// means the item is being checked, and that item becomes the only selection.
		/// </summary>
		public virtual void listViewFields_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			try
			{
				// Selection is cleared on every check change, even before loading is done.
				foreach (ListViewItem item in listViewFields.SelectedItems)
				{
					item.Selected = false;
				}

				if (e.CurrentValue == CheckState.Unchecked && _isLoaded)
				{
					listViewFields.Items[e.Index].Selected = true;
				}
				else if (_isLoaded)
				{
					var fieldName = listViewFields.Items[e.Index].Tag as string;
					if (!string.IsNullOrWhiteSpace(fieldName))
					{
						if (fieldName == "Level")
						{
							// When Level is the last checked item, the uncheck is cancelled.
							if (e.NewValue == CheckState.Unchecked && listViewFields.CheckedItems.Count == 1)
							{
								e.NewValue = CheckState.Checked;
							}
						}
						else if (listViewFields.CheckedItems.Count == 1 && e.NewValue == CheckState.Unchecked)
						{
							ListViewItem itemToCheck = null;

							foreach (ListViewItem lvItem in listViewFields.Items)
							{
								var lvItemTag = lvItem.Tag as string;
								if (!string.IsNullOrWhiteSpace(lvItemTag) && lvItemTag == "Level")
								{
									itemToCheck = lvItem;
								}
							}

							if (itemToCheck != null)
							{
								// Setting Checked here raises this handler again for Level. That
								// nested call sees CurrentValue Unchecked and makes Level the
								// selected item.
								listViewFields.Items[listViewFields.Items.IndexOf(itemToCheck)].Checked = true;
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		private void ElementFilterControl_Load(object sender, EventArgs e)
		{
			_sys = true;
			// The column is sized once on load, after the designer has built the headerless
			// column.
			AutoResizeColumns();
		}

		private void AutoResizeColumns()
		{
			try
			{
				// A width of -1 sizes the column to its longest item.
				listViewFields.Columns[0].Width = -1;
			}
			catch
			{
            }
        }

		private void listViewGroups_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

        bool _sys = true;

        private void listViewGroups_Click(object sender, EventArgs e)
        {
            _sys = false;
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            // The null check covers Cancel being pressed before Init has run. Unlike OK, nothing
            // is serialized and no DialogResult is assigned before closing.
            if (_filterSelected != null)
            {
                _filterSelected.Fields = originalSelectedFields;
                _filterSelected.Groups = originalSelectedGroups;
            }
            FindForm().Close();
        }

        private void bottomnPanel_Paint(object sender, PaintEventArgs e)
        {

        }

        private void tableLayoutPanel2_Resize(object sender, EventArgs e)
        {
            // 168 is the control's designed width. Below it, the split container keeps its size.
            if (tableLayoutPanel2.Width > 168)
            {
                // Keeps the split container as wide as the button grid, so the lists widen with
                // it.
                this.splitContainer1.Width=this.tableLayoutPanel2.Width;
            }
        }

        private void listViewGroups_Click_1(object sender, EventArgs e)
        {
            listViewGroups_SelectedIndexChanged(sender, e);
        }

		protected override void Dispose(bool disposing)
		{
			// components is disposed only when it was created. The child controls are disposed
			// through base.Dispose.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds a horizontal split container. The top panel holds listViewFields in Details view
		/// with one headerless column that AutoResizeColumns sizes. The fixed bottom panel, at
		/// least 100 pixels high, holds listViewGroups in List view above a two-by-two grid of the
		/// Up, Down, OK and Cancel buttons. Both lists show check boxes. The wiring connects the
		/// handlers in this class, and the groups list's Click event goes to
		/// listViewGroups_SelectedIndexChanged.
		/// </summary>
		private void InitializeComponent()
		{
			this.splitContainer1 = new SplitContainer();
			this.tableLayoutPanel3 = new TableLayoutPanel();
			this.listViewFields = new ListView();
			this.columnHeader1 = new ColumnHeader();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.listViewGroups = new ListView();
			this.bottomnPanel = new Panel();
			this.tableLayoutPanel2 = new TableLayoutPanel();
			this.buttonMoveUp = new Button();
			this.buttonCancel = new Button();
			this.buttonMoveDown = new Button();
			this.buttonOK = new Button();
			this.tlpMain = new TableLayoutPanel();
			((ISupportInitialize)(this.splitContainer1)).BeginInit();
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
			this.splitContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.splitContainer1.FixedPanel = FixedPanel.Panel2;
			this.splitContainer1.Location = new Point(3, 3);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = Orientation.Horizontal;
			this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel3);
			this.splitContainer1.Panel1.RightToLeft = RightToLeft.No;
			this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel1);
			this.splitContainer1.Panel2.RightToLeft = RightToLeft.No;
			this.splitContainer1.Panel2MinSize = 100;
			this.splitContainer1.Size = new Size(162, 453);
			this.splitContainer1.SplitterDistance = 241;
			this.splitContainer1.TabIndex = 6;
			// 
			// tableLayoutPanel3
			// 
			this.tableLayoutPanel3.AutoSize = true;
			this.tableLayoutPanel3.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel3.ColumnCount = 1;
			this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel3.Controls.Add(this.listViewFields, 0, 0);
			this.tableLayoutPanel3.Dock = DockStyle.Fill;
			this.tableLayoutPanel3.Location = new Point(0, 0);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			this.tableLayoutPanel3.RowCount = 1;
			this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel3.Size = new Size(162, 241);
			this.tableLayoutPanel3.TabIndex = 6;
			// 
			// listViewFields
			// 
			this.listViewFields.CheckBoxes = true;
			this.listViewFields.Columns.AddRange(new ColumnHeader[] {
			this.columnHeader1});
			this.listViewFields.Dock = DockStyle.Fill;
			this.listViewFields.FullRowSelect = true;
			this.listViewFields.HeaderStyle = ColumnHeaderStyle.None;
			this.listViewFields.HideSelection = false;
			this.listViewFields.Location = new Point(3, 3);
			this.listViewFields.Name = "listViewFields";
			this.listViewFields.Size = new Size(156, 235);
			this.listViewFields.TabIndex = 4;
			this.listViewFields.UseCompatibleStateImageBehavior = false;
			this.listViewFields.View = View.Details;
			this.listViewFields.ItemCheck += new ItemCheckEventHandler(this.listViewFields_ItemCheck);
			this.listViewFields.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.listViewFields_ItemSelectionChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 25;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.listViewGroups, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.bottomnPanel, 0, 1);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Size = new Size(162, 208);
			this.tableLayoutPanel1.TabIndex = 1;
			// 
			// listViewGroups
			// 
			this.listViewGroups.CheckBoxes = true;
			this.listViewGroups.Dock = DockStyle.Fill;
			this.listViewGroups.FullRowSelect = true;
			this.listViewGroups.HideSelection = false;
			this.listViewGroups.Location = new Point(3, 3);
			this.listViewGroups.Name = "listViewGroups";
			this.listViewGroups.Size = new Size(156, 144);
			this.listViewGroups.TabIndex = 4;
			this.listViewGroups.UseCompatibleStateImageBehavior = false;
			this.listViewGroups.View = View.List;
			this.listViewGroups.ItemChecked += new ItemCheckedEventHandler(this.listViewGroups_ItemChecked);
			this.listViewGroups.SelectedIndexChanged += new EventHandler(this.listViewGroups_SelectedIndexChanged);
			this.listViewGroups.Click += new EventHandler(this.listViewGroups_SelectedIndexChanged);
			// 
			// bottomnPanel
			// 
			this.bottomnPanel.Anchor = AnchorStyles.Bottom;
			this.bottomnPanel.AutoSize = true;
			this.bottomnPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.bottomnPanel.Controls.Add(this.tableLayoutPanel2);
			this.bottomnPanel.Location = new Point(0, 150);
			this.bottomnPanel.Margin = new Padding(0);
			this.bottomnPanel.Name = "bottomnPanel";
			this.bottomnPanel.Size = new Size(162, 58);
			this.bottomnPanel.TabIndex = 5;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.AutoSize = true;
			this.tableLayoutPanel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel2.ColumnCount = 2;
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel2.Controls.Add(this.buttonMoveUp, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.buttonCancel, 1, 1);
			this.tableLayoutPanel2.Controls.Add(this.buttonMoveDown, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this.buttonOK, 0, 1);
			this.tableLayoutPanel2.Location = new Point(0, 0);
			this.tableLayoutPanel2.Margin = new Padding(0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 2;
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel2.Size = new Size(162, 58);
			this.tableLayoutPanel2.TabIndex = 2;
			// 
			// buttonMoveUp
			// 
			this.buttonMoveUp.AutoSize = true;
			this.buttonMoveUp.Location = new Point(3, 3);
			this.buttonMoveUp.MinimumSize = new Size(75, 23);
			this.buttonMoveUp.Name = "buttonMoveUp";
			this.buttonMoveUp.Size = new Size(75, 23);
			this.buttonMoveUp.TabIndex = 0;
			this.buttonMoveUp.Text = "btMoveUp";
			this.buttonMoveUp.UseVisualStyleBackColor = true;
			this.buttonMoveUp.Click += new EventHandler(this.btMoveUp_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.AutoSize = true;
			this.buttonCancel.Location = new Point(84, 32);
			this.buttonCancel.MinimumSize = new Size(75, 23);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.btCancel_Click);
			// 
			// buttonMoveDown
			// 
			this.buttonMoveDown.AutoSize = true;
			this.buttonMoveDown.Location = new Point(84, 3);
			this.buttonMoveDown.MinimumSize = new Size(75, 23);
			this.buttonMoveDown.Name = "buttonMoveDown";
			this.buttonMoveDown.Size = new Size(75, 23);
			this.buttonMoveDown.TabIndex = 0;
			this.buttonMoveDown.Text = "btMoveDo";
			this.buttonMoveDown.UseVisualStyleBackColor = true;
			this.buttonMoveDown.Click += new EventHandler(this.btMoveDown_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.AutoSize = true;
			this.buttonOK.Location = new Point(3, 32);
			this.buttonOK.MinimumSize = new Size(75, 23);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new EventHandler(this.btOK_Click);
			// 
			// tlpMain
			// 
			this.tlpMain.ColumnCount = 1;
			this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
			this.tlpMain.Controls.Add(this.splitContainer1, 0, 0);
			this.tlpMain.Dock = DockStyle.Fill;
			this.tlpMain.Location = new Point(0, 0);
			this.tlpMain.Name = "tlpMain";
			this.tlpMain.RowCount = 1;
			this.tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 394F));
			this.tlpMain.Size = new Size(168, 459);
			this.tlpMain.TabIndex = 7;
			// 
			// UcConfigureGrouping
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.tlpMain);
			this.Margin = new Padding(3, 3, 3, 0);
			this.Name = "ElementFilterControlModify2";
			this.Size = new Size(168, 459);
			this.Load += new EventHandler(this.ElementFilterControl_Load);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			((ISupportInitialize)(this.splitContainer1)).EndInit();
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
