/*
 * Works out, for each room that holds at least one of the given radiators, which radiator family
 * type to put in place of each replaceable radiator so the room's heat load is covered. Radiators
 * are grouped by room number, and the room's windows and heating elements come from
 * GetAdditionalHeatingElements. Power already supplied by radiators marked for inclusion is
 * subtracted from the room load. The remaining load is split between the replaceable radiators by
 * width share, and each radiator gets the lowest-power fitting type that FindRecalculatedPower
 * accepts. Results come back as InserRadiatorData, one per radiator that yields a type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Utilities;

using FenveRex.ExcelReader;
using FenveRex.UnitUtilities;

using Tallenex.Gui;
using Tallenex.Products;

namespace FenveRex.Extentions.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        /// <summary>
        /// Returns one InserRadiatorData per replaceable radiator that found a type; the two flags
        /// give the starting width filters for every room, and a room may switch them off. Any
        /// exception outside the per-radiator loop logs and returns an empty list.
        /// </summary>
        public List<InserRadiatorData> GetData4Update(List<FamilyInstance> allRadiators, bool filterByWidth75_4All = false, bool filterByWidth100_4All = false)
        {
            var ret = new List<InserRadiatorData>();
            
            try
            {
                // Set to true and never changed here, so the load-divided-by-count branch further
                // down is not taken.
                var useWidthFactor = true;
                //Find all rooms in wich is mounter some radiator
                var roomNumbers = allRadiators.Select(p => new ElementInfoCS(p, true))
                    .Select(p => new
                    {
                        room = ElementInfoCS.GetSpatialElement(p, false),
                        radiator = p,
                    })
                    .Where(p => p.room != null)
                    .Select(p => p.room.GetRoomNumber())
                    .Distinct();

                // Collects every SpatialElement instance, and the loop below keeps only the MEP
                // Spaces; that list is what GetData_LoadAndTemperature searches for load and
                // temperature.
                var collector = new FilteredElementCollector(_document);
                var allRooms = collector.OfClass(typeof(SpatialElement)).WhereElementIsNotElementType().ToList();
                var spaces = new List<Space>();
                foreach (Autodesk.Revit.DB.Element item in collector)
                {
                    var space = item as Autodesk.Revit.DB.Mechanical.Space;
                    if (space != null)
                    {
                        spaces.Add(space);
                    }
                }

                // Room numbers are distinct, so each room is handled once, and radiators with no
                // spatial element are never part of any group.
                foreach (var roomNumber1 in roomNumbers)
                {                    
                    // Copied for each room because a room with no windows turns these flags off
                    // for itself only.
                    var filterByWidth75 = filterByWidth75_4All;
                    var filterByWidth100 = filterByWidth100_4All;
                    var includeChangeType = true;
                    // Radiators are matched by room number only, so every radiator whose room
                    // reports this number joins the group.
                    var elementInfos = (from radiator in allRadiators
                                        let elementInfo = new ElementInfoCS(radiator, true)
                                        let room = ElementInfoCS.GetSpatialElement(elementInfo, false)
                                        let roomNumber = room != null ? room.GetRoomNumber() : null
                                        where roomNumber == roomNumber1
                                        select new
                                        {
                                            roomNumber,
                                            radiator,
                                            elementInfo,
                                        })
                                        .ToList();

                    if(elementInfos.Count == 0)
                    {
                        continue;
                    }
                    // The first radiator's room stands for the whole group when heating elements
                    // and windows are looked up.
                    var firstElementInfo = elementInfos[0].elementInfo;
                    var firstElementInfoRoom = ElementInfoCS.GetSpatialElement(firstElementInfo, false);
                    if(firstElementInfoRoom == null)
                    {
                        continue;
                    }

                    List<ElementInfoCS> allWindowsElementInfo = null;
                    var sumPower = 0.0;
                    // Fills allWindowsElementInfo through the ref argument and returns the heating
                    // elements found for the room, with their actions; the document is then
                    // regenerated before any parameters are read.
                    var found = GetAdditionalHeatingElements(firstElementInfoRoom, ref allWindowsElementInfo, true);
                    DocumentRefreshUtils.RegenerateDocument(_document);
                    // With no windows there is nothing to size by width, so width filtering is
                    // dropped and each radiator is weighted equally further down.
                    if(allWindowsElementInfo.Count == 0)
                    {
                        filterByWidth75 = false;
                        filterByWidth100 = false;
                        includeChangeType = false;
                        
                        foreach (var foundRadiator in found.Radiators)
                        {
                            // Only radiators whose size-lock parameter is false are marked for a
                            // type change and tagged with their own UniqueId as RadiatorUid;
                            // locked ones keep their current action.
                            var sizelock = ParameterUtils.GetParameterValueAsBooleanNotNullable(foundRadiator.Radiator.Element, SizeLock_ParameterName);
                            if (sizelock == false)
                            {
                                foundRadiator.Action = RadiatorAction.ChangeType;
                                foundRadiator.RadiatorUid = foundRadiator.Radiator.Element.UniqueId;
                            }
                        }
                    }

                    // A null result leaves the room with no output.
                    var changeType = found.GetChangeTypeCalculation();
                    if (changeType != null)
                    {
                        if(filterByWidth75)
                        {
                            // May replace both the window list and the change-type list, because
                            // both are passed by ref.
                            CorrectWidth75WindowsInRoom(ref allWindowsElementInfo, ref changeType);
                        }
                        if (found != null)
                        { 
                            //vygoolime spotrebu z jiz existujicich radiatoru
                            var includeInPowerList = found.GetIncludeInPowerCalculation();                        
                            if (includeInPowerList != null)
                            {
                                // Works out how much power the radiators marked for inclusion
                                // already give at this room's temperature, so the new radiators
                                // only cover the rest.
                                foreach (var includeInPower in includeInPowerList)
                                {
                                    // Parameters are updated and the document regenerated before
                                    // the type's power is read, so the value is current.
                                    UpdateParameters(includeInPower.Radiator.Element as FamilyInstance);
                                    DocumentRefreshUtils.RegenerateDocument(_document);
                                    var oldLinkedRadiator = includeInPower.Radiator;
                                    var oldLinkedRadiator_Element = oldLinkedRadiator.Element as FamilyInstance;
                                    var power = ParameterUtils.GetParameterValueAsDoubleNotNullable(ElementInfoUtils.GetObjectTypeAsElement(oldLinkedRadiator.Element, null), Power_ParameterName);
                                    FamilySymbol foundedSybol = null;
                                    double foundedHeight = 0;
                                    double? foundPower = 0;
                                    double? load = null;
                                    double temperature = 0;
                                    // Uses the first radiator of the room, so every pass gets the
                                    // same load and temperature; only the temperature matters
                                    // here.
                                    GetData_LoadAndTemperature(spaces, firstElementInfo, ref load, ref temperature);
                                    // Converts the current type's rated power to the room
                                    // temperature; a null result adds nothing to sumPower.
                                    FindRecalculatedPower(oldLinkedRadiator_Element.Symbol, ref foundedSybol, temperature, power, ref foundPower, ref foundedHeight);
                                    if(foundPower != null)
                                    {
                                        sumPower += foundPower.Value;
                                    }
                                }
                            }
                            // Windows already served by an included radiator are dropped, so they
                            // take no share of the remaining load.
                            var remove = new List<int>();
                            foreach (var foundRadiator in found.Radiators)
                            {
                                for (int i = 0; i < allWindowsElementInfo.Count; i++)    
                                {
                                    if (allWindowsElementInfo[i].Element.UniqueId == foundRadiator.WindowsUid && foundRadiator.Action == RadiatorAction.IncludeInPowerCalculation)
                                    {
                                        remove.Add(i);
                                    }
                                }
                            }
                            // Indexes are removed from the highest down so each removal leaves the
                            // lower indexes valid; Distinct stops the same window from being
                            // removed twice.
                            foreach (var item in remove.Distinct().OrderByDescending(p => p))
                            {
                                allWindowsElementInfo.RemoveAt(item);
                            }
                        }
                        var count = allWindowsElementInfo.Count;
                        var sumWidth = 0.0;
                        var index = -1;
                        var widthDatas = new List<WidthDtata>();
                        // Each weight becomes a share of the total: windows 1.2 and 0.8 wide give
                        // factors 0.6 and 0.4.
                        if(useWidthFactor)
                        {
                            if(includeChangeType)
                            {
                                foreach (var item in allWindowsElementInfo)
                                {
                                    index++;
                                    var width = 0.0;
                                    var height = 0.0;
                                    var w = item.Element as FamilyInstance;
                                    BeamUtils.GetWidthAndHeight(w, ref width, ref height);
                                    sumWidth += width;
                                    widthDatas.Add(new WidthDtata(index, width));
                                }
                            }
                            else
                            {
                                // Without windows, each change-type radiator gets weight 1, so
                                // three radiators get a third each.
                                foreach (var item in changeType)
                                {
                                    index++;
                                    var width = 1.0;
                                    sumWidth += width;
                                    widthDatas.Add(new WidthDtata(index, width));
                                }
                            }
                            foreach (var item in widthDatas)
                            {
                                item.WidthFactor = item.Width/sumWidth;
                            }
                        }
                        // Reset so the n-th change-type entry reads the n-th width factor.
                        index = -1;

                        foreach (var radiatorDetal in changeType)
                        {
                            // Any exception for one radiator is swallowed, so that radiator gets
                            // no result and the loop goes on to the next.
                            try
                            {
                                var lib = new RadiatorParameters(this._document);
                                // JustPower is a property of this instance, set again for each
                                // radiator: false for true radiators, otherwise UpdateJustPower.
                                if (lib.IsRadiator(radiatorDetal.Radiator.Element as FamilyInstance))
                                {
                                    JustPower = false;
                                }
                                else
                                {
                                    JustPower = UpdateJustPower;
                                }

                                radiatorDetal.JustPower = JustPower;    

                                var temp = 0.0;
                                // Incremented before any of the skips below, so the index stays
                                // aligned with the position in changeType.
                                index++;
                                double? neededPower = null;
                                double? load = null;
                                double? load1 = null;
                                ElementInfoCS oldLinkedRadiator = null;
                                // Load and temperature are read for the space of the radiator
                                // named by RadiatorUid.
                                oldLinkedRadiator = new ElementInfoCS(CollectorUtils.GetElement(_document, radiatorDetal.RadiatorUid), true);
                                GetData_LoadAndTemperature(spaces, oldLinkedRadiator, ref load1, ref temp);
                                if (load1 != null)
                                {
                                        var number = load1.Value;
                                        // A load within 0.001 of zero counts as no load, and the
                                        // radiator is skipped.
                                        if (Math.Abs(number) > 0.001)
                                        {
                                            load = number;
                                        }
                                }
                                // A real radiator in a room below 1 degree is skipped; power-only
                                // elements go on regardless of temperature.
                                if (JustPower == false & temp < 1)
                                {
                                    continue;
                                }
                                if (load == null)
                                {
                                    continue;
                                }
                                // Loads under 101 W, converted to internal units, are not worth a
                                // radiator.
                                var minimalRadiatorPower = MyUnit.CovertToAPI(101, DisplayUnitType.DUT_WATTS);
                                if (load < minimalRadiatorPower)
                                {
                                    continue;
                                }
                                // The power of the included radiators comes off the room load
                                // before it is split.
                                load = load - sumPower;
                                if (useWidthFactor == false)
                                {
                                    neededPower = load / count;
                                }
                                else
                                {
                                    // A room load of 1500 W, with 300 W already supplied and a
                                    // factor of 0.6, needs (1500 - 300) * 0.6 = 720 W.
                                    neededPower = load * widthDatas[index].WidthFactor;
                                }

                                if (neededPower == null)
                                {
                                    continue;
                                }

                                double? foundPower2 = null;
                                FamilySymbol foundedSybol2 = null;
                                var foundedHeight2 = -1.0;
                                var item = radiatorDetal.Radiator.Element as FamilyInstance;
                                var symbols = new List<FamilySymbol>();
                                // Candidates are every type of the radiator's current family.
                                foreach (FamilySymbol familySymbol in item.Symbol.Family.Symbols)
                                {
                                    symbols.Add(familySymbol);
                                }
                                // Sorted by the Power parameter, missing values read as 0, so the
                                // first type that passes is the weakest that fits.
                                var symbolPowers = symbols.Select(p => new
                                {
                                    symbol=p,
                                    power = ParameterUtils.GetParameterValueAsDoubleNotNullable(p, Power_ParameterName, 0),
                                })
                                .OrderBy(p=>p.power)
                                .Select(p=>new RadiatorSymbolInfo(p.symbol, _document))
                                .ToList();                            
                                if (filterByWidth75)
                                {
                                    var doc = _document;
                                    // The window may sit in a linked model; its document is used
                                    // when the link resolves, and the host document otherwise.
                                    if (!string.IsNullOrEmpty(radiatorDetal.LinkedInstanceUID))
                                    {
                                        var off = DocumentInfo.GetLinkedDocument(LinkedDocumentInformationData, radiatorDetal.LinkedInstanceUID);
                                        if (off != null)
                                        {
                                            if (off.document != null)
                                            {
                                                doc = off.document;
                                            }
                                        }
                                    }
                                    var _widow = CollectorUtils.GetElement(doc, radiatorDetal.WindowsUid);
                                    // When no window comes back, no type is searched, foundPower2
                                    // stays null and the radiator is skipped.
                                    var window = GetWindow(_widow);
                                    if (window != null)
                                    {
                                        double ww = 0;
                                        double h = 0;
                                        FamilyInstance w = null;
                                        w = window as FamilyInstance;

                                        BeamUtils.GetWidthAndHeight(w, ref ww, ref h);
                                        // A type must start at least this fraction of the window
                                        // width to qualify.
                                        var minWidthStartBehindWindow = ww * MinimalRadiatorWidthPercent;

                                        // Types nearest the window width come first, weaker ones
                                        // first on ties, after dropping those narrower than the
                                        // minimum.
                                        var distances = symbolPowers.Select(p => new
                                        {
                                            radiatorSymbolInfo = p,
                                            dist = Math.Abs(p.widthStart.W - ww),
                                        })
                                        .OrderBy(p => p.dist)
                                        .ThenBy(p => p.radiatorSymbolInfo.power)
                                        .Where(p => p.radiatorSymbolInfo.widthStart.W >= minWidthStartBehindWindow)
                                        .Select(p => p.radiatorSymbolInfo)
                                        .ToList()
                                        ;

                                        var dis = distances;
                                        if (filterByWidth100)
                                        {
                                            // The stricter filter keeps only types at least as
                                            // wide as the window and tries them from the lowest
                                            // power.
                                            dis = distances.Where(p => p.widthStart.W >= ww).OrderBy(p => p.power).ToList();
                                        }
                                        foreach (var item2 in dis)
                                        {
                                            // Stops at the first type for which
                                            // FindRecalculatedPower returns true; that call fills
                                            // the symbol, power and height through its ref
                                            // arguments.
                                            var otherBulb = FindRecalculatedPower(item2.symbol, ref foundedSybol2, temp, neededPower, ref foundPower2, ref foundedHeight2);
                                            if (otherBulb)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // With no width filtering, the whole family is tried in
                                    // ascending power order.
                                    foreach (var item3 in symbolPowers)
                                    {
                                        var otherBulb = FindRecalculatedPower(item3.symbol, ref foundedSybol2, temp, neededPower, ref foundPower2, ref foundedHeight2);
                                        if (otherBulb)
                                        {
                                            break;
                                        }
                                    }
                                }

                                // Both a power and a symbol are needed to build a result;
                                // otherwise the radiator is left out.
                                if (foundPower2 == null)
                                {
                                    continue;
                                }

                                if (foundedSybol2 == null)
                                {
                                    continue;
                                }

                                // Keeps the original element so the caller knows which instance to
                                // replace, along with the found elements and whether a type change
                                // applies.
                                var insertRadiatorData = new InserRadiatorData(oldLinkedRadiator.Element, foundedSybol2, foundedHeight2, foundPower2.Value, found, includeChangeType);
                                insertRadiatorData.JustPower = JustPower;
                                ret.Add(insertRadiatorData);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                // Any failure outside the per-radiator loop discards everything collected so far.
                DebugUtils.WriteLine(" GetData(List<FamilyInstance> allRadiators)  ", ex);
                return new List<InserRadiatorData>();
            }
            return ret;
        }
    }
}
