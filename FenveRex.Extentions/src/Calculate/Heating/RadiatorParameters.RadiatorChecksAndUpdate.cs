/*
 * Computes hydraulic and thermal values for radiator family instances in a Revit document, writes
 * them back, and decides which mechanical equipment counts as a radiator. For each radiator the
 * update path does four things in turn. It derives a temperature correction factor and corrected
 * power from the surrounding room, space or zone temperature. It turns that power into a flow, and
 * the flow into two pressure drops, writing each result to instance parameters with regenerations
 * in between. Radiator detection either inspects the parameters a type and instance carry or
 * places a temporary instance of a bare type to inspect. The bulk update applies layout-dependent
 * settings, collects radiators document-wide or per listed room, and hands their gathered data to
 * a further update step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using FenveRex.UnitUtilities;
using FenveRex.Extentions.Utilities;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;

namespace FenveRex.Extentions.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        #region public double GetPressureDropR(double Flow)
        /// <summary>
        /// Returns the pressure drop for a flow given in Revit internal units, as an internal-unit
        /// pressure. Coefficients are read from this object's stored values. A failed read or cast
        /// is logged and yields 0, as does any other exception.
        /// </summary>
        public double GetPressureDropR(double Flow)
        {
            try
            {
                double kv = (double)GetValue("kv");
                double K = (double)GetValue("K Coefficient");
                double Factor_a = (double)GetValue("Factor a");
                double Factor_b = (double)GetValue("Factor b");
                double NominalDiameter = (double)GetValue("Nominal Diameter");
                double helpFlow = (double)GetValue("helpFlow");
                double helpLength = (double)GetValue("helpLength");
                double helpPressure = (double)GetValue("helpPressure");

                // Flow becomes litres per second and the nominal diameter metres, so both formulas
                // below work in SI-based units.
                double helpFlowValue = MyUnit.CovertFromAPI(DisplayUnitType.DUT_LITERS_PER_SECOND, Flow);
                double helpNominalDiameterValue = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, NominalDiameter);
                double Value = 0;

                // A positive K with no positive kv selects the local-resistance formula. Every
                // other combination, including both being zero, falls to the power law with
                // factors a and b.
                if (K > 0 && kv <= 0)
                {
                    // Turbulent drop for a local resistance K: K times half of flow squared, with
                    // 0.98 as a density-like factor, divided by the square of pipe cross-section
                    // area pi·d²/4 (pi taken as 3.14). Flow is converted from litres to cubic
                    // metres, and the trailing "* 1000" turns the density from kg/l into kg/m³.
                    Value = System.Math.Pow(helpFlowValue / 1000, 2) * K / 2 * 0.98 / System.Math.Pow(3.14 * System.Math.Pow(helpNominalDiameterValue, 2) / 4, 2) * 1000;
                }
                else
                {
                    // Power law in litres per hour (l/s × 3600): Δp = 10^(a·log10(q)+b) =
                    // 10^b·q^a. Example: a = 2, b = 0 and a flow of 0.01 l/s give q = 36 l/h and
                    // Δp = 36² = 1296 Pa. A zero flow makes Log10 return negative infinity, so
                    // with a positive a the result is 0.
                    Value = (System.Math.Pow(10, (Factor_a * System.Math.Log10(helpFlowValue * 3600) + Factor_b)));
                    
                }

                // The pascal result is converted back to internal units before it is returned.
                double RValue = MyUnit.CovertToAPI(Value, DisplayUnitType.DUT_PASCALS);

                return RValue;
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" GetPressureDropR  ", ex);
            }

            return 0;
        }
        #endregion
        #region public void UpdateParameters1() ...
        /// <summary>
        /// Treats an element as a radiator when it is a family instance in the mechanical equipment
        /// category and its type either has no OmniClass description parameter or has it set to
        /// exactly "Radiators".
        /// </summary>
        public static bool IsRadiator1(Autodesk.Revit.DB.Element el)
        {
            FamilyInstance fi = el as FamilyInstance;
            if (fi != null && fi.Category != null && fi.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_MechanicalEquipment)
            {
                Parameter p = fi.Symbol.GetParameter(Autodesk.Revit.DB.BuiltInParameter.OMNICLASS_DESCRIPTION);
                if (p == null || p.AsString() == "Radiators")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Refreshes the calculated parameters of every non-type mechanical equipment element in
        /// the document that passes IsRadiator1, one instance at a time.
        /// </summary>
        public void UpdateParameters1()
        {
            Autodesk.Revit.DB.FilteredElementCollector fec = new Autodesk.Revit.DB.FilteredElementCollector(_document);
            fec.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();

            foreach (Autodesk.Revit.DB.Element el in fec)
            {
                if (IsRadiator1(el))
                    UpdateParameters(el as FamilyInstance);
            }
        }

        /// <summary>
        /// Runs the per-radiator calculation chain in a fixed order, since each step consumes the
        /// previous one's output. The correction factor yields a corrected power through the ref
        /// argument, the power yields a flow, and the flow yields both pressure drops. Each write
        /// sits in its own try block, so a parameter that cannot be set is skipped silently and
        /// later steps still run with the computed value.
        /// </summary>
        private void UpdateParameters(FamilyInstance familyInstance)
        {
            try
            {
                // Calculations run on a separate object bound to this instance, while writes and
                // regenerations go through this object's document.
                RadiatorParameters radiatorParameters = new RadiatorParameters(familyInstance, true);

                double power = 0;
                // power starts at 0 and stays 0 when GetFactorTC returns early, in which case the
                // flow below is derived from zero power.
                double factor = radiatorParameters.GetFactorTC(familyInstance.Symbol, ref power);
                try
                {
                    ParameterUtils.SetParameterValue(familyInstance, FactorTC_ParameterName, factor);
                    try
                    {
                        // Regenerating after each write lets Revit update the model before the
                        // next value is computed. Regeneration failures are ignored.
                        _document.Regenerate();
                    }
                    catch (System.Exception)
                    { }
                }
                catch (System.Exception)
                { }

                double Flow = radiatorParameters.GetFlow(power);
                try
                {
                    ParameterUtils.SetParameterValue(familyInstance, Flow_ParameterName, Flow);
                    try
                    {
                        _document.Regenerate();
                    }
                    catch (System.Exception)
                    { }
                }
                catch (System.Exception)
                { }

                try
                {
                    double ValR = radiatorParameters.GetPressureDropR(Flow);
                    ParameterUtils.SetParameterValue(familyInstance, PressureDropR_ParameterName, ValR);
                }
                catch (System.Exception)
                { }

                try
                {
                    double ValV = radiatorParameters.GetPressureDropV(Flow);
                    ParameterUtils.SetParameterValue(familyInstance, PressureDropV_ParameterName, ValV);
                }
                catch (System.Exception)
                { }
                try
                {
                    // A single regeneration follows the two pressure-drop writes, which have none
                    // of their own.
                    _document.Regenerate();
                }
                catch (System.Exception)
                { }
            }
            catch (System.Exception)
            { }
        }
        #endregion
        #region public double GetZoneTemperature1() ...

        /// <summary>
        /// Returns the design heating temperature of the zone that the radiator's space belongs to,
        /// read through ElementInfoCS.
        /// </summary>
        public double GetZoneTemperature1()
        {
            double zoneTemperature = 0;

            ElementInfoCS eci = new ElementInfoCS(radiatorElement, true);

            Autodesk.Revit.DB.Mechanical.Space space = eci.Space;
            Autodesk.Revit.DB.Mechanical.Zone zone = null;
            // A radiator outside any space has no zone. With no zone the result stays 0.
            if (space != null && space.Zone != null)
            {
                zone = space.Zone;
                zoneTemperature = NordeMex.ElementUtils.ParameterUtils.GetParameterValueAsDoubleNotNullable(zone, Autodesk.Revit.DB.BuiltInParameter.ZONE_DESIGN_HEATING_TEMPERATURE);
            }
            return zoneTemperature;
        }
        #endregion
        #region public double GetFactorTC(Autodesk.Revit.DB.FamilySymbol symbol, ref double power)
        /// <summary>
        /// Returns the temperature correction factor for this radiator and sets power to the rated
        /// power times that factor, e.g. rated power 1000 and factor 0.8 give 800. A room, space or
        /// zone temperature below 1 includes the 0 returned when none is found; in that case the
        /// method returns 0 and leaves power as passed in.
        /// </summary>
        public double GetFactorTC(Autodesk.Revit.DB.FamilySymbol symbol, ref double power)
        {
            double factorTC = 0;

            double roomSpaceZoneTemperature = GetRoomSpaceZoneTemperature();
            if (roomSpaceZoneTemperature < 1)
                return 0;

            double val = (double)GetValue(Power_ParameterName);
            double Troom = GetTroom();
            double TroomAPI = MyUnit.CovertToAPI(Troom, DisplayUnitType.DUT_CELSIUS);
            // Troom is converted from degrees Celsius to internal units to compare with the
            // looked-up temperature. If they agree within 0.001, the factor stored on the type is
            // used. Otherwise the single-argument overload computes it for the actual temperature.
            if (Math.Abs(TroomAPI - roomSpaceZoneTemperature) < 0.001)
            {
                factorTC = ParameterUtils.GetParameterValueAsDoubleNotNullable(symbol, Factor_ParameterName);
                power = val * factorTC;
            }
            else
            {
                factorTC = GetFactorTC(roomSpaceZoneTemperature);
                power = val * factorTC;
            }

            return factorTC;
        }
        #endregion
        #region private double GetRoomSpaceZoneTemperature()
        /// <summary>
        /// Finds the room or space holding the radiator and asks the static overload for its
        /// temperature without a space list. A null result or any exception gives 0, which
        /// GetFactorTC treats as no temperature.
        /// </summary>
        private double GetRoomSpaceZoneTemperature()
        {
            try
            {
                ElementInfoCS eci = new ElementInfoCS(radiatorElement, true);
                SpatialElement s = ElementInfoCS.GetSpatialElement(eci, false);

                double? tt = GetRoomSpaceZoneTemperature(s, null);
                if (tt.HasValue)
                    return tt.Value;
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return 0;
        }
        #endregion
        #region private void GetData_LoadAndTemperature(List<Autodesk.Revit.DB.Mechanical.Space> allSpaces,  ElementInfoCS elementInfo, ref double? designHeatingLoad, ref double spaceTemperature)
        /// <summary>
        /// Fills the two ref outputs for one radiator's surroundings. Both are reset first, so a
        /// value from an earlier call never carries over. Heating loads of 1 or less count as
        /// absent.
        /// </summary>
        private void GetData_LoadAndTemperature(List<Autodesk.Revit.DB.Mechanical.Space> allSpaces,
                                                ElementInfoCS elementInfo, ref double? designHeatingLoad, ref double spaceTemperature)
        {
            spaceTemperature = 0;
            designHeatingLoad = null;
            double x = 0;

            SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(elementInfo, false);
            Autodesk.Revit.DB.Architecture.Room room = spatialElement as Autodesk.Revit.DB.Architecture.Room;
            // A room's load is used only if the named parameter exists, has a value and is typed
            // as an HVAC heating load. Otherwise x stays 0 and the space is consulted.
            if (room != null)
            {
                Parameter heatingLoad_xx = room.GetParameter(DesignHeatingLoad_ParameterName);
                if (heatingLoad_xx != null && heatingLoad_xx.HasValue && heatingLoad_xx.Definition.ParameterType == ParameterType.HVACHeatingLoad)
                    x = room.GetParameterValueAsDoubleNotNullable(DesignHeatingLoad_ParameterName);
            }
            if (x > 1)
                designHeatingLoad = x;
            if (!designHeatingLoad.HasValue)
            {
                // Fallback: the design heating load of the space from elementInfo, again accepted
                // only above 1.
                Autodesk.Revit.DB.Mechanical.Space space = elementInfo.Space;
                x = space.GetParameterValueAsDoubleNotNullable(BuiltInParameter.ROOM_DESIGN_HEATING_LOAD);

                if (x > 1)
                    designHeatingLoad = x;

                if (designHeatingLoad.HasValue)
                {
                    var dhl = designHeatingLoad.Value;
                    if (System.Math.Abs(dhl) < 0.001)
                        designHeatingLoad = space.GetParameterValueAsDoubleNullable(BuiltInParameter.ROOM_HEATING_LOAD);
                }
            }

            // The temperature comes from the spatial element, with allSpaces passed to the static
            // lookup. It stays 0 when the lookup returns null.
            double? st = RadiatorParameters.GetRoomSpaceZoneTemperature(spatialElement, allSpaces);
            if (st.HasValue)
                spaceTemperature = st.Value;

            // Loads above the minimum reduction threshold are lowered by the fixed per-room
            // reduction. Loads at or below it, and a missing load, stay unchanged.
            if (designHeatingLoad.HasValue && designHeatingLoad > DesignHeatingLoad_MinimumReductionThreshold)
                designHeatingLoad = designHeatingLoad - DesignHeatingLoad_ReductionPerRoom;
        }
        #endregion

        #region public bool IsRadiator(Autodesk.Revit.DB.FamilySymbol fs, Autodesk.Revit.DB.FamilyInstance relatedElemnt)
        /// <summary>
        /// Tests a family type by placing a temporary instance of it, running the instance check
        /// and deleting the instance again, because several checked parameters live on instances.
        /// It creates and deletes elements, so it has to run inside an open transaction. Any
        /// exception is logged and gives false.
        /// </summary>
        public bool IsRadiator(Autodesk.Revit.DB.FamilySymbol fs, Autodesk.Revit.DB.FamilyInstance relatedElemnt)
        {
            try
            {
                #region conditions relatedElemnt symbol and symbols parameters
                FamilyHostingBehavior behaviour = HostUtils.GetFamilyHostingBehavior(fs);
                FamilyInstance newFamilyInstance = null;
                switch (behaviour)
                {
                    case FamilyHostingBehavior.None:
                        {
                            // Non-hosted types are placed at the origin.
                            newFamilyInstance = fs.Document.Create.NewFamilyInstance(new XYZ(0.0, 0.0, 0.0), fs, StructuralType.NonStructural);
                            DocumentRefreshUtils.RegenerateDocument(fs.Document);
                        }
                        break;
                    case FamilyHostingBehavior.Wall:
                        // Wall-hosted types go on the wall hosting relatedElemnt, 0.1 internal
                        // units below its location point. When relatedElemnt has no host, the wall
                        // hosting its SuperComponent is used instead.
                        XYZ pos = LocationUtils.GetLocationPointPoint(relatedElemnt);
                        Wall wall = null;
                        if (relatedElemnt.Host == null)
                            wall = (relatedElemnt.SuperComponent as FamilyInstance).Host as Wall;
                        else
                            wall = relatedElemnt.Host as Wall;
                        newFamilyInstance = fs.Document.Create.NewFamilyInstance(new XYZ(pos.X, pos.Y, pos.Z - 0.1), fs, wall, StructuralType.NonStructural);
                        DocumentRefreshUtils.RegenerateDocument(fs.Document);
                        break;
                }

                // Any other hosting behaviour leaves newFamilyInstance null, and the instance
                // check then returns false.
                bool res = IsRadiator(newFamilyInstance);
                bool deleteOk = DocumentUtils.DeleteElement(newFamilyInstance) != null;
                // The result is captured before the temporary instance is deleted and the document
                // regenerated.
                DocumentRefreshUtils.RegenerateDocument(fs.Document);
                return res;
                #endregion
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return false;
        }
        #endregion
        #region public bool IsRadiator(Autodesk.Revit.DB.FamilyInstance radiator)
        /// <summary>
        /// Accepts an instance only when every required parameter exists; values are not checked.
        /// The type must carry the power parameter. Unless JustPower is set, the type also needs
        /// the factor and temperature-values parameters. The instance then needs the TC factor,
        /// size lock, flow and both pressure-drop parameters. A null instance or any exception
        /// gives false.
        /// </summary>
        public bool IsRadiator(Autodesk.Revit.DB.FamilyInstance radiator)
        {
            try
            {
                #region conditions radiator symbol and symbols parameters
                if (radiator == null)
                    return false;

                ElementType familySymbol = radiator.GetObjectTypeAsElementType();
                Parameter p = familySymbol.GetParameter(Power_ParameterName);
                if (p == null)
                    return false;

                if (!JustPower)
                {
                    p = familySymbol.GetParameter(Factor_ParameterName);
                    if (p == null)
                        return false;

                    p = familySymbol.GetParameter(Temperature_Values_ParameterName);
                    if (p == null)
                        return false;

                    p = radiator.GetParameter(FactorTC_ParameterName);
                    if (p == null)
                        return false;

                    p = radiator.GetParameter(SizeLock_ParameterName);
                    if (p == null)
                        return false;

                    p = radiator.GetParameter(Flow_ParameterName);
                    if (p == null)
                        return false;

                    // The calculated power parameter may sit on the instance or, failing that, on
                    // its type.
                    p = radiator.GetParameter(PowerCalculated_ParameterName);
                    if (p == null)
                    {
                        p = radiator.GetObjectTypeAsElement().GetParameter(PowerCalculated_ParameterName);
                        if (p == null)
                            return false;
                    }

                    p = radiator.GetParameter(PressureDropR_ParameterName);
                    if (p == null)
                        return false;

                    p = radiator.GetParameter(PressureDropV_ParameterName);
                    if (p == null)
                        return false;
                }
                #endregion
                return true;
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" IsRadiator(FamilyInstance radiator)  ", ex);
            }
            return false;
        }
        #endregion
        #region public void UpdateRadiators(ref ElementSet changedElements)
        /// <summary>
        /// Updates every radiator in the document, with the progress display shown.
        /// </summary>
        public void UpdateRadiators(ref ElementSet changedElements)
        {
            UpdateRadiators(ref changedElements, null, true);
        }
        #endregion
        #region public void UpdateRadiators(ref ElementSet changedElements, List<Element> roomsElements, bool showProgress)
        /// <summary>
        /// Applies the layout setting, collects the radiators to process and passes their gathered
        /// data to the list-based overload, which records modified elements in changedElements. A
        /// null roomsElements means all radiators in the document. Otherwise only radiators whose
        /// room or space number matches a listed element are processed.
        /// </summary>
        public void UpdateRadiators(ref ElementSet changedElements, List<Element> roomsElements, bool showProgress)
        {
            bool RightSillHeight = false;
            bool RightWallDistance = false;
            // Layouts "2" and "5" check sill height only, while "3" and "4" also check wall
            // distance. "2" and "3" use a minimal width share of 0.75, "4" and "5" use 0.65. Any
            // other layout keeps the current MinimalRadiatorWidthPercent and turns both checks
            // off.
            if (LayoutValue == "2")
            {
                MinimalRadiatorWidthPercent = 0.75;
                RightSillHeight = true;
            }
            else  if (LayoutValue == "3")
            {
                MinimalRadiatorWidthPercent = 0.75;
                RightSillHeight = true;
                RightWallDistance = true;
            }
            else if (LayoutValue == "4")
            {
                MinimalRadiatorWidthPercent = 0.65;
                RightSillHeight = true;
                RightWallDistance = true;
            }

            else if (LayoutValue == "5")
            {
                MinimalRadiatorWidthPercent = 0.65;
                RightSillHeight = true;
            }

            try
            {
                if (showProgress)
                {
                    ProgressUtilities.ShowByCode("globalCaptionProceedingData");
                    Tallenex.Gui.Forms.Progress.ProgressMargue();
                }

                InsertedRadiatorDataPersistenceData.CorrectRadiatorsPositions();
                Autodesk.Revit.DB.FilteredElementCollector fec = new Autodesk.Revit.DB.FilteredElementCollector(_document);
                List<FamilyInstance> Radiators = null;
                if (roomsElements == null)
                {
                    fec.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();
                    // Keeps mechanical equipment that is a family instance and passes the
                    // parameter-based IsRadiator check.
                    List<FamilyInstance> radiatorList = fec.Select(x => new { x = x, fi = x as FamilyInstance }).Where(x => x.fi != null && IsRadiator(x.fi)).Select(x => x.fi).ToList();
                    Radiators = radiatorList;

                }
                else
                {
                    Radiators = new List<FamilyInstance>();
                    foreach (Element el in roomsElements)
                    {
                        try
                        {
                            // Each listed element is resolved to its room or space and matched by
                            // Number. Radiators in other rooms sharing that number are included,
                            // and a number listed twice adds its radiators twice. An element with
                            // no spatial element throws here and is logged and skipped.
                            ElementInfoCS eci = new ElementInfoCS(el, true);
                            var ss = ElementInfoCS.GetSpatialElement(eci, false);
                            string roomNumber = ss.Number;
                            // A new collector per listed element scans all mechanical equipment
                            // again, so the work grows with the number of rooms times the number
                            // of equipment elements.
                            fec = new Autodesk.Revit.DB.FilteredElementCollector(_document);
                            fec.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();
                            List<FamilyInstance> radiatorList = fec.Select(x => new { x = x, eci = new ElementInfoCS(x, true) })
                                .Select(x => new { x = x, space = ElementInfoCS.GetSpatialElement(x.eci, false) })
                                .Select(x => new { x = x, st = ElementInfoCS.GetStringValue(x.x.x.GetObjectType() as Element, "SubTotal") })
                                .Select(x => new { x = x, fi = x.x.x.x as FamilyInstance })
                                .Where(x => x.fi != null && IsRadiator(x.fi) && x.x.x.space != null && x.x.x.space.Number == roomNumber).Select(x => x.fi).ToList();

                            foreach (FamilyInstance fi in radiatorList)
                                Radiators.Add(fi);
                        }
                        catch (System.Exception ex)
                        {
                            DebugUtils.WriteLine(" UpdateRadiators == 1 ", ex);
                        }

                    }

                }
                System.GC.Collect();

                #region getData
                // The sill-height and wall-distance flags chosen by the layout steer how the data
                // for each radiator is gathered.
                List<InserRadiatorData> radiatorsData = GetData4Update(Radiators, RightSillHeight, RightWallDistance);
                #endregion
                UpdateRadiators(radiatorsData, ref changedElements);
                System.GC.Collect();
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" UpdateRadiators(ref ElementSet changedElements)  ", ex);
            }
        }
        #endregion
    }
}
