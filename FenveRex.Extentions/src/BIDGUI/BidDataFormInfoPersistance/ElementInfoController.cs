/*
 * Builds a fixed catalogue of five discipline groups and 24 element-info fields on every GetFilter
 * call, and pairs it with the user's saved selection or, failing that, a default selection of
 * Level. The serializationName field is the only state the controller keeps. It is set at
 * construction and copied into each new ElementFilter, and that filter is the object used to read
 * or write the selection. CheckFilterSelected4Delete runs GetFilter itself and then compares the
 * selected field names against a list of parameters. This means any call to it can also write the
 * default selection file.
 */
using System;
using NordeMex.GlobalConstants;
using FenveRex.Extentions.Utilities;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using NordeMex.Utilities;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using File = System.IO.File;

namespace FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance
{
	/// <summary>
	/// Builds the fixed catalogue of element-info fields grouped by discipline and loads the user's
	/// saved selection from the file named by serializationName.
	/// </summary>
	public class ElementInfoController : ContentController
	{
		/// <summary>
		/// Public and read on every GetFilter call, so a value assigned after construction takes
		/// effect on the next call.
		/// </summary>
		public string serializationName = "_ElementInfoData.xml";

		/// <summary>
		/// Leaves serializationName at its default.
		/// </summary>
		public ElementInfoController()
		{
		}

		/// <summary>
		/// A null or empty name keeps the default file name.
		/// </summary>
		public ElementInfoController(string serializationName)
		{
			// Only null and "" are rejected, so a name such as " " passes and replaces the
			// default.
			if (!string.IsNullOrEmpty(serializationName))
			{
				this.serializationName = serializationName;
			}
		}

