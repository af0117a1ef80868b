/*
 * Describes a filterable set of fields and groups, and saves as XML which of them a user picked.
 * ElementFilter holds the available Field and Group entries and a SerializationName that names its
 * files. Its SerializeSelected and SerializeAllFields read tags from two ListViews into an
 * ElementFilterSelected and write it under that name, or under "all_" plus that name. The matching
 * Deserialize methods read those files back. ElementFilterSelected's static helpers rewrite one
 * property of an existing file in place.
 */
namespace FenveRex.Extentions.Common.Controls.DataSerializations
{
	using FenveRex.Extentions.Utilities;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Serialization;
	
	using System.Windows.Forms;

	using NordeMex.Utilities.SerializationUtils;

	using NordeMex.Global;
	using NordeMex.DebugUtilities;
	using FieldOrderParameter = FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance.FieldOrderParameter;

	


	[System.SerializableAttribute()]
	public class Field
	{
		
		public string Name;
		public string Caption;
		public string mlCode;
		public string Group;
		/// <summary>
		/// GroupUtils reads only the first entry when mapping a selected field to its group.
		/// </summary>
		public List<string> GroupCollection;

		/// <summary>
		/// Starts as an empty list, so callers can add to it after construction without a null
		/// check.
		/// </summary>
		public List<FieldOrderParameter> fieldOrderIndex = new List<FieldOrderParameter>();


		public Field()
		{
		}
	}

	[System.SerializableAttribute()]
	public class Group 
	{
		public string Name;

		public string mlCode;
	}



	[System.SerializableAttribute()]
	public class ElementFilterSelected
	{
		public string UID;
		
		public string ConfigurationName;

		/// <summary>
		/// Holds ListView item tags. SerializeSelected fills it in step with Indexes, so Fields[i]
		/// sat at position Indexes[i] in the field list.
		/// </summary>
		public List<string> Fields;

		public List<string> Groups;

		public List<int> Indexes;

		public int HiddenColumnsCount;


		/// <summary>
		/// Reads the file, overwrites only ConfigurationName and writes the whole object back to
		/// the same path. If the file does not deserialize to this type, Result is null and the
		/// assignment throws. Any exception is logged and not rethrown.
		/// </summary>
		public static void SetConfigurationName(string fullFileName, string configurationName)
		{
			try
			{
				ElementFilterSelected Result = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(typeof(ElementFilterSelected), fullFileName, false) as ElementFilterSelected;

				Result.ConfigurationName = configurationName;

				FenveRex.Extentions.Utilities.Serializer.SerializeXml(Result, fullFileName);
			}
			catch (Exception exceptione)
			{
				DebugUtils.WriteLine(" SetConfigurationName(string fullFileName, string configurationName)  " , exceptione);
			}
		}



		/// <summary>
		/// Same read-modify-write as SetConfigurationName, but it replaces UID.
		/// </summary>
		public static void SetConfigurationUID(string fullFileName, string configurationUID)
		{
			try
			{
				ElementFilterSelected Result = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(typeof(ElementFilterSelected), fullFileName, false) as ElementFilterSelected;
				
				Result.UID = configurationUID;

				FenveRex.Extentions.Utilities.Serializer.SerializeXml(Result, fullFileName);
			}
			catch (Exception exceptione)
			{
				DebugUtils.WriteLine(" SetConfigurationName(string fullFileName, string configurationName)  " , exceptione);
			}
		}


		/// <summary>
		/// Returns null when deserialization throws, which is logged, and also when the result is
		/// null or not an ElementFilterSelected, because the as cast yields null then.
		/// </summary>
		public static ElementFilterSelected DeserializeXml(string fullFileName)
		{
			try
			{
				object result = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(typeof(ElementFilterSelected), fullFileName, false);

				if (result != null)
				{
					ElementFilterSelected configuration = result as ElementFilterSelected;

					return configuration;
				}
			}
			catch (Exception exceptione)
			{
				DebugUtils.WriteLine(" DeserializeXml(string fullFileName)  " , exceptione);
			}
	
			return null;
		}

		
		
		
	}


