/*
 * Builds a fixed filter definition for an element browser and manages which of its fields the user
 * has selected. GetFilter creates five named groups and a set of named fields, tags each field
 * with the names of the groups it belongs to, and stamps the definition with this instance's
 * serialization name. It then asks that definition for the stored selection; if loading throws or
 * yields null, it creates a selection holding only "Level" and writes it back.
 * CheckFilterSelected4Delete runs GetFilter again and returns the selected field names that match
 * no given parameter by name. The static EnableElementDeleteMenu enables a menu item only when the
 * grid has selected rows and every one of them carries an element from the active UI document.
 */
using System;
using System.Collections.Generic;
using NordeMex.GlobalConstants;


namespace FenveRex.Extentions.Common.Controls
{
	/// <summary>
	/// ElementInfoControler
	/// </summary>
	public class ElementInfoControler

		: BidBrowserControler
	{
        /// <summary>
        /// Default name handed to the filter as its SerializationName on every GetFilter call; the
        /// parameterized constructor replaces it only with a non-empty value.
        /// </summary>
        public string serializationName = @"_ElementInfoData.xml";

		#region ctor

		/// <summary>
		/// ctor
		/// </summary>
		public ElementInfoControler()
		{			
		}

        /// <summary>
        /// ctor
        /// </summary>
        public ElementInfoControler(string serializationName)
        {
            // A null or empty argument keeps the default name instead of clearing it, so the
            // filter never gets an empty SerializationName from here.
            if (!string.IsNullOrEmpty(serializationName))
            {
                this.serializationName = serializationName;
            }
        }

		#endregion
                
		#region Data Serialization

		/// <summary>
		/// Get Filter definition with Serialization
		/// </summary>
		/// <param name="filter"></param>
		/// <param name="filterSelected"></param>
		public override void GetFilter(out FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilter filter, out FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilterSelected filterSelected)
		{
			//
			//Create filter
			//
			filter = null;
			// Both outputs start as null because the outer catch swallows everything; an exception
			// before the filter is fully built leaves both null, while one after that point leaves
			// filter set and filterSelected possibly set.
			filterSelected = null;
			// Every exception in this block is swallowed without logging, so callers learn of a
			// failure only through null outputs.
			try
			{
				// The Fields and Groups lists are created empty here so the Add calls below have a
				// list to append to.
				FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilter AcElementBrowserFilter = new FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilter();
				AcElementBrowserFilter.Fields  = new List<FenveRex.Extentions.Common.Controls.DataSerializations.Field>();
				AcElementBrowserFilter.Groups = new List<FenveRex.Extentions.Common.Controls.DataSerializations.Group>();

                // Set before DeserializeSelected and SerializeSelected run on this object, so both
                // calls see this instance's name.
                AcElementBrowserFilter.SerializationName = serializationName;

				// This variable ends up holding the architectural group, whose Name is reused in
				// most fields' GroupCollection lists below.
				FenveRex.Extentions.Common.Controls.DataSerializations.Group AcElementBrowserGroup = null;

				//
				//Add "Groups"
				//
				AcElementBrowserGroup = new FenveRex.Extentions.Common.Controls.DataSerializations.Group();
				// Fields refer to groups by this Name string rather than by the Group object, so
				// field membership follows whatever value the constant holds.
				AcElementBrowserGroup.Name = GlobalConstantsBid.GroupingCategory_Architectural;
				// Each group and field carries an mlCode key beside its Name; the keys are plain
				// strings and are not checked here.
				AcElementBrowserGroup.mlCode = "globalCaptionArchitectural";
				AcElementBrowserFilter.Groups.Add(AcElementBrowserGroup);

				FenveRex.Extentions.Common.Controls.DataSerializations.Group AcElementBrowserGroupStructural = new FenveRex.Extentions.Common.Controls.DataSerializations.Group();
				AcElementBrowserGroupStructural.Name = GlobalConstantsBid.GroupingCategory_Structural;
				AcElementBrowserGroupStructural.mlCode = "globalCaptionStructural";
				AcElementBrowserFilter.Groups.Add(AcElementBrowserGroupStructural);

                // Despite the variable name, this is the mechanical group; the space, zone, system
                // and section fields are tagged with it alone.
                FenveRex.Extentions.Common.Controls.DataSerializations.Group AcElementBrowserGroupMembers = new FenveRex.Extentions.Common.Controls.DataSerializations.Group();
                AcElementBrowserGroupMembers.Name = GlobalConstantsBid.GroupingCategory_Mechanical;
                AcElementBrowserGroupMembers.mlCode = "globalCaptionMechanical";
                AcElementBrowserFilter.Groups.Add(AcElementBrowserGroupMembers);

				// The department and room fields are tagged with both this group and the
				// architectural group.
				FenveRex.Extentions.Common.Controls.DataSerializations.Group AcElementBrowserGroupRoom = new FenveRex.Extentions.Common.Controls.DataSerializations.Group();
				AcElementBrowserGroupRoom.Name = GlobalConstantsBid.GroupingCategory_RoomNumber;
				AcElementBrowserGroupRoom.mlCode = "globalCaptionRoomNumber";
				AcElementBrowserFilter.Groups.Add(AcElementBrowserGroupRoom);

                // Only the two BID_ fields at the end are tagged with this costs group.
                FenveRex.Extentions.Common.Controls.DataSerializations.Group AcElementBrowserGroupCosts = new FenveRex.Extentions.Common.Controls.DataSerializations.Group();
                AcElementBrowserGroupCosts.Name = GlobalConstantsBid.GroupingCategory_Costs;
                AcElementBrowserGroupCosts.mlCode = "globalCaptionCosts";
                AcElementBrowserFilter.Groups.Add(AcElementBrowserGroupCosts);

				//
				//Add generic "fields"
				//
				FenveRex.Extentions.Common.Controls.DataSerializations.Field AcElementBrowserField = null;
				//
				//Document
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				// Field names are the values compared with ParameterInfo.Name in
				// CheckFilterSelected4Delete and with the default "Level" entry, so renaming a
				// field changes which stored selections and parameters match it.
				AcElementBrowserField.Name = "Document";
				AcElementBrowserField.mlCode = "globalCaptionDocument";
				// Every field gets its own new list; sharing one list between fields would make a
				// group added to one field appear on all of them.
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroup.Name);//Architectural
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupStructural.Name);//Structural
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
                //
                //Level
                //
                AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "Level";
				AcElementBrowserField.mlCode = "globalCaptionLevel";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroup.Name);//Architectural
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupStructural.Name);//Structural
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//Department
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "Department";
				AcElementBrowserField.mlCode = "globalCaptionDepartment";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroup.Name);//Architectural
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupRoom.Name);//RoomNumber
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//Room Name
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "Room Name";
				AcElementBrowserField.mlCode = "globalCaptionRoomName";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroup.Name);//Architectural
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupRoom.Name);//RoomNumber
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//Room Numer
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "Room Number";
				// This field uses the same mlCode as the room number group created above.
				AcElementBrowserField.mlCode = "globalCaptionRoomNumber";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroup.Name);//Architectural
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupRoom.Name);//RoomNumber
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//Category
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "Category";
				AcElementBrowserField.mlCode = "globalCaptionCategory";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroup.Name);
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupStructural.Name);
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//Family
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "Family";
				AcElementBrowserField.mlCode = "globalCaptionFamily";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroup.Name);//Architectural
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupStructural.Name);//Structural
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//Type
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "Type";
				AcElementBrowserField.mlCode = "globalCaptionType";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroup.Name);//Architectural
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupStructural.Name);//Structural
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//Phase
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "Phase";
				AcElementBrowserField.mlCode = "globalCaptionPhase";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroup.Name);//Architectural
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupStructural.Name);//Structural
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//Mark
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "Mark";
				AcElementBrowserField.mlCode = "globalCaptionMark";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroup.Name);//Architectural
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupStructural.Name);//Structural
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//ElementId
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				// The stored name is "Id", and that exact string is what selection matching sees.
				AcElementBrowserField.Name = "Id";
				AcElementBrowserField.mlCode = "globalCaptionId";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroup.Name);//Architectural
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupStructural.Name);//Structural
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
                
				//
				//Functionality
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				// Functionality is tagged with the architectural group only, unlike the fields on
				// either side of it.
				AcElementBrowserField.Name = "Functionality";
				AcElementBrowserField.mlCode = "globalCaptionFunctionality";
				AcElementBrowserField.GroupCollection = new List<string>();
                AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroup.Name);//Architectural
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);				
				//
				//Host Family
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "Host Family";
				AcElementBrowserField.mlCode = "globalCaptionHostFamily";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroup.Name);//Architectural
                AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupStructural.Name);//Structural
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//Host Type
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "Host Type";
				AcElementBrowserField.mlCode = "globalCaptionHostType";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroup.Name);//Architectural
                AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupStructural.Name);//Structural
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//Host Mark
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "Host Mark";
				AcElementBrowserField.mlCode = "globalCaptionHostMark";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroup.Name);//Architectural
                AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupStructural.Name);//Structural
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//Host ElementId
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				// "Host ID" and "Id" differ in case, and the name comparison in
				// CheckFilterSelected4Delete is case-sensitive, so each matches only a parameter
				// with the same casing.
				AcElementBrowserField.Name = "Host ID";
				AcElementBrowserField.mlCode = "globalCaptionHostID";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroup.Name);//Architectural
                AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupStructural.Name);//Structural
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//Space Name
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				// From here through Section, each field is tagged only with the mechanical group.
				AcElementBrowserField.Name = "Space Name";
				AcElementBrowserField.mlCode = "globalCaptionSpaceName";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupMembers.Name);//Mechanical
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//Space Number
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "Space Number";
				AcElementBrowserField.mlCode = "globalCaptionSpaceNumber";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupMembers.Name);//Mechanical
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//Zone Name
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "Zone Name";
				AcElementBrowserField.mlCode = "globalCaptionZoneName";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupMembers.Name);//Mechanical
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//System Type
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "System Type";
				AcElementBrowserField.mlCode = "globalCaptionSystemType";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupMembers.Name);//Mechanical
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//System Name
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "System Name";
				AcElementBrowserField.mlCode = "globalCaptionSystemName";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupMembers.Name);//Mechanical
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);
				//
				//Section
				//
				AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
				AcElementBrowserField.Name = "Section";
				AcElementBrowserField.mlCode = "globalCaptionSection";
				AcElementBrowserField.GroupCollection = new List<string>();
				AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupMembers.Name);//Mechanical
				AcElementBrowserFilter.Fields.Add(AcElementBrowserField);

                //
                //BID_Phase
                //
                AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
                // The two BID_ fields are tagged only with the costs group.
                AcElementBrowserField.Name = "BID_Phase";
                AcElementBrowserField.mlCode = "globalCaptionBID_Phase";
                AcElementBrowserField.GroupCollection = new List<string>();
                AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupCosts.Name);//Costs
                AcElementBrowserFilter.Fields.Add(AcElementBrowserField);

                //
                //BID_Keynote
                //
                AcElementBrowserField = new FenveRex.Extentions.Common.Controls.DataSerializations.Field();
                AcElementBrowserField.Name = "BID_Keynote";
                AcElementBrowserField.mlCode = "globalCaptionBID_Keynote";
                AcElementBrowserField.GroupCollection = new List<string>();
                AcElementBrowserField.GroupCollection.Add(AcElementBrowserGroupCosts.Name);//Costs
                AcElementBrowserFilter.Fields.Add(AcElementBrowserField);

				// Assigned only after every group and field has been added, so a failure while
				// building leaves this output null.
				filter = AcElementBrowserFilter;
                
				//
				//Selected definitions fields
				//
				try
				{
					// Reads the stored selection through the filter just configured, so the result
					// depends on the SerializationName set above.
					filterSelected = filter.DeserializeSelected();
				}
				catch
				{
					// A thrown read is treated exactly like having no stored selection.
					filterSelected = null;
				}
				// Reached both when the read returned null and when it threw, so either case
				// produces the default selection.
				if (filterSelected == null)
				{					
					//
					//Create default
					//
					filterSelected = new FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilterSelected();
					filterSelected.Fields = new List<string>();
					filterSelected.Groups = new List<string>();

                    // The default selection contains one field, "Level", and an empty group list.
                    filterSelected.Fields.Add("Level");
                
					// The default is written back so later calls can read it; if the write throws,
					// the outer catch swallows the error and filterSelected still holds the
					// default assigned above.
					filter.SerializeSelected(filterSelected);
				}
			}
			catch{}

		}//End GetFilter	
				
		/// <summary>
		/// Check existing field in Selected 
		/// </summary>
		/// <param name="SelectedParameters"></param>
		/// <returns></returns>
		public List<string> CheckFilterSelected4Delete(List<NordeMex.ElementExtentions.ParameterInfo> SelectedParameters)
		{
			//
			//Delete list
			//
			List<string> DeleteItems = new List<string>();
			// Both are filled by GetFilter on every call, so the check reflects what is stored at
			// the time of the call.
			FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilter filter = null;
			FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilterSelected filterSelected = null;
			// Rebuilds the definition and re-reads the selection each time; a missing stored
			// selection is replaced by the "Level" default before the comparison runs.
			GetFilter(out filter, out filterSelected);
			// Nested scan costing selected names times parameters. Example: with selected {Level,
			// Mark} and parameters named Level and Family, Level matches, Mark does not, and the
			// result is {Mark}.
			foreach (string field in filterSelected.Fields)
			{
				//
				//Check existring
				//
				bool exist = false;
				foreach (NordeMex.ElementExtentions.ParameterInfo parameter in SelectedParameters)
				{
					// Plain string equality is ordinal and case-sensitive, so "level" does not
					// match "Level".
					if (parameter.Name == field)
					{
						exist = true;
						break;
					}
				}
				// A name is reported only after every parameter has failed to match it; an empty
				// parameter list reports every selected name.
				if (!exist)
					DeleteItems.Add(field);				
			}
			// Names are returned in selection order, and a name selected twice is reported twice;
			// the stored selection itself is not changed here.
			return DeleteItems;
		}

		#endregion

		#region Ribbon "PanelElementInfo"

		/// <summary>
		/// Enable ContextMenu_MenuItemDelete
		/// </summary>
		/// <param name="menuItem"></param>
		/// <param name="dataGridView"></param>
		/// <param name="uiApp"></param>
		public static void EnableElementDeleteMenu(ref System.Windows.Forms.ToolStripMenuItem menuItem, System.Windows.Forms.DataGridView dataGridView, Autodesk.Revit.UI.UIApplication uiApp)
		{
			// Any exception is logged and not rethrown; because the item is disabled first, a
			// failure leaves it disabled.
			try
			{
				// Disabling first means every early return below, and any exception, leaves the
				// item off.
				menuItem.Enabled = false;
				
				//
				//Disable if select some not allowed 
				//	
				if (dataGridView.SelectedRows.Count == 0)
				{
					// With no selected rows there is nothing to act on, so the item stays
					// disabled.
					menuItem.Enabled = false;
						return;
				}
				// Every selected row must pass both checks below; the first row that fails
				// disables the item and ends the scan.
				foreach (System.Windows.Forms.DataGridViewRow dataGridViewRow in dataGridView.SelectedRows)
				{
					// Each row must carry its ElementInfoCS object in the hidden cell named by
					// BidBrowserField_ZALTEZAElementHid. A row with no such object, or with no
					// element, disables the item.
					NordeMex.ElementExtentions.ElementInfoCS elementInfo = dataGridViewRow.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value as NordeMex.ElementExtentions.ElementInfoCS;
					// The cell value is read with as, so a value of any other type counts the same
					// as an empty cell.
					if (elementInfo == null || elementInfo.Element == null)
					{
						menuItem.Enabled = false;
						return;
					}
					// The element's document is checked against uiApp through IsActiveUIDocument;
					// an element from any other document disables the item.
					if (!NordeMex.ElementUtils.DocumentUtils.IsActiveUIDocument(uiApp, elementInfo.Element.Document))
					{
						menuItem.Enabled = false;
						return;
					}
				}
				//
				//Enable some  selection
				//		
				menuItem.Enabled = true;
			}
			catch (Exception ex)
			{
				// Only logged with the method's name as a label, so the caller cannot tell a
				// failure from a plain disable.
				NordeMex.DebugUtilities.DebugUtils.WriteLine(" EnableElementDeleteMenu  ",ex);
			}
		}

		#endregion
	}//End Class ElementInfoControler
}//End namespace FenveRex.Extentions.Common.Controls