		/// <summary>
		/// Both outputs stay null if building or saving fails, because the outer catch swallows the
		/// error.
		/// </summary>
		public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
		{
			// Out parameters must be assigned before any exit, including the path through the
			// empty outer catch.
			filter = null;
			filterSelected = null;
			try
			{
				// A new filter is built on each call and nothing is cached, so repeated calls
				// rebuild the whole catalogue and read the selection again.
				var elementFilter = new ElementFilter()
				{
					Fields = new List<Field>(),
					Groups = new List<Group>(),
					SerializationName = serializationName
				};

				// Group names come from GlobalConstantsBid and are what each field's
				// GroupCollection refers to, so a field lists under a group only if the names
				// match exactly.
				var groupingCategoryDoingArchitectural = new Group();
				// Name is the key that fields refer to, while mlCode is a separate caption code
				// for display.
				groupingCategoryDoingArchitectural.Name = GlobalConstantsBid.GroupingCategory_Architectural;
				groupingCategoryDoingArchitectural.mlCode = "globalCaptionArchitectural";
				elementFilter.Groups.Add(groupingCategoryDoingArchitectural);

				// The Structural group holds the Document, Level and Category through Host fields,
				// but none of the room or mechanical ones.
				var groupingCategoryStructural = new Group();
				groupingCategoryStructural.Name = GlobalConstantsBid.GroupingCategory_Structural;
				groupingCategoryStructural.mlCode = "globalCaptionStructural";
				elementFilter.Groups.Add(groupingCategoryStructural);

				var groupingCategoryMechanical = new Group();
				groupingCategoryMechanical.Name = GlobalConstantsBid.GroupingCategory_Mechanical;
				groupingCategoryMechanical.mlCode = "globalCaptionMechanical";
				elementFilter.Groups.Add(groupingCategoryMechanical);
				
				// Department, Room Name and Room Number are the only fields listed in this group.
				var groupingCategoryRoomNumber = new Group();
				groupingCategoryRoomNumber.Name = GlobalConstantsBid.GroupingCategory_RoomNumber;
				groupingCategoryRoomNumber.mlCode = "globalCaptionRoomNumber";
				elementFilter.Groups.Add(groupingCategoryRoomNumber);

				// Only the two BID_ fields below name this group.
				var grGroupingCategory_Cost = new Group();
				grGroupingCategory_Cost.Name = GlobalConstantsBid.GroupingCategory_Costs;
				grGroupingCategory_Cost.mlCode = "globalCaptionCosts";
				elementFilter.Groups.Add(grGroupingCategory_Cost);

				// A field may belong to several groups; Document, for example, shows under both
				// Architectural and Structural.
				var fieldDocument = new Field();
				fieldDocument.Name = "Document";
				fieldDocument.mlCode = "globalCaptionDocument";
				// Each field gets its own new list, so adding a group to one field never shows up
				// on another.
				fieldDocument.GroupCollection = new List<string>();
				fieldDocument.GroupCollection.Add(groupingCategoryDoingArchitectural.Name);
				fieldDocument.GroupCollection.Add(groupingCategoryStructural.Name);
				elementFilter.Fields.Add(fieldDocument);

				var fieldLevel = new Field();
				// Field Name strings are the values stored in the selection's Fields list and
				// compared with parameter names in CheckFilterSelected4Delete, so renaming one
				// orphans any saved selection of it.
				fieldLevel.Name = "Level";
				fieldLevel.mlCode = "globalCaptionLevel";
				fieldLevel.GroupCollection = new List<string>();
				fieldLevel.GroupCollection.Add(groupingCategoryDoingArchitectural.Name);
				fieldLevel.GroupCollection.Add(groupingCategoryStructural.Name);
				elementFilter.Fields.Add(fieldLevel);

				// Department, Room Name and Room Number sit under Architectural and Room Number,
				// not Structural.
				var fieldDepartment = new Field();
				fieldDepartment.Name = "Department";
				fieldDepartment.mlCode = "globalCaptionDepartment";
				fieldDepartment.GroupCollection = new List<string>();
				fieldDepartment.GroupCollection.Add(groupingCategoryDoingArchitectural.Name);
				fieldDepartment.GroupCollection.Add(groupingCategoryRoomNumber.Name);
				elementFilter.Fields.Add(fieldDepartment);

				var fieldRoomName = new Field();
				fieldRoomName.Name = "Room Name";
				fieldRoomName.mlCode = "globalCaptionRoomName";
				fieldRoomName.GroupCollection = new List<string>();
				fieldRoomName.GroupCollection.Add(groupingCategoryDoingArchitectural.Name);
				fieldRoomName.GroupCollection.Add(groupingCategoryRoomNumber.Name);
				elementFilter.Fields.Add(fieldRoomName);

				var fieldRoomNumber = new Field();
				fieldRoomNumber.Name = "Room Number";
				// This caption code is the same one used by the Room Number group.
				fieldRoomNumber.mlCode = "globalCaptionRoomNumber";
				fieldRoomNumber.GroupCollection = new List<string>();
				fieldRoomNumber.GroupCollection.Add(groupingCategoryDoingArchitectural.Name);
				fieldRoomNumber.GroupCollection.Add(groupingCategoryRoomNumber.Name);
				elementFilter.Fields.Add(fieldRoomNumber);

				var fieldCategory = new Field();
				fieldCategory.Name = "Category";
				fieldCategory.mlCode = "globalCaptionCategory";
				fieldCategory.GroupCollection = new List<string>();
				fieldCategory.GroupCollection.Add(groupingCategoryDoingArchitectural.Name);
				fieldCategory.GroupCollection.Add(groupingCategoryStructural.Name);
				elementFilter.Fields.Add(fieldCategory);

				var fieldFamily = new Field();
				fieldFamily.Name = "Family";
				fieldFamily.mlCode = "globalCaptionFamily";
				fieldFamily.GroupCollection = new List<string>();
				fieldFamily.GroupCollection.Add(groupingCategoryDoingArchitectural.Name);
				fieldFamily.GroupCollection.Add(groupingCategoryStructural.Name);
				elementFilter.Fields.Add(fieldFamily);

				var fieldType = new Field();
				fieldType.Name = "Type";
				fieldType.mlCode = "globalCaptionType";
				fieldType.GroupCollection = new List<string>();
				fieldType.GroupCollection.Add(groupingCategoryDoingArchitectural.Name);
				fieldType.GroupCollection.Add(groupingCategoryStructural.Name);
				elementFilter.Fields.Add(fieldType);

				var fieldPhase = new Field();
				fieldPhase.Name = "Phase";
				fieldPhase.mlCode = "globalCaptionPhase";
				fieldPhase.GroupCollection = new List<string>();
				fieldPhase.GroupCollection.Add(groupingCategoryDoingArchitectural.Name);
				fieldPhase.GroupCollection.Add(groupingCategoryStructural.Name);
				elementFilter.Fields.Add(fieldPhase);

				var fieldMark = new Field();
				fieldMark.Name = "Mark";
				fieldMark.mlCode = "globalCaptionMark";
				fieldMark.GroupCollection = new List<string>();
				fieldMark.GroupCollection.Add(groupingCategoryDoingArchitectural.Name);
				fieldMark.GroupCollection.Add(groupingCategoryStructural.Name);
				elementFilter.Fields.Add(fieldMark);

				var fieldId = new Field();
				// "Id" here and "Host ID" below differ in case, and since matching is exact they
				// count as unrelated names.
				fieldId.Name = "Id";
				fieldId.mlCode = "globalCaptionId";
				fieldId.GroupCollection = new List<string>();
				fieldId.GroupCollection.Add(groupingCategoryDoingArchitectural.Name);
				fieldId.GroupCollection.Add(groupingCategoryStructural.Name);
				elementFilter.Fields.Add(fieldId);

				// Functionality is the one field listed under Architectural alone.
				var fieldFuncionality = new Field();
				fieldFuncionality.Name = "Functionality";
				fieldFuncionality.mlCode = "globalCaptionFunctionality";
				fieldFuncionality.GroupCollection = new List<string>();
				fieldFuncionality.GroupCollection.Add(groupingCategoryDoingArchitectural.Name);
				elementFilter.Fields.Add(fieldFuncionality);

				var fieldHostFamily = new Field();
				fieldHostFamily.Name = "Host Family";
				fieldHostFamily.mlCode = "globalCaptionHostFamily";
				fieldHostFamily.GroupCollection = new List<string>();
				fieldHostFamily.GroupCollection.Add(groupingCategoryDoingArchitectural.Name);
				fieldHostFamily.GroupCollection.Add(groupingCategoryStructural.Name);
				elementFilter.Fields.Add(fieldHostFamily);

				var fieldHostType = new Field();
				fieldHostType.Name = "Host Type";
				fieldHostType.mlCode = "globalCaptionHostType";
				fieldHostType.GroupCollection = new List<string>();
				fieldHostType.GroupCollection.Add(groupingCategoryDoingArchitectural.Name);
				fieldHostType.GroupCollection.Add(groupingCategoryStructural.Name);
				elementFilter.Fields.Add(fieldHostType);

				var fieldHostMark = new Field();
				fieldHostMark.Name = "Host Mark";
				fieldHostMark.mlCode = "globalCaptionHostMark";
				fieldHostMark.GroupCollection = new List<string>();
				fieldHostMark.GroupCollection.Add(groupingCategoryDoingArchitectural.Name);
				fieldHostMark.GroupCollection.Add(groupingCategoryStructural.Name);
				elementFilter.Fields.Add(fieldHostMark);

				var fieldHostId = new Field();
				fieldHostId.Name = "Host ID";
				fieldHostId.mlCode = "globalCaptionHostID";
				fieldHostId.GroupCollection = new List<string>();
				fieldHostId.GroupCollection.Add(groupingCategoryDoingArchitectural.Name);
				fieldHostId.GroupCollection.Add(groupingCategoryStructural.Name);
				elementFilter.Fields.Add(fieldHostId);
				
				// Space, zone, system and section fields belong only to the Mechanical group.
				var fieldSpaceName = new Field();
				fieldSpaceName.Name = "Space Name";
				fieldSpaceName.mlCode = "globalCaptionSpaceName";
				fieldSpaceName.GroupCollection = new List<string>();
				fieldSpaceName.GroupCollection.Add(groupingCategoryMechanical.Name);
				elementFilter.Fields.Add(fieldSpaceName);

				var fieldSpaceNumber = new Field();
				fieldSpaceNumber.Name = "Space Number";
				fieldSpaceNumber.mlCode = "globalCaptionSpaceNumber";
				fieldSpaceNumber.GroupCollection = new List<string>();
				fieldSpaceNumber.GroupCollection.Add(groupingCategoryMechanical.Name);
				elementFilter.Fields.Add(fieldSpaceNumber);

				var fieldZoneName = new Field();
				fieldZoneName.Name = "Zone Name";
				fieldZoneName.mlCode = "globalCaptionZoneName";
				fieldZoneName.GroupCollection = new List<string>();
				fieldZoneName.GroupCollection.Add(groupingCategoryMechanical.Name);
				elementFilter.Fields.Add(fieldZoneName);

				var fieldSystemType = new Field();
				fieldSystemType.Name = "System Type";
				fieldSystemType.mlCode = "globalCaptionSystemType";
				fieldSystemType.GroupCollection = new List<string>();
				fieldSystemType.GroupCollection.Add(groupingCategoryMechanical.Name);
				elementFilter.Fields.Add(fieldSystemType);

				var fieldSystemName = new Field();
				fieldSystemName.Name = "System Name";
				fieldSystemName.mlCode = "globalCaptionSystemName";
				fieldSystemName.GroupCollection = new List<string>();
				fieldSystemName.GroupCollection.Add(groupingCategoryMechanical.Name);
				elementFilter.Fields.Add(fieldSystemName);

				var fieldSection = new Field();
				fieldSection.Name = "Section";
				fieldSection.mlCode = "globalCaptionSection";
				fieldSection.GroupCollection = new List<string>();
				fieldSection.GroupCollection.Add(groupingCategoryMechanical.Name);
				elementFilter.Fields.Add(fieldSection);

				// The BID_ fields belong only to the Costs group.
				var grth_BID_Phase = new Field();
				grth_BID_Phase.Name = "BID_Phase";
				grth_BID_Phase.mlCode = "globalCaptionBID_Phase";
				grth_BID_Phase.GroupCollection = new List<string>();
				grth_BID_Phase.GroupCollection.Add(grGroupingCategory_Cost.Name);
				elementFilter.Fields.Add(grth_BID_Phase);
				
				var grth_BID_Keynote = new Field();
				grth_BID_Keynote.Name = "BID_Keynote";
				grth_BID_Keynote.mlCode = "globalCaptionBID_Keynote";
				grth_BID_Keynote.GroupCollection = new List<string>();
				grth_BID_Keynote.GroupCollection.Add(grGroupingCategory_Cost.Name);
				elementFilter.Fields.Add(grth_BID_Keynote);

				// From here on, an exception reaching the outer catch no longer resets filter, so
				// the catalogue can still be returned.
				filter = elementFilter;

				// An unreadable or missing selection file is treated the same as no saved
				// selection.
				try
				{
					// The read goes through the filter, which carries this controller's
					// serializationName.
					filterSelected = filter.DeserializeSelected();
				}
				catch
				{
					filterSelected = null;
				}
				// With no saved selection, Level alone is selected and written out at once so the
				// next call finds a file.
				if (filterSelected == null)
				{
					// The default selection has an empty Groups list, so no group starts selected.
					filterSelected = new ElementFilterSelected();
					filterSelected.Fields = new List<string>();
					filterSelected.Groups = new List<string>();

					// Level
					filterSelected.Fields.Add("Level");

					// If this write throws, the outer catch swallows it and filterSelected still
					// holds the default built above.
					filter.SerializeSelected(filterSelected);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns selected field names that have no matching parameter name in SelectedParameters;
		/// the comparison is exact and case-sensitive.
		/// </summary>
		public List<string> CheckFilterSelected4Delete(List<ParameterInfo> SelectedParameters)
		{
			// Results keep the order of filterSelected.Fields, and a name listed twice there is
			// returned twice.
			var parameterForDelete = new List<string>();
			ElementFilter filter;
			ElementFilterSelected filterSelected;

			// With no readable saved selection, this call writes the default and
			// filterSelected.Fields becomes ["Level"]. In that case the method returns ["Level"]
			// unless some parameter is named "Level".
			GetFilter(out filter, out filterSelected);

			// Throws if GetFilter failed and left filterSelected null.
			foreach (var field in filterSelected.Fields)
			{
				bool isFind = false;
				// This is a linear scan per selected field. For example, Fields ["Level","Mark"]
				// with parameters named "Mark" and "Area" returns ["Level"]. SelectedParameters
				// must not be null, because foreach throws on a null list.
				foreach (var par in SelectedParameters)
				{
					// ParameterInfo.Name is compared with == on strings, so "level" does not match
					// "Level".
					if (par.Name == field)
					{
						isFind = true;
						break;
					}
				}
				// With an empty SelectedParameters list, every selected field name is returned.
				if (!isFind)
				{
					parameterForDelete.Add(field);
				}
			}
			return parameterForDelete;
		}
	}
}
