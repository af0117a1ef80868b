/*
 * Stores a list of element ids and a reference plane id for each hidden group code. They are kept
 * in a data table held by the ProjectInfoPersistence base under a fixed schema name and GUID. Init
 * loads that table and adds the two group columns when they are missing. The setters add or update
 * rows keyed by group code, and the getters read them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.Persistence;
using System.Data;
using NordeMex.DebugUtilities;

namespace FenveRex.Extentions.InsertElements.Grouping
{
	public class GroupProjectInfoPersistence : ProjectInfoPersistence
	{
		public static string GroupProjectInfoPersistence_SchemaName = "GroupProjectInfoDataSchema";
		public static string GroupProjectInfoPersistence_FieldName = "GroupIDsDataField";
		public static string GroupProjectInfoPersistence_Documentation = "Schema for Hidden Group Support";
		public static string GroupProjectInfoPersistence_GUID = "AF034C16-D0FF-469A-9837-2F8B89F47C1C";

		static string _groupIds_FieldName = "GroupIds";

		static string _groupReferencePlaneId_FieldName = "GroupReferencePlaneId";

		/// <summary>
		/// On any failure this returns a bare instance when initNewOnFailure is true, otherwise
		/// null.
		/// </summary>
		public static GroupProjectInfoPersistence Init (Document document, bool initNewOnFailure = true)
		{
			try
			{
				GroupProjectInfoPersistence persistence = new GroupProjectInfoPersistence ();

				persistence.InitData (document, GroupProjectInfoPersistence_SchemaName, new Guid (GroupProjectInfoPersistence_GUID), GroupProjectInfoPersistence_FieldName, GroupProjectInfoPersistence_Documentation);

				if (!persistence._dataTable.Columns.Contains (_groupIds_FieldName))
					persistence._dataTable.Columns.Add (_groupIds_FieldName, typeof (List<int>));

				if (!persistence._dataTable.Columns.Contains (_groupReferencePlaneId_FieldName))
					persistence._dataTable.Columns.Add (_groupReferencePlaneId_FieldName, typeof (int));

				return persistence;
			}
			catch (Exception exc)
			{
				DebugUtils.WriteLine (" aaaa  ", exc);
			}

			if (initNewOnFailure)
				return new GroupProjectInfoPersistence ();

			return null;
		}

		/// <summary>
		/// When no row matches the code, it adds one, with an empty string in the second column.
		/// With exactly one match, it replaces that row's id list. With more than one match,
		/// nothing changes.
		/// </summary>
		public void SetGroupIds (string groupID, List<int> groupElementIds)
		{
			if (_dataTable == null)
				return;

			DataView dw = GetDataView (groupID);

			if (dw == null)
				return;

			if (dw.Count == 0)
				_dataTable.Rows.Add (groupID, "", groupElementIds);
			else if (dw.Count == 1)
				dw [0] [_groupIds_FieldName] = groupElementIds;
		}


		/// <summary>
		/// Same as the two-argument overload, but a newly added row also gets the reference plane
		/// id. An existing row only has its id list replaced.
		/// </summary>
		public void SetGroupIds (string groupID, List<int> groupElementIds, int referencePlaneId)
		{
			if (_dataTable == null)
				return;

			DataView dw = GetDataView (groupID);

			if (dw == null)
				return;

			if (dw.Count == 0)
				_dataTable.Rows.Add (groupID, "", groupElementIds, referencePlaneId);
			else if (dw.Count == 1)
				dw [0] [_groupIds_FieldName] = groupElementIds;
		}

		/// <summary>
		/// Scans rows in order and returns the id list of the first row whose code matches. It
		/// returns null when there is no match, when the cell is not a List&lt;int&gt;, or when the
		/// read throws.
		/// </summary>
		public List<int> GetGroupIds (string groupID)
		{
			try
			{
				DataTable dt = GetDataTableMain ();

				foreach (DataRow dr in dt.Rows)
				{
					if (dr [ProjectInfoPersistence.Code_FieldName].ToString () == groupID)
					{
						var ids = dr [_groupIds_FieldName] as List<int>;

						return ids;
					}
				}
			}
			catch
			{ }

			return null;
		}

		/// <summary>
		/// Keys are group codes; each value pairs the id list with the reference plane id.
		/// </summary>
		public Dictionary<string, Tuple<List<int>, int>> GetAllGroups ()
		{
			Dictionary<string, Tuple<List<int>, int>> res = new Dictionary<string, Tuple<List<int>, int>> ();

			try
			{
				DataTable dt = GetDataTableMain ();

				foreach (DataRow dr in dt.Rows)
				{
					List<int> groupElementIds = dr [_groupIds_FieldName] as List<int>;

					if (groupElementIds != null)
					{
						// -1 stands in when the reference plane cell cannot be unboxed to int, for
						// example DBNull on rows added by the two-argument setter.
						int referencePlaneId = -1;

						try
						{
							referencePlaneId = (int)dr [_groupReferencePlaneId_FieldName];
						}
						catch
						{ }

						// A repeated code makes Add throw. The outer catch then ends the scan and
						// returns the groups collected so far.
						res.Add (dr [ProjectInfoPersistence.Code_FieldName].ToString (), new Tuple<List<int>, int> (groupElementIds, referencePlaneId));
					}
				}
			}
			catch
			{ }

			return res;
		}
	}
}
