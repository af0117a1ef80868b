/*
 * Data types for a filter configuration stored as XML. Field describes one column or parameter and
 * the groups it belongs to. Group pairs a name with a code. ElementFilterSelected holds the chosen
 * fields, groups and indexes of a saved configuration. Its static helpers load a file, change its
 * name or UID and write it back.
 */
using System.Collections.Generic;

namespace FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance
{
	public class Field
	{
		public string Name;
		public string Caption;
		public string mlCode;
		public string Group;
		public List<string> GroupCollection;
		/// <summary>
		/// Starts as an empty list, so a new Field never has a null order list.
		/// </summary>
		public List<FieldOrderParameter> fieldOrderIndex = new List<FieldOrderParameter>();
	}

	public class Group
	{
		public string Name;
		public string mlCode;
	}

	public class ElementFilterSelected
	{
		public string UID;
		public string ConfigurationName;
		public List<string> Fields;
		public List<string> Groups;
		public List<int> Indexes;
		public int HiddenColumnsCount;

		/// <summary>
		/// Reads, changes and rewrites the whole file. If reading fails or yields null, the
		/// exception is caught and logged, and the file is left unchanged.
		/// </summary>
		public static void SetConfigurationName(string fullFileName, string configurationName)
		{
			try
			{
				ElementFilterSelected filterSelected = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(typeof(ElementFilterSelected), fullFileName, false) as ElementFilterSelected;
				filterSelected.ConfigurationName = configurationName;
				NordeMex.Utilities.SerializationUtils.Serializer.SerializeXml(filterSelected, fullFileName);
			}
			catch (System.Exception e)
			{
				NordeMex.DebugUtilities.DebugUtils.WriteLine(" SetConfigurationName(string fullFileName, string configurationName)  ", e);
			}
		}

		public static void SetConfigurationUID(string fullFileName, string configurationUID)
		{
			try
			{
				ElementFilterSelected filterSelected = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(typeof(ElementFilterSelected), fullFileName, false) as ElementFilterSelected;
				filterSelected.UID = configurationUID;
				// Writes through the FenveRex.Extentions.Utilities serializer, while the read
				// above uses the NordeMex serializer.
				FenveRex.Extentions.Utilities.Serializer.SerializeXml(filterSelected, fullFileName);
			}
			catch (System.Exception e)
			{
				NordeMex.DebugUtilities.DebugUtils.WriteLine(" SetConfigurationName(string fullFileName, string configurationName)  ", e);
			}
		}

		/// <summary>
		/// Returns null when deserialization yields nothing, when the result is not an
		/// ElementFilterSelected, or when it throws (the exception is logged).
		/// </summary>
		public static ElementFilterSelected DeserializeXml(string fullFileName)
		{
			try
			{
				var res =
					NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(typeof(ElementFilterSelected),
						fullFileName, false);
				if (res != null)
				{
					return res as ElementFilterSelected;
				}
			}
			catch (System.Exception e)
			{
				NordeMex.DebugUtilities.DebugUtils.WriteLine(" DeserializeXml(string fullFileName)  ", e);
			}
			return null;
		}
	}
}
