/*
 * Collects a radiator's parameters into a name-to-value table with a per-name agreement flag, then
 * derives a temperature correction factor, calculated power, water flow and pressure drops from
 * those entries and stores them in the same table. Values come from an element's parameters, and
 * its type's when requested, through SetValue, or from several sources through SetValueFromList,
 * which clears the flag when the sources disagree. Typed getters such as GetTs and GetFSL return 0
 * for an entry whose flag is cleared. Recalculate runs the update steps in dependency order, each
 * step reading what the one before stored, and rounds at the end. Private helpers match window
 * centre sub-components to radiators on the same host, compare a type's temperature-corrected
 * power with a required load, gather the radiators of a room, and resolve a room's temperature
 * through its space and zone.
 */
using Tallenex.Mui;
using FenveRex.UnitUtilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using NordeMex.Global;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenveRex.Extentions.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        #region Public default value
        public string Power_ParameterName = "Power";
        /// <summary>
        /// Both design-load amounts are written in watts and converted once, when the object is
        /// built, so they are held in API units like the other power values.
        /// </summary>
        public double DesignHeatingLoad_MinimumReductionThreshold = MyUnit.CovertToAPI(700, DisplayUnitType.DUT_WATTS);
        public double DesignHeatingLoad_ReductionPerRoom = MyUnit.CovertToAPI(60, DisplayUnitType.DUT_WATTS);
        public double MinimalRadiatorWidthPercent = 0.75;
        #endregion
        public string Caption = "";
        /// <summary>
        /// Divisor in UpdatePowerCalculated that scales Length to the unit FSL is given per; with
        /// Length in millimetres, 600 becomes 0.6.
        /// </summary>
        private double helpLength = 1000;
        #region Constructors
        /// <summary>
        /// Every other constructor chains here, so both tables exist before any SetValue call.
        /// </summary>
        public RadiatorParameters()
        {
            values = new Dictionary<string, object>();
            isValueTheSame = new Dictionary<string, bool>();
        }
        public RadiatorParameters(Document document):this()
        {
            this._document = document;
        }
        public RadiatorParameters(Element element)
            : this(element, false)
        {


        }
        
        /// <summary>
        /// Loads every instance parameter through SetValue. With initInstance true it then loads
        /// the type's parameters, so a name present on both keeps the type's value, and it sets the
        /// element fields that RetrieveParameters and UpdateFlow rely on.
        /// </summary>
        public RadiatorParameters(Element element, bool initInstance)
            : this()
        {
            foreach (Parameter parameter in ParameterUtils.ParametersSet(element))
            {
                SetValue(parameter.Definition.Name, ParameterUtils.GetParameterValue(parameter));
            }
            if (initInstance)
            {
                Element elementType = ElementInfoUtils.GetObjectTypeAsElement(element);
                foreach (Parameter parameter in ParameterUtils.ParametersSet(elementType))
                {
                    // A type parameter that fails to read or store is skipped, so one bad value
                    // does not abort the load of the rest.
                    try
                    {
                        SetValue(parameter.Definition.Name, ParameterUtils.GetParameterValue(parameter));
                    }
                    catch
                    {
                    }
                }
                // These fields must be set before RetrieveParameters runs, because it reads them;
                // UpdateFlow later branches on radiatorElement being non-null.
                radiatorElement = element;
                radiatorInstance = element as FamilyInstance;
                this._document = element.Document;
                RetrieveParameters();
            }
        }
        #endregion Constructors
        /// <summary>
        /// Looks up each of the two parameters on the element first and then on its type. The
        /// type's parameter wins when it exists, the element's is kept otherwise, and either may
        /// stay null.
        /// </summary>
        void RetrieveParameters()
        {
            if (radiatorElement != null)
            {
                powerCalculatedP = ParameterUtils.GetParameter(radiatorElement, PowerCalculated_ParameterName);
                if (radiatorInstance != null && radiatorInstance != null && radiatorInstance.Symbol != null)
                {
                    powerCalculatedP = ParameterUtils.GetParameter(radiatorInstance.Symbol, PowerCalculated_ParameterName) ?? powerCalculatedP;
                }
                flowP = ParameterUtils.GetParameter(radiatorElement, Flow_ParameterName);
                if (radiatorInstance != null && radiatorInstance != null && radiatorInstance.Symbol != null)
                {
                    flowP = ParameterUtils.GetParameter(radiatorInstance.Symbol, Flow_ParameterName) ?? flowP;
                }
            }
        }
        /// <summary>
        /// Throws KeyNotFoundException for a name that was never set, as GetValue does;
        /// GetPressureDropB checks ContainsKey first because its entry may be absent.
        /// </summary>
        public bool IsValueTheSame(string parameter)
        {
            return isValueTheSame[parameter];
        }
        public object GetValue(string parameter)
        {
            return values[parameter];
        }

        /// <summary>
        /// Merges one value per source: the first call stores the value with the flag true, and any
        /// later call with an unequal value clears the flag but keeps the first value. Equals is
        /// the boxed object's own, so a boxed 1.0 and a boxed 1 count as different.
        /// </summary>
        public void SetValueFromList(string parameter, object value)
        {
            if (!values.ContainsKey(parameter))
            {
                values.Add(parameter, value);
                isValueTheSame.Add(parameter, true);
            }
            // Значение параметра различно на файле
            if (values[parameter].Equals(value) == false)
            {
                isValueTheSame[parameter] = false;
            }
        }
        
        /// <summary>
        /// Unlike SetValueFromList this always overwrites and sets the flag back to true, so a
        /// value written by an update step counts as agreed even after the sources disagreed.
        /// </summary>
        public void SetValue(string parameter, object value)
        {

            if (!values.ContainsKey(parameter))
            {
                values.Add(parameter, value);
                isValueTheSame.Add(parameter, true);
            }
            values[parameter] = value;
            isValueTheSame[parameter] = true;
        }
        /// <summary>
        /// Temperature-Values is semicolon-separated text whose first, second and third fields are
        /// returned by GetTs, GetTr and GetTroom; for "90;70;20" they give 90, 70 and 20. Parsing
        /// uses the current culture, and a missing field throws IndexOutOfRangeException.
        /// </summary>
        public double GetTs()
        {
            if (IsValueTheSame("Temperature-Values"))
            {
                string t = GetValue("Temperature-Values").ToString();
                string[] v = t.Split(';');
                return Double.Parse(v[0]);
            }
            return 0;
        }
        public double GetTr()
        {
            if (IsValueTheSame("Temperature-Values"))
            {
                string t = GetValue("Temperature-Values").ToString();
                string[] v = t.Split(';');
                return Double.Parse(v[1]);
            }
            return 0;
        }
        public double GetTroom()
        {
            if (IsValueTheSame("Temperature-Values"))
            {
                string t = GetValue("Temperature-Values").ToString();
                string[] v = t.Split(';');
                return Double.Parse(v[2]);
            }
            return 0;
        }
        /// <summary>
        /// Static variant for a raw string: any failure, including a null string or fewer than
        /// three fields, is logged and yields 0.
        /// </summary>
        public static double GetTroom(string temperatureValues)
        {
            try
            {
                string[] v = temperatureValues.Split(';');
                return Double.Parse(v[2]);
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" GetTroom(string temperatureValues)  ", e);
            }
            return 0;
        }

        /// <summary>
        /// Like the other typed getters, this unboxes the stored object straight to double, so an
        /// entry stored as another type throws InvalidCastException.
        /// </summary>
        public double GetFSL()
        {
            if (IsValueTheSame("FSL"))
            {
                // FSL - (Вт/м) удельная теплоотдача прибора при условиях NV50 [Вт/м]
                return (double)GetValue("FSL");
            }
            return 0;
        }
        
        public double GetLength()
        {
            if (IsValueTheSame("Length"))
            {
                // (Вт/) L - длина отопительного прибора [мм]
                return (double)GetValue("Length");
            }
            return 0;
        }
        public double GetPowerCalculated()
        {
            if (IsValueTheSame("Power Calculated"))
            {
                // (кВт) номинальная расчетная производительность прибора при условиях NV50
                return (double)GetValue("Power Calculated");
            }
            return 0;
        }
        /// <summary>
        /// Pressure Drop B is optional: an absent or disputed entry counts as 0 in
        /// UpdatePressureDrop.
        /// </summary>
        public double GetPressureDropB()
        {
            if (values.ContainsKey("Pressure Drop B") && IsValueTheSame("Pressure Drop B"))
            {
                return (double)GetValue("Pressure Drop B");
            }
            return 0;
        }
        /// <summary>
        /// Takes the logarithmic mean of the three temperatures, divides it by Factor FSL and
        /// raises the result to the power n. With 90;70;20 the mean is 20 / ln(70/50) ≈ 59.44; with
        /// Factor FSL 50 and n 1.3 the factor is 1.189^1.3 ≈ 1.25. Factor FSL is not flag-checked
        /// and must be present, or the lookup or cast throws.
        /// </summary>
        public double GetFactorTC()
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("n"))
            {
                // Фактор пересчета на температуру
                double b = Math.Pow((GetTs() - GetTr()) / Math.Log((GetTs() - GetTroom()) / (GetTr() - GetTroom())) / (double)GetValue("Factor FSL"), (double)GetValue("n"));
                return b;
            }
            return 0;
        }

        /// <summary>
        /// Same factor, but the room temperature comes from the argument in API units and is
        /// converted to degrees Celsius first, so any zone temperature can replace the third field
        /// of Temperature-Values.
        /// </summary>
        public double GetFactorTC(double zoneTemp)
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("n"))
            {
                // Фактор пересчета на температуру
                double zoneTempMM = MyUnit.CovertFromAPI(DisplayUnitType.DUT_CELSIUS, zoneTemp);
                double b = Math.Pow((GetTs() - GetTr()) / Math.Log((GetTs() - zoneTempMM) / (GetTr() - zoneTempMM)) / (double)GetValue("Factor FSL"), (double)GetValue("n"));
                return b;
            }
            return 0;
        }
        /// <summary>
        /// Возвращает значение расхода воды на приборе в единицах API
        /// </summary>
        /// <param name="powerFinal"></param>
        /// <returns></returns>
        public double GetFlow(double powerFinal)
        {
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("n"))
            {
                // Раход воды для отопительного прибора в единицах проекта по организации конкретной компании, потом нужно преобразоать в единицы API
                double flow = 0;
                double trueFlowFactor_Input = MyUnit.CovertFromAPI(DisplayUnitType.DUT_WATTS, powerFinal);
                // The power in watts is divided by 1.163 times the temperature difference and then
                // by 3600; the result is read as litres per second and converted back to API
                // units. For 1000 W and 90;70 this is 1000 / 23.26 / 3600 ≈ 0.0119 L/s.
                double trueFlowFactorMM_Input = trueFlowFactor_Input / (1.163 * (GetTs() - GetTr())) / 3600.0;
                flow = MyUnit.CovertToAPI(trueFlowFactorMM_Input, DisplayUnitType.DUT_LITERS_PER_SECOND);
                return flow;
            }
            return 0;
        }
        public void UpdateFactor()
        {
            // Stores the same factor that GetFactorTC returns under Factor, where
            // UpdatePowerCalculated and Round read it.
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("n"))
            {
                // Фактор пересчета на температуру
                double b = Math.Pow((GetTs() - GetTr()) / Math.Log((GetTs() - GetTroom()) / (GetTr() - GetTroom())) / (double)GetValue("Factor FSL"), (double)GetValue("n"));

                SetValue("Factor", b);
            }


        }
        public void UpdatePowerCalculated()
        {
            // Power Calculated is FSL times Length over helpLength times Factor: FSL 1500, Length
            // 600 and Factor 1.25 give 1500 × 0.6 × 1.25 = 1125. Nothing is written if any input
            // is disputed, so an earlier value stays in place.
            if (IsValueTheSame("Factor") && IsValueTheSame("Length") && IsValueTheSame("FSL"))
            {
                double Factor = (double)GetValue("Factor");
                double PowerCalculated = GetFSL() * GetLength() / helpLength;
                PowerCalculated *= Factor;
                SetValue("Power Calculated", PowerCalculated);
                
            }
        }
        public void UpdatePressureDropR()
        {
            // All six inputs must agree; otherwise Pressure Drop R keeps whatever value it had,
            // and UpdatePressureDrop then sums that value.
            if (IsValueTheSame("Flow") && IsValueTheSame("Factor a") && IsValueTheSame("Factor b") && IsValueTheSame("kv") && IsValueTheSame("K Coefficient") && IsValueTheSame("Nominal Diameter"))
            {
                double pressureDropR;
                double K = (double)GetValue("K Coefficient");
                double kv = (double)GetValue("kv");
                double flow = (double)GetValue("Flow");
                double diameter = (double)GetValue("Nominal Diameter");
                // A near-zero kv together with a non-zero K selects the formula in the comment
                // below, which uses the flow and the nominal diameter; every other case uses the
                // logarithmic fit with Factor a and Factor b.
                if (Math.Abs(kv) < 0.00001 && Math.Abs(K) > 0.00001)
                {
                    // deltaR = ( G / 1000 )^2 * K / 2 *0,98 / (pi*( dn*0,001 )^2 / 4)^2 * 1000 / 9,8
                    pressureDropR = Math.Pow(flow / 1000.0, 2.0) * K / 2.0 * 0.98 / Math.Pow((3.14 * Math.Pow(diameter * 0.001, 2.0) / 4.0), 2.0) * 1000 / 9.8;
                }
                else
                {
                    // The fit is 10^(a·log10(Flow·3600) + b): Flow 0.01 gives 36, and with a 2 and
                    // b 0.5 the result is 10^(2·1.556 + 0.5) ≈ 4100.
                    double flowCalc = (double)GetValue("Flow") * 3600.0;
                    pressureDropR = (Math.Pow(10,
                        (double)GetValue("Factor a") * Math.Log10(flowCalc) +
                        (double)GetValue("Factor b")));
                }
                SetValue("Pressure Drop R", pressureDropR);
            }
        }
        public void UpdatePressureDropV()
        {
            if (IsValueTheSame("Flow") && IsValueTheSame("kv"))
            {
                // это значение может быть равным нулю, т.к. это вычисляемый параметр
                double kv = (double)GetValue("kv");
                // The formula divides by kv, so a near-zero kv stores 0 instead, which still lets
                // UpdatePressureDrop's condition pass. Flow 0.01 with kv 0.5 gives (36 / 0.5 /
                // 1000)² × 100000 = 518.4.
                if (Math.Abs(kv) > 0.00001)
                {
                    double pressureDropV = Math.Pow(((double)GetValue("Flow") * 3600.0 / kv / 1000.0), 2.0) * 100000.0;

                    SetValue("Pressure Drop V", pressureDropV);
                }
                else
                {
                    SetValue("Pressure Drop V", 0d);
                }

            }
        }
        public void UpdatePressureDrop()
        {
            if (IsValueTheSame("Pressure Drop R") && IsValueTheSame("Pressure Drop V"))
            {
                // The R and V parts must both be agreed, while B falls back to 0 when absent or
                // disputed.
                double PressureDrop = GetPressureDropB() + (double)GetValue("Pressure Drop R") + (double)GetValue("Pressure Drop V");
                SetValue("Pressure Drop", PressureDrop);
            }
        }
        public void Round()
        {
            // Rounds each stored result in place, Factor to 6 decimals, Flow to 3 and the power
            // and pressure values to 2; a disputed entry is left untouched.
            if (IsValueTheSame("Factor"))
            {
                SetValue("Factor", Math.Round((double)GetValue("Factor"), 6));
            }
            if (IsValueTheSame("Power Calculated"))
            {
                SetValue("Power Calculated", Math.Round(GetPowerCalculated(), 2));
            }
            if (IsValueTheSame("Flow"))
            {
                SetValue("Flow", Math.Round((double)GetValue("Flow"), 3));//  расход воды  в  [м^3]/ч
            }
            if (IsValueTheSame("Pressure Drop R"))
            {
                SetValue("Pressure Drop R", Math.Round((double)GetValue("Pressure Drop R"), 2));// перепад давлений в гидравлическом сопротивлении прибора кПа
            }
            if (IsValueTheSame("Pressure Drop V"))
            {
                SetValue("Pressure Drop V", Math.Round((double)GetValue("Pressure Drop V"), 2));// перепад давлений в регулирующем клапане [кПа]
            }
            if (IsValueTheSame("Pressure Drop"))
            {
                SetValue("Pressure Drop", Math.Round((double)GetValue("Pressure Drop"), 2));// перепад дав-лений на ОП кПа
            }
        }
        public void Recalculate()
        {
            // The order follows the data: Factor feeds Power Calculated, which feeds Flow, which
            // feeds both pressure parts, which feed the total. Reordering would make a step read a
            // stale or missing value.
            UpdateFactor();
            UpdatePowerCalculated();
            UpdateFlow();
            UpdatePressureDropR();
            UpdatePressureDropV();
            UpdatePressureDrop();
            // Rounding runs last, so the pressure drops are computed from the unrounded flow and
            // only the stored results are shortened.
            Round();
        }
        #region CorrectWidth75WindowsInRoom
        /// <summary>
        /// Rebuilds windowsInRoom: a window whose sub-components include one named
        /// WindowCenter_FamilyName that lines up with a radiator on the same host is replaced by
        /// that sub-component, and every other window is kept as it was. Each matched radiator
        /// receives the sub-component's UniqueId in WindowsUid.
        /// </summary>
        private void CorrectWidth75WindowsInRoom(ref List<ElementInfoCS> windowsInRoom, ref List<FoundRadiator> radiators)
        {
            // The old list is held aside so the caller's variable can receive a fresh list through
            // ref while the old entries are walked.
            List<ElementInfoCS> inp = windowsInRoom;
            windowsInRoom = new List<ElementInfoCS>();
            foreach (ElementInfoCS currentWindowInfo in inp)
            {
                FamilyInstance familyInstance = currentWindowInfo.Element as FamilyInstance;
                List<Element> wiresComponents = SubComponentsUtils.GetSubComponents(familyInstance);
                if (wiresComponents != null && wiresComponents.Count > 0)
                {
                    var have75Park = false;
                    foreach (FamilyInstance c in wiresComponents)
                    {
                        if (c.Name == WindowCenter_FamilyName)
                        {
                            XYZ windowCenter = NordeMex.Geometry.LocationUtils.GetLocationPointPoint(c);
                            // Only radiators whose host has the same UniqueId as the window's host
                            // are candidates; a window without a host matches none.
                            IEnumerable<FoundRadiator> ber = radiators.Select(
                                        f =>
                                    new
                                    {
                                        frs = f,
                                        ffs = (f.Radiator.Element as FamilyInstance).Host?.UniqueId
                                    }).Where(n =>
                                         familyInstance.Host != null && n.ffs == familyInstance.Host.UniqueId).Select(nf => nf.frs);
                            foreach (FoundRadiator currentRadiator in ber)
                            {
                                FamilyInstance radFamilyInstance = currentRadiator.Radiator.Element as FamilyInstance;
                                XYZ radPoint = NordeMex.Geometry.LocationUtils.GetLocationPointPoint(radFamilyInstance);
                                // A line from the radiator's location along its HandOrientation; a
                                // match needs the projection of the window centre onto this line
                                // to lie within 0.001 of the radiator point.
                                Autodesk.Revit.DB.Line radLine = LineUtils.NewLineBound(radPoint, radFamilyInstance.HandOrientation);
                                XYZ radProjected = ProjectionUtils.GetPointProjected(radLine, windowCenter);
                                double dist = radPoint.DistanceTo(radProjected);
                                if (dist < 0.001)
                                {
                                    // If several radiators match the same sub-component, it is
                                    // added once per match.
                                    ElementInfoCS windowInfo = new ElementInfoCS(c, true);
                                    windowsInRoom.Add(windowInfo);
                                    currentRadiator.WindowsUid = c.UniqueId;

                                    have75Park = true;
                                }
                            }
                        }
                    }
                    // A window with at least one match is dropped in favour of its matched
                    // sub-components; one without sub-components or without a match falls through
                    // and is kept.
                    if (have75Park)
                        continue;
                }
                windowsInRoom.Add(currentWindowInfo);
            }
        }
        #endregion
        /// <summary>
        /// Computes the type's power corrected to the space temperature. With JustPower set, the
        /// nominal Power value is used as it is and factorTC stays -1. Otherwise the third
        /// Temperature-Values field of the type is compared with spaceTemperature in API units: if
        /// they agree within 0.001 the stored Factor parameter is reused, otherwise
        /// GetFactorTC(spaceTemperature) is computed.
        /// </summary>
        private bool FindRecalculatedPower(FamilySymbol symbol, ref FamilySymbol prevSymbol, double spaceTemperature, double? ph, ref double? prevPower, ref double factorTC)
        {
            bool result = false;
            factorTC = -1;
            double power = ParameterUtils.GetParameterValueAsDoubleNotNullable(symbol, Power_ParameterName);
            double powerTC = power;
            if (!JustPower)
            {
                RadiatorParameters currentRP = new RadiatorParameters(symbol);
                double roomTemp = currentRP.GetTroom();
                double roomTempAPI = MyUnit.CovertToAPI(roomTemp, DisplayUnitType.DUT_CELSIUS);
                powerTC = 0;

                if (Math.Abs(roomTempAPI - spaceTemperature) < 0.001)
                {
                    factorTC = ParameterUtils.GetParameterValueAsDoubleNotNullable(symbol, Factor_ParameterName);
                    powerTC = power * factorTC;
                }
                else
                {
                    factorTC = currentRP.GetFactorTC(spaceTemperature);
                    powerTC = power * factorTC;
                }
            }
            // prevPower and prevSymbol are always overwritten with this type. The result is true
            // once powerTC reaches ph, and a null ph makes the lifted comparison false, so it
            // returns true as well; ph 1200 against powerTC 1125 returns false.
            if (ph > powerTC)
            {
                prevPower = powerTC;
                prevSymbol = symbol;
                result = false;
            }
            else
            {
                prevPower = powerTC;
                prevSymbol = symbol;
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Returns null when the bounding-box collector cannot be built or anything throws; the
        /// exception is only logged.
        /// </summary>
        FoundRadiatorsData GetAdditionalHeatingElements(SpatialElement spatialElement, ref List<ElementInfoCS> windowsInRoom, bool initNew = false)
        {
            try
            {
                FoundRadiatorsData foundRadiatorsData = new FoundRadiatorsData(windowsInRoom, LinkedDocumentInformationData, this, initNew);
                // The bounding box is only a coarse first filter: each mechanical equipment
                // instance inside it is resolved to its own room or space, and it is kept only
                // when that element's UniqueId equals spatialElement's and IsRadiator accepts it.
                FilteredElementCollector fineRadiatorsCollector = FilteredElementCollectorUtils.GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement, false);
                if (fineRadiatorsCollector == null)
                {
                    return null;
                }
                fineRadiatorsCollector.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();
                foreach (Element ge in fineRadiatorsCollector)
                {
                    ElementInfoCS ge2 = new ElementInfoCS(ge, true);
                    SpatialElement roomByUid = ElementInfoCS.GetSpatialElement(ge2, false);
                    if (roomByUid != null && roomByUid.UniqueId == spatialElement.UniqueId)
                    {
                        // revit может не распарсить его, а может и распарсить, например если элемент не загружен
                        if (IsRadiator(ge as FamilyInstance))
                        {
                            foundRadiatorsData.AddRadiator(ge2, spatialElement);
                        }
                    }
                }
                // Passed by ref, so FoundRadiatorsData can replace the caller's windows list after
                // all radiators have been added.
                foundRadiatorsData.SetWindowsInRoom(ref windowsInRoom);
                return foundRadiatorsData;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" GetAdditionalHeatingElements(Autodesk.Revit.DB.Architecture.Room room, ref List<ElementInfoCS> windowsInRoom, bool initNew = false)  ", e);
            }
            return null;
        }
        /// <summary>
        /// Resolves a temperature in API units by trying, in turn, the room's parameter named by
        /// GlobalConstants.Teta_it_ParameterName, the same parameter on the matching space, and the
        /// zone's heating set point. A null or a value below 1 counts as missing and moves the
        /// search to the next source; null is returned when nothing is found or on an exception.
        /// </summary>
        static double? GetRoomSpaceZoneTemperature(SpatialElement se, List<Space> allSpaces)
        {
            double? t = null;
            try
            {
                Autodesk.Revit.DB.Architecture.Room r = se as Autodesk.Revit.DB.Architecture.Room;
                Space s = se as Space;
                if (r != null)
                {
                    Parameter p = ParameterUtils.GetParameter(r, GlobalConstants.Teta_it_ParameterName);
                    if (p != null)
                    {
                        if (p.HasValue && p.Definition.ParameterType == ParameterType.HVACTemperature)
                        {
                            t = ParameterUtils.GetParameterValueAsDoubleNullable(p);
                        }
                    }
                    else
                    {
                        // A room without the parameter gets a fixed 20 °C in API units, while a
                        // room that has the parameter but no value, or a value of another type,
                        // keeps null and goes on to the space lookup.
                        t = MyUnit.CovertToAPI(20, DisplayUnitType.DUT_CELSIUS);
                    }

                    if (t == null || t < 1)
                    {
                        // для того , что бы найти пространство нужно перебрать ВСЕ пространства документа
                        string uid = r.UniqueId;
                        // Without a caller-supplied list, spaces are gathered from the room's
                        // bounding box only; the list is local, so the caller's argument stays
                        // null and the collection is repeated on the next call.
                        if (allSpaces == null && r != null)
                        {
                            FilteredElementCollector collector = FilteredElementCollectorUtils.GetFilteredElementCollectorByBoundingBoxXYZ(r, false);
                            collector.OfClass(typeof(SpatialElement)).WhereElementIsNotElementType();
                            allSpaces = new List<Space>();
                            foreach (Element e in collector)
                            {
                                Space currentSpace = e as Space;
                                if (currentSpace != null)
                                    allSpaces.Add(currentSpace);
                            }
                        }
                        // The chosen space is the first whose Room has this room's UniqueId;
                        // spaces without a room never match.
                        IEnumerable<Space> ff = from f in allSpaces
                                                let a = f
                                                let roomUid = a.Room != null ? a.Room.UniqueId : null
                                                where roomUid == uid
                                                select a;
                        s = ff.FirstOrDefault();
                    }
                }
                if (t == null || t < 1)
                {
                    // For a room, s is the matched space; for a Space argument it is the argument
                    // itself. With no space there is no further source, so null is returned.
                    if (s == null)
                        s = se as Space;
                    if (s == null)
                        return null;
                    Parameter spaceParameter = ParameterUtils.GetParameter(s, GlobalConstants.Teta_it_ParameterName);
                    if (spaceParameter != null && spaceParameter.HasValue && spaceParameter.Definition.ParameterType == ParameterType.HVACTemperature)
                    {
                        t = ParameterUtils.GetParameterValueAsDoubleNullable(spaceParameter);
                    }
                }
                if (t == null || t < 1)
                {
                    Zone zone = null;
                    // s is non-null here, because this block is reached only after the previous
                    // block ran and did not return. The zone set point is returned without the
                    // below-1 check, so any value it yields, null included, becomes the result.
                    if (s.Zone != null)
                    {
                        zone = s.Zone;
                        t = ParameterUtils.GetParameterValueAsDoubleNullable(zone, BuiltInParameter.ZONE_HEATING_SET_POINT);
                    }
                }
                return t;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetRoomSpaceZoneTemperature(Autodesk.Revit.DB.SpatialElement se, List<Autodesk.Revit.DB.Mechanical.Space> allSpaces)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Расчитывает расход воды на приборе, сохраняет его в объекте текущего класса
        /// </summary>
        public void UpdateFlow()
        {
            // Without an element, the stored power is taken as watts directly. With one, the power
            // is converted from the display units of powerCalculatedP to watts and the
            // litres-per-second result into the display units of flowP; if either parameter was
            // not found, Flow is stored as 0.
            if (IsValueTheSame("Temperature-Values") && IsValueTheSame("Power Calculated"))
            {
                if (radiatorElement == null) {
                    // Power Calculated 1125 with 90;70 gives 1125 / 23.26 / 3600 ≈ 0.0134.
                    double Flow = GetPowerCalculated() / (1.163 * (GetTs() - GetTr())) / 3600;
                    SetValue("Flow", Flow);
                    return;
                }
                double Flow1 = 0;
                if (powerCalculatedP != null && flowP != null)
                {
                    double powerCalculated = GetPowerCalculated();
                    powerCalculated = ConvertToUnits(powerCalculatedP, powerCalculated, DisplayUnitType.DUT_WATTS);
                    Flow1 = powerCalculated / (1.163 * (GetTs() - GetTr())) / 3600;
                    Flow1 = ConvertFromUnits(flowP, Flow1, DisplayUnitType.DUT_LITERS_PER_SECOND);
                }
                SetValue("Flow", Flow1);
            }
        }

        /// <summary>
        /// Переводит значение из единиц параметра в выбранные.
        /// Если будет происходить ошибка, то вернет 0
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="displayUnitTypeTo"></param>
        /// <param name="value"></param>
        private double ConvertToUnits(Parameter parameter, double value, DisplayUnitType displayUnitTypeTo)
        {
            // Goes through API units: the value is read in the parameter's display units and
            // returned in displayUnitTypeTo. A null parameter and a failed conversion both give 0.
            double convertValue = 0;
            if (parameter != null)
            {
                try
                {
                    convertValue = MyUnit.CovertToAPI(value, parameter.DisplayUnitType);
                    convertValue = MyUnit.CovertFromAPI(displayUnitTypeTo, convertValue);
                }
                catch (Exception)
                {
                    return 0;
                }

            }
            return convertValue;
        }
        /// <summary>
        /// Переводит значение из заданных единиц в единицы параметра расхода.
        /// Если будет происходить ошибка, то вернет 0
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="displayUnitTypeFrom"></param>
        /// <param name="value"></param>
        private double ConvertFromUnits(Parameter parameter, double value, DisplayUnitType displayUnitTypeFrom)
        {
            // Converts in the opposite direction, from displayUnitTypeFrom into the display units
            // of flowP, whatever parameter is passed; parameter serves only the null check, and
            // UpdateFlow passes flowP itself.
            double convertValue = 0;
            if (parameter != null)
            {
                try
                {
                    convertValue = MyUnit.CovertToAPI(value, displayUnitTypeFrom);
                    convertValue = MyUnit.CovertFromAPI(flowP.DisplayUnitType, convertValue);
                }
                catch (Exception)
                {
                    return 0;
                }

            }
            return convertValue;
        }
        /// <summary>
        /// Unlike UpdatePressureDropV, this takes the flow as an argument in API units and returns
        /// the drop in API pressure units without storing it: 0.01 L/s with kv 0.5 gives 518.4 Pa
        /// before conversion. A kv of at most 0.001, a missing kv entry or any other failure
        /// returns 0.
        /// </summary>
        public double GetPressureDropV(double Flow)
        {
            try
            {
                // перепад давлений в регулирующем клапане
                double flowMM = MyUnit.CovertFromAPI(DisplayUnitType.DUT_LITERS_PER_SECOND, Flow);
                double kv = (double)GetValue("kv");
                if (Math.Abs(kv) > 0.001)
                {
                    double pressureDropVxv = Math.Pow(flowMM * 3600.0 / kv / 1000.0, 2.0) * 100000.0;
                    double pressureDropVxvAPP = MyUnit.CovertToAPI(pressureDropVxv, DisplayUnitType.DUT_PASCALS);
                    return pressureDropVxvAPP;
                }

            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" GetPressureDropV  ", e);
            }
            return 0;
        }
    }
}
