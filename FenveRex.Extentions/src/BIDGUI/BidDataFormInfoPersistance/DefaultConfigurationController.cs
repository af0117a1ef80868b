/*
 * Copies per-category default configuration files from a library folder into the application's
 * data files and loads them. The category is stored as an integer that is turned into a
 * BuiltInCategory name. That name picks "<name>.xml" for selected parameters and
 * "grouping_<name>.xml" for the grouping selection. So SetCategoryData must run before the other
 * public methods. AddDefaultConfigurations lists every grouping file for the category that has one
 * matching parameter file as a row in a DataTable.
 */
using System;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using NordeMex.Utilities;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance
{
	public class DefaultConfigurationController
	{
		private string _folder;

		private ElementInfoBidDataController _elementInfoControler;

		/// <summary>
		/// Holds a BuiltInCategory value as an int and stays 0 until SetCategoryData is called.
		/// </summary>
		private int CategoryId;

		public DefaultConfigurationController(ElementInfoBidDataController elementInfoControler, string folder)
		{
			_elementInfoControler = elementInfoControler;
			_folder = folder;
		}

		public void SetCategoryData(int categoryId)
		{
			CategoryId = categoryId;
		}

		public void SetCategoryData(HashSet<ElementId> categories)
		{
			try
			{
				// Only a set with exactly one category changes the stored id. An empty set or a
				// set of several keeps the previous value.
				if (categories.Count == 1)
				{
					CategoryId = categories.FirstOrDefault().IntegerValue;
				}
			}
			catch (Exception e)
			{
				DebugUtils.WriteLine(" SetCategoryData(HashSet<ElementId> categories)  ", e);
			}
		}

		/// <summary>
		/// Copies "&lt;category name&gt;.xml" over the selected-parameters file and deserializes it
		/// as ParameterInfo items. Each item is then added to the filter as a Field in the given
		/// group.
		/// </summary>
		public void SetDefaultSelectedParameters(Group groupingSelectedParameters, ref ElementFilter elementFilter)
		{
			string libraryLocation = _elementInfoControler.LibraryLocation;
			string filterLocation = Path.Combine(libraryLocation, _folder);

			string configurationNameFile = GetCategoryIdString();
			if(string.IsNullOrEmpty(configurationNameFile))
				return;
			string defaultFilterSelectedFile = Path.Combine(filterLocation, configurationNameFile + ".xml");

			var filterSelectedFile = ApplicationData.GetFilePath(_elementInfoControler.selectedParametersFileName);

			InputOutputUtilities.CopyFile(defaultFilterSelectedFile, filterSelectedFile);

			// Waits 400 ms between copying the file and reading the same file back.
			Thread.Sleep(400);
			var parameterSelectedInfos =
				(List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), _elementInfoControler.selectedParametersFileName);

			if (parameterSelectedInfos != null)
			{
				foreach (var parameterInfo in parameterSelectedInfos)
				{
					Field field = new Field();
					field.Name = parameterInfo.Name;
					field.mlCode = parameterInfo.mlCode;
					field.GroupCollection = new List<string>();
					field.GroupCollection.Add(groupingSelectedParameters.Name);
					elementFilter.Fields.Add(field);
				}
			}
		}

		private string GetCategoryIdString()
		{
			try
			{
				// Casting an int to an enum does not check the value, so a number with no named
				// member yields its digits as a string instead of a name.
				return ((BuiltInCategory)CategoryId).ToString();
			}
			catch (Exception e)
			{
				DebugUtils.WriteLine(" GetCategoryIdString()  ", e);
			}
			return null;
		}
		
		public void SetDefaultFilterSelected(ElementFilter filter, ref ElementFilterSelected filterSelected)
		{ 
			string libraryLocation = _elementInfoControler.LibraryLocation;

			string filterLocation = Path.Combine(libraryLocation, _folder);

			string configurationNameFile = GetCategoryIdString();
			if (string.IsNullOrEmpty(configurationNameFile))
				return;
			// The grouping file for a category is named "grouping_" plus the category name, for
			// example "grouping_OST_Walls.xml".
			string categoryFilesName = "grouping" + "_" + configurationNameFile + ".xml";
			string defaultFilterSelectedFile = Path.Combine(filterLocation, categoryFilesName);

			var filterSelectedFile = ApplicationData.GetFilePath(_elementInfoControler.groupingFileName);

			InputOutputUtilities.CopyFile(defaultFilterSelectedFile, filterSelectedFile);

			Thread.Sleep(400);

			// The selection is replaced by what the filter deserializes after the copy. Any
			// selection passed in is discarded.
			filterSelected = filter.DeserializeSelected();
		}

		public void AddDefaultConfigurations(ref DataTable dt)
		{
			try
			{
				// Takes the second '_' segment of the enum name, so "OST_Walls" gives "Walls". A
				// name with no underscore throws here, and the error is only logged.
				var categoryName = GetCategoryIdString().Split('_')[1];
				string defaultDir = Path.Combine(_elementInfoControler.LibraryLocation, _folder);
				var fileList = Directory.GetFiles(defaultDir); // Get all files
				// A file name is split on '_' and must start with "grouping". With two parts the
				// category is the second part, as in "grouping_Walls". With more parts it is the
				// third, as in "grouping_OST_Walls".
				var defaultConfigurations = from item in fileList
					let fn = Path.GetFileNameWithoutExtension(item)
					let sa = fn.Split('_')
					let grouping = sa.Length > 0 ? sa[0] : ""
					let cat = sa.Length == 2 ? sa[1] : sa.Length > 2 ? sa[2] : ""
					where grouping == "grouping" && cat == categoryName     // Get grouping files
					select new
					{
						fn,
						cat,
						FullName = item
					};

				foreach (var item in defaultConfigurations)
				{
					ElementFilterSelected filterSelected = ElementFilterSelected.DeserializeXml(item.FullName);
					if (filterSelected != null && !string.IsNullOrEmpty(filterSelected.ConfigurationName))
					{
						// Substring(9) strips the nine characters of "grouping_", pairing
						// "grouping_OST_Walls" with the parameter file named "OST_Walls".
						var parameterFile = from item1 in fileList
							let fn = Path.GetFileNameWithoutExtension(item1)
							where fn == item.fn.Substring(9)
							select new
							{
								fn,
								FullName = item1
							};
						// A row is added only when exactly one parameter file matches. With none
						// or with duplicates the configuration is skipped.
						if (parameterFile.Count() == 1)
						{
							string fullFilterName = "";
							foreach (var value in parameterFile)
							{
								fullFilterName = value.FullName.ToString();
							}
							// Adds the parameter file's full path, the configuration name, null
							// and true, in that column order.
							dt.Rows.Add(fullFilterName, filterSelected.ConfigurationName, null, true);
						}
					}
				}
			}
			catch (Exception e)
			{
				DebugUtils.WriteLine(" AddDefaultConfigurations(ref DataTable dt)  ", e);
			}
		}
	}
}
