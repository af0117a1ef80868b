/*
 * Reads the value that a sort parameter has for one element and returns it as a plain object for
 * sorting or marking. The parameter's Source selects which element is read: the element itself,
 * its type, family, host, host type or space. Ordinary parameters are read by name or built-in ID
 * and turned into integers, rounded display-unit doubles, strings or referenced element names.
 * Configurable integer parameters are turned into marks from the config's enums. Predefined
 * parameters compute coordinates, level data, model-line marks and room or space data from the
 * element itself.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using FenveRex.Extentions.Common.Controls.SortMark.Config;
using FenveRex.UnitUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using NordeMex.Utilities;

namespace FenveRex.Extentions.Common.Controls.SortMark.Controllers
{
	public class SMParameterReader
	{
		/// <summary>
		/// Only used to pick the sort curves the first time a model-lines value is requested.
		/// </summary>
		List<Element> _elements;

		public SMParameterReader(List<Element> elements)
		{
			_elements = elements;
		}

		/// <summary>
		/// Maps a missing value (null) to DBNull.Value, the ADO.NET marker for an empty field.
		/// SMParameterWriter checks for the same marker.
		/// </summary>
		public object GetParameterValueAsDBValue(Element element, SMParameter param, SMConfig config, List<Document> linkedDocuments)
		{
			var value = GetParameterValue(element, param, config, linkedDocuments);
			if (value != null)
			{
				return value;
			}
			else
			{
				return DBNull.Value;
			}

		}
		/// <summary>
		/// Every path that finds no value ends in null, including unknown types, unsupported
		/// storage types and errors swallowed by the catch blocks.
		/// </summary>
		private object GetParameterValue(Element element, SMParameter param, SMConfig config, List<Document> linkedDocuments)
		{
			//Get real element specified by ElementSource
			Element paramElement = null;
			switch (param.Source)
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

			// Also applies to predefined parameters, so their Source must resolve to an element
			// even though most of them read the original element.
			if (paramElement == null) return null;

			//Get required parameter by InternalName and StorageType
			if (config.IsConfigurableParameter(param))
			{
				// A PredefinedParameter that is configurable falls out of this switch and yields
				// null.
				switch (param.Type)
				{
					case SMParameter.ParameterType.Parameter:
					case SMParameter.ParameterType.BuiltInParameter:
						Parameter parameter = null;
						switch (param.Type)
						{
							case SMParameter.ParameterType.Parameter:
								parameter = paramElement.GetParameter(param.InternalName);
								break;

							case SMParameter.ParameterType.BuiltInParameter:
								var bip = (BuiltInParameter)System.Enum.Parse(typeof(BuiltInParameter), param.InternalName);
								parameter = paramElement.GetParameter(bip);
								break;
						}

						if (parameter == null) return null;

						// Only integer storage is supported for configurable parameters. The
						// stored integer selects an entry in the Marks of the enum registered
						// under the parameter's ID.
						int paramValueComboIndex = 0;
						switch (param.StorageType)
						{
							case SMParameter.ParameterStorageType.Integer:
								paramValueComboIndex = parameter.AsInteger();
								break;
							default:
								return null;
						}

						var smEnum = config.Enums[param.ID()];
						return smEnum.Marks[Convert.ToInt32(paramValueComboIndex)];
				}
			}
			else
			{
				switch (param.Type)
				{
					case SMParameter.ParameterType.Parameter:
					case SMParameter.ParameterType.BuiltInParameter:
						Parameter parameter = null;
						switch (param.Type)
						{
							case SMParameter.ParameterType.Parameter:
								parameter = paramElement.GetParameter(param.InternalName);
								break;

							case SMParameter.ParameterType.BuiltInParameter:
								var bip = (BuiltInParameter)System.Enum.Parse(typeof(BuiltInParameter), param.InternalName);
								parameter = paramElement.GetParameter(bip);
								break;
						}

						if (parameter == null) return null;

						switch (param.StorageType)
						{
							case SMParameter.ParameterStorageType.Integer:
								return parameter.AsInteger();

							case SMParameter.ParameterStorageType.Double:
								// Converts from Revit internal units to the parameter's display
								// unit and rounds to two decimals.
								return Math.Round(MyUnit.CovertFromAPI(parameter.DisplayUnitType, parameter.AsDouble()), 2);

							case SMParameter.ParameterStorageType.String:
								return parameter.AsString();

							case SMParameter.ParameterStorageType.ElementId:

								// An ElementId with a Double display type breaks out and yields
								// null.
								switch (param.DisplayType)
								{
									case SMParameter.ParameterStorageType.Integer:
										return parameter.AsElementId().IntegerValue;

									case SMParameter.ParameterStorageType.Double:
										//Zatim nepodporujeme;
										break;

									case SMParameter.ParameterStorageType.String:
										// The referenced element is looked up in the original
										// element's document, and an ID that resolves to nothing
										// gives an empty string.
										var elm = CollectorUtils.GetElement(element.Document, parameter.AsElementId());
										if (elm != null)
										{
											return elm.Name;
										}
										else
										{
											return "";
										}
								}

								break;

						}

						break;

					case SMParameter.ParameterType.PredefinedParameter:

						// Coordinates come straight from the location in Revit internal units,
						// rounded to five decimals. The Minus variants negate them so that an
						// ascending sort runs the other way. Example: Z 3.123456 gives 3.12346,
						// while MinusZ gives -3.12346.
						if (param == config.PredefinedParameters.ParameterPositionMinusZ || param == config.PredefinedParameters.ParameterPositionX ||
							param == config.PredefinedParameters.ParameterPositionMinusX || param == config.PredefinedParameters.ParameterPositionY ||
							param == config.PredefinedParameters.ParameterPositionMinusY || param == config.PredefinedParameters.ParameterPositionZ)
						{
							var point = GetElementLocationPoint(element);
							if (point == null) return null;

							if (param == config.PredefinedParameters.ParameterPositionX)
							{
								return Math.Round(point.X, 5);
							}
							else if (param == config.PredefinedParameters.ParameterPositionMinusX)
							{
								return Math.Round(-point.X, 5);
							}
							else if (param == config.PredefinedParameters.ParameterPositionY)
							{
								return Math.Round(point.Y, 5);
							}
							else if (param == config.PredefinedParameters.ParameterPositionMinusY)
							{
								return Math.Round(-point.Y, 5);
							}
							else if (param == config.PredefinedParameters.ParameterPositionZ)
							{
								return Math.Round(point.Z, 5);
							}
							else if (param == config.PredefinedParameters.ParameterPositionMinusZ)
							{
								return Math.Round(-point.Z, 5);
							}
						}
						else if (param == config.PredefinedParameters.ParameterByModelLines)
						{
							var sortCurves = config.SortCurves;
							// Sort curves are picked lazily, once, from the element list given to
							// the constructor.
							if (sortCurves == null) { config.PickSortCurves(_elements); }

							return config.GetPickSortCurvesDataMark(element);
						}
						else if (param == config.PredefinedParameters.ParameterHostLevel)
						{
							// Returns the Level value of the host's info. An element without a
							// host gives null.
							var he = ElementInfoCS.GetHostElement(element);
							if (he != null)
							{
								var elmData = new ElementInfoCS(he, true);
								return elmData.Level;
							}
						}
						else if (param == config.PredefinedParameters.ParameterLevelName)
						{
							try
							{
								return LevelUtils.GetLevelName(element);
							}

							catch (Exception ex)
							{

							}
						}
						else if (param == config.PredefinedParameters.ParameterLevelNumber)
						{
							try
							{
								var value = LevelUtils.GetLevelName(element);
								if (value != null)
								{
									var retDataStr = "";
									var digitFinded = false;
									// Scans the level name from its end, collecting digits and
									// minus signs, and stops at the first other character after a
									// digit. "Level 02" gives "02" and so 2. "Floor -1" gives -1.
									// "Level 2-3" gives "2-3", which fails to parse, and a name
									// without digits gives an empty string, so both end as null.
									for (var i = value.Length - 1; i >= 0; i--)
									{
										var chr = value[i];
										if (Char.IsNumber(chr) | chr == '-')
										{
											retDataStr = chr + retDataStr;
											digitFinded = true;
										}
										else
										{
											if (digitFinded == true) break;
										}
									}
									var retDataInt = 0;
									if (int.TryParse(retDataStr, out retDataInt))
									{
										return retDataInt;
									}
								}
								else
								{
									return null;
								}
							}

							catch (Exception ex)
							{

							}
						}
						else if (param == config.PredefinedParameters.ParameterElementUniqueId)
						{
							try
							{
								return element.UniqueId;
							}

							catch (Exception ex)
							{

							}
						}
						else if (param == config.PredefinedParameters.ParameterLevelElevation)
						{
							try
							{
								var lev = LevelUtils.GetLevel(element);
								if (lev != null)
								{
									return Math.Round(MyUnit.CovertFromAPI(lev.Document, UnitType.UT_Length, lev.Elevation), 2);
								}
							}

							catch (Exception ex)
							{

							}
						}

						else if (param == config.PredefinedParameters.ParameterRoomName ||
							param == config.PredefinedParameters.ParameterRoomNumber ||
							param == config.PredefinedParameters.ParameterRoomId)
						{
							try
							{
								// Each later check below overrides the space found by an earlier
								// one.
								Space spaceAtPoint = null;
								if (element is Autodesk.Revit.DB.Mechanical.Space)
								{
									spaceAtPoint = element as Autodesk.Revit.DB.Mechanical.Space;
								}

								if (element is FamilyInstance)
								{
									var fi = element as FamilyInstance;
									// Failures while reading the instance's space are swallowed,
									// so the room search below still runs.
									try
									{
										if (fi.Space != null)
										{
											spaceAtPoint = fi.Space;
										}
									}
									catch (Exception ex)
									{

									}
								}

								if (element is Area && element.Location is LocationPoint)
								{
									var phase = PhaseUtils.GetPhase(element);
									if (phase != null)
									{
										// The phase is passed when the element has one.
										spaceAtPoint = element.Document.GetSpaceAtPoint(((LocationPoint)element.Location).Point, phase);
									}
									else
									{
										spaceAtPoint = element.Document.GetSpaceAtPoint(((LocationPoint)element.Location).Point);
									}
							}

								// A room found through the element or the linked documents takes
								// precedence over any space.
								var roomAtPoint = ElementInfoCS.GetRoom(element, linkedDocuments);
								if (roomAtPoint == null && spaceAtPoint != null)
								{
									if (spaceAtPoint.Room != null)
									{
										roomAtPoint = spaceAtPoint.Room;
									}
									else
									{
										// The space has no room, so number and name come from the
										// space's own associated-room parameters. A room ID
										// request gets no value here.
										if (param == config.PredefinedParameters.ParameterRoomNumber)
										{
											var spNumberParam = spaceAtPoint.GetParameter(BuiltInParameter.SPACE_ASSOC_ROOM_NUMBER);
											if (spNumberParam != null) return spNumberParam.AsString();
										}
										else if (param == config.PredefinedParameters.ParameterRoomName)
										{
											var spNameParam = spaceAtPoint.GetParameter(BuiltInParameter.SPACE_ASSOC_ROOM_NAME);
											if (spNameParam != null) return spNameParam.AsString();
										}
									}
								}


								if (roomAtPoint != null)
								{
									if (param == config.PredefinedParameters.ParameterRoomId)
									{
										// The room ID is returned as text, not as a number.
										return roomAtPoint.Id.IntegerValue.ToString();
									}
									else if (param == config.PredefinedParameters.ParameterRoomNumber)
									{
										var spNumberParam = roomAtPoint.GetParameter(BuiltInParameter.ROOM_NUMBER);
										if (spNumberParam != null) return spNumberParam.AsString();
									}
									else if (param == config.PredefinedParameters.ParameterRoomName)
									{
										var spNameParam = roomAtPoint.GetParameter(BuiltInParameter.ROOM_NAME);
										if (spNameParam != null) return spNameParam.AsString();
									}
								}
							}
							catch (Exception ex)
							{

							}
						}

						break;
				}
			}

			return null;

			//No result value found
		}
		/// <summary>
		/// Gives the point of a point-based element or end 0 of a curve-based one. Any other
		/// location, or none, gives null.
		/// </summary>
		private static XYZ GetElementLocationPoint(Element element)
		{
			XYZ point = null;

			if (element.Location != null)
			{
				if (element.Location is LocationPoint)
				{
					var locationPoint = (LocationPoint)element.Location;
					point = locationPoint.Point;
				}
				else if (element.Location is LocationCurve)
				{
					var locationCurve = (LocationCurve)element.Location;
					var curve = locationCurve.Curve;
					point = CurveUtils.GetEndPoint(curve, 0);
				}
			}

			return point;
		}
	}
}
