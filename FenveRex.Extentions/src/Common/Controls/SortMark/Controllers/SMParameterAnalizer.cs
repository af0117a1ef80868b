/*
 * Picks one representative element per object type, reads their instance and type parameters, and
 * returns the sortable parameters the selection actually offers. GetElementsWithUniqueObjectTypes
 * narrows the input first, so parameters are read once per type and not once per element.
 * CollectParameters then merges the scanned parameters with the configured built-in and predefined
 * ones. It uses CollectCheckPredefinedParams to set Exists and the default display names on those
 * shared parameter objects. Nothing is dropped until the final RemoveNotExisting call, so a
 * configured parameter stays if any one representative has it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Tallenex.Mui;
using FenveRex.Extentions.Common.Controls.SortMark.Config;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.Common.Controls.SortMark.Controllers
{
	internal class SMParameterAnalizer
	{
		/// <summary>
		/// Keeps the first element of each object type ID. A rebar with a shape is also kept when
		/// its shape is new, even if its type ID was already seen. Example: rebars A (T1, S1), B
		/// (T1, S2), C (T1, S1), D (T2, S1) give A, B and D. C is dropped because both T1 and S1
		/// were already recorded.
		/// </summary>
		public static List<Element> GetElementsWithUniqueObjectTypes(List<Element> elements)
		{
			var retElements = new List<Element>();
			var objectTypeIDs = new HashSet<string>();
			// Holds the rebar shapes already represented, so rebars of one type but different
			// shapes each get a representative.
			var processedSortModels = new ElementSet();


			foreach (var element in elements)
			{
				var objectTypeID = ElementInfoUtils.GetElementUniqueSpecificId(element);

				if (element is Rebar)
				{
					var rebar = element as Rebar;
					var rebarShape = RebarUtils.GetRebarShape(rebar);

					if (rebarShape != null)
					{
						// A new type ID always adds the element, even when its shape is already
						// recorded.
						if (!objectTypeIDs.Contains(objectTypeID))
						{
							retElements.Add(element);
							objectTypeIDs.Add(objectTypeID);
							if (!processedSortModels.Contains(rebarShape))
							{
								processedSortModels.Insert(rebarShape);
							}
						}
						else
						{
							// Same type ID as an earlier element, so the element is kept only for
							// an unseen shape.
							if (!processedSortModels.Contains(rebarShape))
							{
								retElements.Add(element);
								processedSortModels.Insert(rebarShape);
							}
						}

					}
					else
					{
						if (!objectTypeIDs.Contains(objectTypeID))
						{
							retElements.Add(element);
							objectTypeIDs.Add(objectTypeID);
						}
					}
				}
				else
				{
					if (!objectTypeIDs.Contains(objectTypeID))
					{
						retElements.Add(element);
						objectTypeIDs.Add(objectTypeID);
					}
				}
			}

			return retElements;
		}
		/// <summary>
		/// Output order is the configured built-in parameters, then scanned instance and type
		/// parameters, then the room parameters. AddRangeIfNotContains and AddIfNotContains keep
		/// the first copy of each one. With an empty list the loop never runs, so nothing here sets
		/// Exists and no room parameters are added.
		/// </summary>
		public static SMParameters CollectParameters(SMConfig config, List<Element> elements)
		{
			var prefixInstance = Localization.GetString("SortMark_ParameterPrefix_Instance", "Instance");
			var prefixType = Localization.GetString("SortMark_ParameterPrefix_Type", "Type");
			var prefixFamily = Localization.GetString("SortMark_ParameterPrefix_Family", "Family");
			var prefixHost = Localization.GetString("SortMark_ParameterPrefix_Host", "Host");
			var prefixSpace = Localization.GetString("SortMark_ParameterPrefix_Space", "Space");

			// Scanning representatives only keeps the parameter scan proportional to the number of
			// types, not the number of elements.
			var uniqueObjectTypes = GetElementsWithUniqueObjectTypes(elements);


			var buildInParams = config.GetBuildInParameters();
			var resultParameters = new SMParameters();

			resultParameters.Add(config.PredefinedParameters.ParameterSortMark);

			var allParameters = new SMParameters();
			// These are the same objects that CollectCheckPredefinedParams flags below, so adding
			// them before the check still lets their Exists flag decide at RemoveNotExisting.
			allParameters.AddRangeIfNotContains(buildInParams);

			foreach (var element in uniqueObjectTypes)
			{
				allParameters.AddRangeIfNotContains(CollectElementPublicParameters(config, element, SMParameter.ParameterSource.Instance, prefixInstance, prefixType, prefixFamily, prefixHost, prefixSpace));
				var objectType = ElementInfoUtils.GetObjectTypeAsElement(element);

				if (objectType != null)
				{
					allParameters.AddRangeIfNotContains(CollectElementPublicParameters(config, objectType, SMParameter.ParameterSource.Type, prefixInstance, prefixType, prefixFamily, prefixHost, prefixSpace));
				}

				// Only raises Exists to true and never clears it, so one element that has a
				// built-in parameter is enough to keep it.
				CollectCheckPredefinedParams(element, buildInParams, prefixInstance, prefixType, prefixFamily, prefixHost, prefixSpace);

				// Flags the configured sort mark parameter and sets its default display name in
				// place on the config object.
				CollectCheckPredefinedParams(element, resultParameters, prefixInstance, prefixType, prefixFamily, prefixHost, prefixSpace);

				{
					// Room parameters are marked as existing for every element without any check,
					// so they are offered whenever at least one element is given.
					config.PredefinedParameters.ParameterRoomNumber.Exists = true;
					allParameters.AddIfNotContains(config.PredefinedParameters.ParameterRoomNumber);

					config.PredefinedParameters.ParameterRoomName.Exists = true;
					allParameters.AddIfNotContains(config.PredefinedParameters.ParameterRoomName);

					config.PredefinedParameters.ParameterRoomId.Exists = true;
					allParameters.AddIfNotContains(config.PredefinedParameters.ParameterRoomId);
				}
			}



			// Runs once after all representatives, dropping every collected parameter whose Exists
			// flag is still false.
			allParameters.RemoveNotExisting();

			return allParameters;
		}
		/// <summary>
		/// Turns each readable parameter of the element into an SMParameter tagged with the given
		/// source and already marked as existing. With a type prefix of "Type" and a parameter
		/// named "Width", the display name becomes "Type: Width".
		/// </summary>
		private static SMParameters CollectElementPublicParameters(SMConfig config, Element element,
			SMParameter.ParameterSource source, string prefixInstance, string prefixType, string prefixFamily, string prefixHost, string prefixSpace)
		{
			var foundParameters = new SMParameters();

			//Parameters
			foreach (Parameter param in element.ParametersSet())
			{
				// Because | binds tighter than &&, the Level name exclusion applies to all four
				// storage types. Parameters whose storage type is none of the four are skipped.
				if (param.StorageType == StorageType.Double | param.StorageType == StorageType.Integer |
					param.StorageType == StorageType.String | param.StorageType == StorageType.ElementId && param.Definition.Name != "Level")
				{
					var newParam = new SMParameter
					{
						Type = SMParameter.ParameterType.Parameter,
						InternalName = param.Definition.Name,
						Source = source
					};

					switch (newParam.Source)
					{
						case SMParameter.ParameterSource.Instance:
							newParam.DisplayName = prefixInstance + ": " + param.Definition.Name;
							break;

						case SMParameter.ParameterSource.Type:
							newParam.DisplayName = prefixType + ": " + param.Definition.Name;
							break;

						case SMParameter.ParameterSource.Family:
							newParam.DisplayName = prefixFamily + ": " + param.Definition.Name;
							break;

						case SMParameter.ParameterSource.Host:
							// Host and HostType produce the same display text, so the two can only
							// be told apart by Source.
							newParam.DisplayName = prefixInstance + ": " + prefixHost + " - " + param.Definition.Name;
							break;
						case SMParameter.ParameterSource.HostType:
							newParam.DisplayName = prefixInstance + ": " + prefixHost + " - " + param.Definition.Name;
							break;
						case SMParameter.ParameterSource.Room:
							newParam.DisplayName = prefixInstance + ": " + prefixSpace + " - " + param.Definition.Name;
							break;
					}

					// The Revit storage type is cast by numeric value into the plugin's own
					// storage type enum.
					newParam.StorageType = (SMParameter.ParameterStorageType)param.StorageType;
					// Element ID parameters are shown as text, matching the reader, which turns an
					// ID with string display type into the referenced element's name.
					newParam.DisplayType = (param.StorageType == StorageType.ElementId) ? SMParameter.ParameterStorageType.String : (SMParameter.ParameterStorageType)param.StorageType;
					newParam.Exists = true;
					foundParameters.Add(newParam);
				}
			}
			return foundParameters;
		}

		/// <summary>
		/// Resolves the element that each parameter's Source points to and looks the parameter up
		/// on it. When the parameter is found with the expected storage type, it is marked as
		/// existing in place and, if UseDefaultName is set, given a prefixed display name.
		/// </summary>
		private static void CollectCheckPredefinedParams(Element element, SMParameters parametersToCheck,
			string prefixInstance, string prefixType, string prefixFamily, string prefixHost, string prefixSpace)
		{
			foreach (var buildInParameter in parametersToCheck)
			{
				Element paramElement = null;
				switch (buildInParameter.Source)
				{
					case SMParameter.ParameterSource.Instance:
						paramElement = element;
						break;

					case SMParameter.ParameterSource.Type:
						paramElement = ElementInfoUtils.GetObjectTypeAsElement(element);
						break;

					case SMParameter.ParameterSource.Family:
						if (element is FamilyInstance)
						{
							var fi = element as FamilyInstance;
							if (fi.Symbol != null) paramElement = fi.Symbol.Family;
						}
						break;

					case SMParameter.ParameterSource.Host:
						var hostData = ElementInfoCS.GetHostData(element);
						paramElement = hostData.HostElement;
						break;

					case SMParameter.ParameterSource.HostType:
						var hostData2 = ElementInfoCS.GetHostData(element);
						if (hostData2.HostElement != null)
						{
							paramElement = ElementInfoUtils.GetObjectTypeAsElement(hostData2.HostElement);
						}

						break;
					case SMParameter.ParameterSource.Room:
						var elmData = new ElementInfoCS(element, true);

						paramElement = elmData.Space;
						break;
				}

				if (paramElement != null)
				{
					Parameter param = null;
					switch (buildInParameter.Type)
					{
						case SMParameter.ParameterType.Parameter:
							param = paramElement.GetParameter(buildInParameter.InternalName);
							break;

						case SMParameter.ParameterType.BuiltInParameter:
							// InternalName must be the exact name of a BuiltInParameter member,
							// otherwise Enum.Parse throws.
							var bip = (BuiltInParameter)System.Enum.Parse(typeof(BuiltInParameter), buildInParameter.InternalName);
							param = paramElement.GetParameter(bip);
							break;
					}

					// A parameter with the same name but a different storage type does not count
					// as existing.
					if (param != null && param.StorageType == (StorageType)buildInParameter.StorageType)
					{
						switch (buildInParameter.Source)
						{
							case SMParameter.ParameterSource.Instance:
								if (buildInParameter.UseDefaultName)
								{
									buildInParameter.DisplayName = prefixInstance + ": " + param.Definition.Name;
								}

								break;

							case SMParameter.ParameterSource.Type:
								if (buildInParameter.UseDefaultName)
								{
									buildInParameter.DisplayName = prefixType + ": " + param.Definition.Name;
								}

								break;

							case SMParameter.ParameterSource.Family:
								if (buildInParameter.UseDefaultName)
								{
									buildInParameter.DisplayName = prefixFamily + ": " + param.Definition.Name;
								}

								break;

							case SMParameter.ParameterSource.Host:
								if (buildInParameter.UseDefaultName)
								{
									buildInParameter.DisplayName = prefixInstance + ": " + prefixHost + " - " + param.Definition.Name;
								}

								break;
							case SMParameter.ParameterSource.HostType:
								if (buildInParameter.UseDefaultName)
								{
									buildInParameter.DisplayName = prefixInstance + ": " + prefixHost + " - " + param.Definition.Name;
								}

								break;
							case SMParameter.ParameterSource.Room:
								if (buildInParameter.UseDefaultName)
								{
									buildInParameter.DisplayName = prefixInstance + ": " + prefixSpace + " - " + param.Definition.Name;
								}
								break;
						}

						buildInParameter.Exists = true;
					}

				}

			}

		}


	}
}