	[System.SerializableAttribute()]
	public class ElementFilter
	{
		public string SerializationName;

		public List<Field> Fields;

		public List<Group> Groups;

		/// <summary>
		/// Kept only in memory and not written to XML.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore()] 
		public ElementFilterSelected Selection;

		public void Save()
		{
		}

		/// <summary>
		/// Reads nothing from disk. It only records filename as SerializationName, which the later
		/// serialize and deserialize calls use as the file name. Fields and Groups stay null.
		/// </summary>
		static public ElementFilter Load(string filename)
		{
			ElementFilter result = new ElementFilter();

			result.SerializationName = filename;

			return result;
		}

		public ElementFilter()
		{
			
		}


		/// <summary>
		/// Linear search that returns the first Field whose Name equals name, or null. It throws if
		/// Fields is null.
		/// </summary>
		public Field GetField(string name)
		{
			foreach (Field field in Fields)
			{
				if (field.Name == name)
				{
					return field;
				}
			}

			return null;
		}

		/// <summary>
		/// Same first-match lookup over Groups, with the same null result and the same throw on a
		/// null list.
		/// </summary>
		public Group GetGroup(string name)
		{
			foreach (Group group in Groups)
			{
				if (group.Name == name)
				{
					return group;
				}
			}

			return null;
		}


		/// <summary>
		/// Any exception from ApplicationData is logged and turned into a null return.
		/// </summary>
		public ElementFilterSelected DeserializeSelected()
		{
			try
			{
				return (ElementFilterSelected)ApplicationData.DeserializeXml(typeof(ElementFilterSelected), SerializationName);
			}
			catch (Exception exceptione)
			{
				DebugUtils.WriteLine(" DeserializeSelected()  " , exceptione);
			}

			return null;
		}

		/// <summary>
		/// Reads the "all_" file written by SerializeAllFields. Unlike DeserializeSelected it has
		/// no catch, so failures reach the caller.
		/// </summary>
		public ElementFilterSelected DeserializeAllFields()
		{
			return (ElementFilterSelected)ApplicationData.DeserializeXml(typeof(ElementFilterSelected),  "all_" + SerializationName);
		}


		public void SerializeSelected(ListView listViewFields, ListView listViewGroups)
		{
			ElementFilterSelected filterSelected = new ElementFilterSelected();
			filterSelected.Fields = new List<string>();
			filterSelected.Groups = new List<string>();
			filterSelected.Indexes = new List<int>();

			// Each checked item adds its Tag and its Index together, keeping the two lists
			// aligned. For example, checking items 0 and 2 gives Indexes [0, 2]. A Tag that is not
			// a string makes the cast throw.
			foreach (ListViewItem listViewItem in listViewFields.Items)
			{
				if (listViewItem.Checked)
				{
					filterSelected.Fields.Add((string)listViewItem.Tag);
					filterSelected.Indexes.Add( listViewItem.Index);
				}
			}

			foreach (ListViewItem listViewItem in listViewGroups.Items)
			{
				if (listViewItem.Checked)
				{
					filterSelected.Groups.Add((string)listViewItem.Tag);
				}
			}

			// UID, ConfigurationName and HiddenColumnsCount keep their default values here.
			ApplicationData.SerializeXml(filterSelected,SerializationName);
		}


		public void SerializeSelected(ElementFilterSelected filterSelected)
		{
			ApplicationData.SerializeXml(filterSelected, SerializationName);
		}

		public void SerializeAllFields(ListView listViewFields, ListView listViewGroups)
		{
			ElementFilterSelected filterSelected = new ElementFilterSelected();
			filterSelected.Fields = new List<string>();
			filterSelected.Groups = new List<string>();


			// Every item is recorded whether checked or not, and Indexes stays null.
			foreach (ListViewItem listViewItem in listViewFields.Items)
			{
				filterSelected.Fields.Add((string)listViewItem.Tag);
			}

			foreach (ListViewItem listViewItem in listViewGroups.Items)
			{
				filterSelected.Groups.Add((string)listViewItem.Tag);
			}

			ApplicationData.SerializeXml(filterSelected, "all_" + SerializationName);
		}
	}
}
