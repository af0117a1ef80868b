/*
 * Picks, for each related element, a type from the same family as the given radiator type and
 * returns the picks as InserRadiatorData records. Related elements are grouped by the room number
 * of the spatial element they belong to. For each room, the heating load, less the power of found
 * radiators marked to be included in the power calculation, is split among the remaining elements
 * in proportion to their widths. Candidate types are tried in ascending order of the value read
 * through Power_ParameterName, optionally narrowed by widths parsed from type names, and the first
 * type for which FindRecalculatedPower returns true is kept. An exception for one element skips
 * that element; any other exception yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using FenveRex.UnitUtilities;

namespace FenveRex.Extentions.Calculate.Heating
{
	public partial class RadiatorParameters
	{
		/// <summary>
		/// Найти данные на устанавливаемый радиатр
		/// </summary>
		public List<InserRadiatorData> GetData(FamilySymbol familySymbol, List<Element> relatedElements, bool filterByWidth75 = false, bool filterByWidth100 = false)
		{
			// Filled per element as types are chosen, and returned only if the whole run
			// completes, since the outer catch returns a new empty list instead.
			List<InserRadiatorData> result = new List<InserRadiatorData>();
			try
			{
				// When true, the room load is split by width share (dA/(d1+d2)); otherwise it is
				// split equally by count.
				bool executeByWidth = true;

				// Найти все радиаторы в семействе
				Family family = null;
				// Without a family there are no sibling types to choose from, so an empty list is
				// returned.
				if (familySymbol.Family != null)
				{
					family = familySymbol.Family;
				}
				if (family == null)
				{
					return result;
				}
				// Every type of the family, including the given one, is a candidate. The sort
				// below orders them by delta, the read value minus Temperature_70. Subtracting a
				// constant keeps the order of the read values, so values 900, 500 and 700 are
				// tried as 500, 700, 900.
				List<FamilySymbol> allRadiatorFamilySymbols = new List<FamilySymbol>();
				foreach (FamilySymbol fs in family.Symbols)
				{
					allRadiatorFamilySymbols.Add(fs);
				}

				// Данные для расчета мощности в семействе радиаторов
				List<RadiatorSymbolInfo> radiatorSymbolsPowerData = allRadiatorFamilySymbols
					.Select(f => new
					{
						symbol = f,
						temperature = ElementInfoUtils.GetObjectTypeAsElement(f, null).GetParameterValueAsDoubleNotNullable(Power_ParameterName),
					})
					.Select(f => new
					{
						f,
						delta = (f.temperature - MyLoadTemperature.Temperature_70),
					})
					.Select(f => new
					{
						f,
						radiatorSymbolInfo = new RadiatorSymbolInfo(f.f.symbol, f.f.temperature),
					})
					.OrderBy(f => f.f.delta)
					.Select(f => f.radiatorSymbolInfo)
					.ToList();

				// Номера помещений связанных элементов
				IEnumerable<string> rooms_WithLevelAndPhase = relatedElements
					.Select(f => new
					{
						element = f,
						elementInfo = new ElementInfoCS(f, true),
					})
					.Select(f => new
					{
						f,
						spatialElement = ElementInfoCS.GetSpatialElement(f.elementInfo, true),
					})
					.Select(f => new
					{
						f,
						roomNumber2 = f.spatialElement != null
							? f.spatialElement.GetParameterValueAsStringNotNullable(MyRoomInfoUtils.GetRoomNumber_ParameterName())
							: "",
					})
					.Where(f => f.roomNumber2 != "")
					.Select(f => f.roomNumber2)
					.Distinct();

				// Список пространств в проекте
				FilteredElementCollector allSpaces_Collector = new FilteredElementCollector(familySymbol.Document);
				// Only Space instances are kept from the spatial elements of the given type's
				// document. This list is handed to GetData_LoadAndTemperature to look up room
				// loads.
				List<Element> allSpaces_Collectr =
					allSpaces_Collector
					.OfClass(typeof(SpatialElement))
					.WhereElementIsNotElementType().ToList();

				// Собрать все пространства
				List<Space> allSpaces_WithLevelAndPhase = new List<Space>();
				foreach (Element element in allSpaces_Collectr)
				{
					Space space = element as Space;
					if (space != null)
					{
						allSpaces_WithLevelAndPhase.Add(space);
					}
				}

				// The room-number query is deferred and is evaluated here. It yields each distinct
				// non-empty room number once, so elements without a spatial element never form a
				// group.
				foreach (string roomNumber1 in rooms_WithLevelAndPhase)
				{
					// Rebuilds the list of related elements in this room. It is materialised with
					// ToList because entries are later removed by index.
					var roomNumber_A =
					relatedElements
					.Select(f => new
					{
						element = f,
						elementInfo = new ElementInfoCS(f, true),
					})
					.Select(f => new
					{
						f,
						spatialElement = ElementInfoCS.GetSpatialElement(f.elementInfo, true),
					})
					.Select(f => new
					{
						f,
						roomNumber = f.spatialElement != null
							? f.spatialElement.GetParameterValueAsStringNotNullable(MyRoomInfoUtils.GetRoomNumber_ParameterName())
							: "",
					})
					.Where(f => f.roomNumber == roomNumber1)
					.Select(f => new
					{
						f.roomNumber,
						f.f.f.element,
						f.f.f.elementInfo,
					})
					.ToList();

					// An empty group is skipped, and the first element's spatial element stands
					// for the whole room.
					int count = roomNumber_A.Count();
					if (count > 0)
					{
						SpatialElement spatialElement = NordeMex.ElementExtentions.ElementInfoCS.GetSpatialElement(roomNumber_A[0].elementInfo, true);
						if (spatialElement != null)
						{
							// Every element of the room is passed by reference to
							// GetAdditionalHeatingElements, which returns the radiators found for
							// the room. CheckBehavior is then called with the family before the
							// actions of those radiators are read.
							List<ElementInfoCS> allRadiatorElements = new List<ElementInfoCS>();
							foreach (var column_WithLevelAndPhase in roomNumber_A)
							{
								allRadiatorElements.Add(column_WithLevelAndPhase.elementInfo);
							}

							// Sum of the recalculated power of radiators included in the power
							// calculation. It is subtracted from the room load for every remaining
							// element.
							Double totalPower_IncluedeInPowerCalculation = 0;

							FoundRadiatorsData radiatorsData =
								GetAdditionalHeatingElements(spatialElement, ref allRadiatorElements, false);

							if (radiatorsData != null)
							{
								radiatorsData.CheckBehavior(family);
							}

							// "Радиаторы с поведением -Включить в расчет мощности-"
							if (radiatorsData != null)
							{
								List<FoundRadiator> foundRadiators = radiatorsData.GetIncludeInPowerCalculation();
								if (foundRadiators != null)
								{
									foreach (FoundRadiator foundRadiator in foundRadiators)
									{
										ElementInfoCS foundRadiator_ElementInfoCS = foundRadiator.Radiator;
										FamilyInstance foundRadiator_FamilyInstance = foundRadiator_ElementInfoCS.Element as FamilyInstance;
										FamilySymbol newSymbolOfFamilyInstance = null;

										double power = 0;

										Double? foundRadiator_RadiatorPower = 0;

										Double? foundRadiator_Temperature = ElementInfoUtils.GetObjectTypeAsElement(foundRadiator_ElementInfoCS.Element, null).GetParameterValueAsDoubleNotNullable(Power_ParameterName);
										Double? roomHeatingLoad = null;
										double roomCurrentHeatingLoad = 0;
										// The room load is looked up through the first element of
										// the room, so every found radiator uses the same
										// roomCurrentHeatingLoad.
										GetData_LoadAndTemperature(allSpaces_WithLevelAndPhase, roomNumber_A[0].elementInfo, ref roomHeatingLoad, ref roomCurrentHeatingLoad);

										FindRecalculatedPower(
											foundRadiator_FamilyInstance.Symbol,
											ref newSymbolOfFamilyInstance,
											roomCurrentHeatingLoad,
											foundRadiator_Temperature,
											ref foundRadiator_RadiatorPower,
											ref power);

										// Only the power written back by FindRecalculatedPower
										// adds to the total; a null value adds nothing.
										if (foundRadiator_RadiatorPower != null)
										{
											totalPower_IncluedeInPowerCalculation += (double)foundRadiator_RadiatorPower;
										}
									}
								}

								// Collects indices of elements whose UniqueId matches the
								// WindowsUid of a radiator included in the power calculation.
								// Those elements get no new radiator because their power is
								// already counted.
								List<int> rangeIndex = new List<int>();
								// 1. Удалить радиаторы, "Включить в расчет мощностей"
								foreach (FoundRadiator ituem in radiatorsData.Radiators)
								{
									for (int i = 0; i < roomNumber_A.Count; i += 1)
									{
										if (roomNumber_A[i].elementInfo.Element.UniqueId == ituem.WindowsUid)
										{
											if (ituem.Action == RadiatorAction.IncludeInPowerCalculation)
											{
												// Из списка поиска - Этот радиатор надо исключить. Добавить в сторону
												rangeIndex.Add(i);
											}
										}
									}
									count = roomNumber_A.Count();
								}

								// Distinct drops duplicate indices, and descending order removes
								// from the end first, so earlier removals do not shift indices
								// still to be removed. For example, removing 3 then 1 from five
								// items leaves items 0, 2 and 4.
								foreach (int index in rangeIndex.Distinct().OrderByDescending(n => n))
								{
									roomNumber_A.RemoveAt(index);
								}
							}

							// После удаления
							Double radiatorWidthSumm = 0;
							int trueCount = -1;
							List<WidthDtata> widthDtata = new List<WidthDtata>();
							// Each remaining element gets its width divided by the total width.
							// Widths 1.0 and 3.0 give factors 0.25 and 0.75, which sum to 1, so
							// the shared load is fully distributed.
							if (executeByWidth)
							{
								foreach (var item in roomNumber_A)
								{
									trueCount += 1;
									double width = 0;
									double height = 0;
									BeamUtils.GetWidthAndHeight(item.element as FamilyInstance, ref width, ref height);
									radiatorWidthSumm += width;
									widthDtata.Add(new WidthDtata(trueCount, width));
								}

								foreach (WidthDtata item in widthDtata)
								{
									item.WidthFactor = item.Width / radiatorWidthSumm;
								}
							}

							// Подобрать радиатор для каждого элемента
							trueCount = -1;

							// trueCount is advanced before any continue, so it always indexes the
							// widthDtata entry built for the same element in the same order.
							foreach (var item in roomNumber_A)
							{
								// An exception for one element skips only that element; the others
								// in the room are still processed.
								try
								{
									double roomCurrentHeatingLoad = 0;

									trueCount += 1;

									Double? radiatorLoad = null;
									Double? roomHeatingLoad = null;
									Double? roomLoad = null;

									// roomLoad stays null unless the room's heating load exceeds
									// 0.001 in magnitude.
									GetData_LoadAndTemperature(allSpaces_WithLevelAndPhase, item.elementInfo, ref roomHeatingLoad, ref roomCurrentHeatingLoad);
									if (roomHeatingLoad != null)
									{
										double load = (double)roomHeatingLoad;
										if (Math.Abs(load) > 0.001)
										{
											roomLoad = (double)roomHeatingLoad;
										}
									}

									// Не вносить в модель радиаторы когда эти помещения
									// проекта не содержат требуемых данных.
									if (!this.JustPower)
									{
										// Unless JustPower is set, a room whose current heating
										// load is below 1 is skipped.
										if (roomCurrentHeatingLoad < 1)
										{
											continue;
										}
									}
									if (roomLoad == null)
									{
										continue;
									}
									// Rooms with a load below 101 W, converted to API units, get
									// no radiator.
									if (roomLoad <
										MyUnit.CovertToAPI(101, DisplayUnitType.DUT_WATTS))
									{
										continue;
									}

									// Example: a room load of 1500 with 300 already covered leaves
									// 1200; at a width factor of 0.25, this element is asked for
									// 300.
									radiatorLoad = roomLoad - totalPower_IncluedeInPowerCalculation;
									if (!executeByWidth)
									{
										radiatorLoad = ((double)radiatorLoad) / count;
									}
									else
									{
										// dA/(d1+d2)
										radiatorLoad = ((double)radiatorLoad) * widthDtata[trueCount].WidthFactor;
									}

									if (radiatorLoad == null)
									{
										continue;
									}

									Double? radiatorPower = null;
									FamilySymbol foundSymbol = null;
									double dT = -1;

									if (filterByWidth75)
									{
										Func<RadiatorSymbolInfo, bool> widerThanOpening = null;
										double ww = 0;
										double height = 0;
										BeamUtils.GetWidthAndHeight(item.elementInfo.Element as FamilyInstance, ref ww, ref height);
										// The radiator must be wider than this fraction of the
										// opening width; type width is read by converting the
										// type name to internal units.
										double minValue = ww * MinimalRadiatorWidthPercent;

										// Candidates are ordered by symbolPower and then by the
										// width parsed from the type name, and then filtered by
										// minValue, so the lowest-power type that is wide enough
										// is tried first.
										List<RadiatorSymbolInfo> radiatorSymbols =
												radiatorSymbolsPowerData
												.Select(f => new
												{
													f,
													width = MyUnit.CovertToRevit(f.symbol.Name),
												})
												.Select(f => new
												{
													f,
													power = (double)f.f.symbolPower,
												})
												.OrderBy(f => f.power)
												.ThenBy(p => p.f.width)
												.Where(p => minValue < p.f.width)
												.Select(f => f.f.f)
												.ToList();

										List<RadiatorSymbolInfo> newradiatorSymbols = radiatorSymbols;
										// filterByWidth100 further requires the type to be wider
										// than the opening itself, and it only takes effect
										// together with filterByWidth75. OrderBy is stable, so
										// types of equal power keep their width order.
										if (filterByWidth100)
										{
											if (widerThanOpening == null)
											{
												widerThanOpening = p => (ww < MyUnit.CovertToRevit(p.symbol.Name));
											}
											newradiatorSymbols = radiatorSymbols.Where(widerThanOpening)
												.OrderBy(p => (double)p.symbolPower)
												.ToList();
										}
										// Find Good radiator
										foreach (RadiatorSymbolInfo radiatorSymbol in newradiatorSymbols)
										{
											// The first type for which FindRecalculatedPower
											// returns true is kept; radiatorPower, foundSymbol and
											// dT hold its result.
											if (FindRecalculatedPower(
												radiatorSymbol.symbol,
												ref foundSymbol,
												roomCurrentHeatingLoad,
												radiatorLoad,
												ref radiatorPower,
												ref dT) ==
												true)
											{
												break;
											}
										}
									}
									else
									{
										// Find Good radiator
										foreach (RadiatorSymbolInfo radiatorSymbol in radiatorSymbolsPowerData)
										{
											// Without width filters, types are tried in the order
											// built at the start of the method.
											if (FindRecalculatedPower(
												radiatorSymbol.symbol,
												ref foundSymbol,
												roomCurrentHeatingLoad,
												radiatorLoad,
												ref radiatorPower,
												ref dT) ==
												true)
											{
												break;
											}
										}
									}

									// An element for which no type left both a power and a symbol
									// gets no entry in the result.
									if (radiatorPower == null)
									{
										continue;
									}

									if (foundSymbol == null)
									{
										continue;
									}

									// Each entry carries the element, the chosen type, the dT and
									// power written back by FindRecalculatedPower, and the room's
									// found radiator data.
									result.Add(
										new InserRadiatorData(
											item.element,
											foundSymbol,
											dT,
											(double)radiatorPower,
											radiatorsData,
											true));
								}
								catch (Exception)
								{
								}
							}
						}
					}
				}

				return result;
			}
			catch (Exception)
			{
			}

			// Reached only when an exception escapes the outer try; any entries already collected
			// are discarded.
			return new List<InserRadiatorData>();
		}
	}
}
