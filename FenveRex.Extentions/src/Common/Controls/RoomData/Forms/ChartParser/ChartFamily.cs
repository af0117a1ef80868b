/*
 * Fits straight lines to chart data in log-log space for a duct family, then writes the results
 * into a Revit family document as type parameter values and formulas. ChartFamily holds one
 * ChartFamilyType per family type. Two picked points on the active type give the shared slope a.
 * Each type's own point, read with that slope, gives its intercept b.
 * CalculateBParameterFormulaForAllTypes then regresses b against log10 of each type's Duct Width
 * in millimetres and sets the b_formula and Air Pressure Drop formulas on every type. Most writes
 * make each type current in turn, create a missing parameter first and log a failure on one type
 * without stopping. LinearRegressionn is a separate weighted least-squares solver.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Xml;
using FenveRex.UnitUtilities;
using NordeMex.DebugUtilities;
using NordeMex.Utilities;
using NordeMex.ElementUtils;
using Autodesk.Revit.DB;
using System;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using MyPoint = NordeMex.Utilities.Regression.RegressionPoint;

namespace FenveRex.Extentions.Common.Controls.RoomData.Forms.ChartParser
{
    /// <summary>
    /// Chart state for one family document: the per-type entries, the type used for picking, the
    /// shared slope A, the active type's intercept B and the fitted b formula.
    /// </summary>
    public class ChartFamily
    {
        /// <summary>
        /// One entry per family type; every all-types write loops over this list and skips entries
        /// whose familyType is null.
        /// </summary>
        public List<ChartFamilyType> chartFamilyTypes;
        /// <summary>
        /// Type whose two picked points CalculateABParameters uses; it must be set, with ValueP0
        /// and ValueP1 assigned, before that call.
        /// </summary>
        public ChartFamilyType activeFamilyType;
        public ImageValueReader.Coordinates activePickOption;
        /// <summary>
        /// Serialized as a whole by SaveChartParameters and stored as the same text on every type.
        /// </summary>
        public ChartFamilyXML chartInformation;

        // used on form
        public string tbXStart;
        public string tbXEnd;
        public string tbYStart;
        public string tbYEnd;

        /// <summary>
        /// Slope shared by all types. CalculateABParameters sets it, WriteAParameterToAllTypes
        /// writes it out, and CalculateBParameterFormulaForAllTypes uses it to derive each type's
        /// b, so it must be computed before that call.
        /// </summary>
        public double A;
        /// <summary>
        /// Intercept of the active type's two-point line, held apart from the per-type B values.
        /// </summary>
        public double B;
        // formula of b parameter for all types
        public string BFormula = "";
        /// <summary>
        /// Pressure-drop formula text as last set on every type by
        /// CalculateBParameterFormulaForAllTypes.
        /// </summary>
        public string PFormula = "";
        public string PFormulaValue = "";
        /// <summary>
        /// Regression result for b: X is the intercept and Y the slope against log10 of the width
        /// in millimetres.
        /// </summary>
        public MyPoint BFormulaCofficients;

        /// <summary>
        /// Starts with no types and an empty chart description; the caller adds the types.
        /// </summary>
        public ChartFamily()
        {
            this.chartFamilyTypes = new List<ChartFamilyType>();
            chartInformation = new ChartFamilyXML();
        }

        internal decimal CalculateSoundByBLFormula(MyPoint myPoint)
        {
            return (decimal) 0;
        }

   

        /// <summary>
        /// Stores the serialized chart description as text on every type and creates the text
        /// parameter on first use. Nothing is written when the document is not a family document or
        /// the serialized text is blank. Each type is made current in turn, and the last one
        /// processed stays current afterwards.
        /// </summary>
        public void SaveChartParameters(Document doc)
        {
            if (doc.IsFamilyDocument)
            {
                string content =ChartFamilyXML.SerializeToString(chartInformation);
                if (!string.IsNullOrWhiteSpace(content))
                {
                    FamilyManager familyMgr = doc.FamilyManager;
                    FamilyParameter param = null;
                    if (familyMgr.GetParameter(GlobalParameters.chartInformationFamilyDocParametrName) == null)
                    {
                        try
                        {
                            ParameterUtils.AddParameter(familyMgr, GlobalParameters.chartInformationFamilyDocParametrName,
                                BuiltInParameterGroup.INVALID , ParameterType.Text, false);
                        }
                        catch (Exception ex)
                        {

                            DebugUtils.WriteLine(ex);
                        }
                    }
                    foreach (ChartFamilyType chartFamilyType in chartFamilyTypes)
                    {
                        try
                        {
                            if (chartFamilyType.familyType!=null)
                            {
                                // In a family document, type values are read and written through
                                // the current type, so it is switched before each Set.
                                familyMgr.CurrentType = chartFamilyType.familyType;
                                param = familyMgr.GetParameter(GlobalParameters.chartInformationFamilyDocParametrName);
                                ParameterUtils.Set(familyMgr, param, content);
                            }
                        }
                        catch (Exception ex)
                        {
                            
                            DebugUtils.WriteLine(ex);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Records the chart XML file name on every type, the same way SaveChartParameters stores
        /// the XML itself; a blank name writes nothing.
        /// </summary>
        public void SaveChartXML(Document doc, string fileName)
        {
            if (doc.IsFamilyDocument && !string.IsNullOrWhiteSpace(fileName))
            {
                FamilyManager familyMgr = doc.FamilyManager;
                FamilyParameter param = null;
                if (familyMgr.GetParameter(GlobalParameters.chartInformationFileName) == null)
                {
                    try
                    {
                        ParameterUtils.AddParameter(familyMgr, GlobalParameters.chartInformationFileName,
                            BuiltInParameterGroup.INVALID, ParameterType.Text, false);
                    }
                    catch (Exception ex)
                    {

                        DebugUtils.WriteLine(ex);
                    }
                }
                foreach (ChartFamilyType chartFamilyType in chartFamilyTypes)
                {
                    try
                    {
                        if (chartFamilyType.familyType != null)
                        {
                            familyMgr.CurrentType = chartFamilyType.familyType;
                            param = familyMgr.GetParameter(GlobalParameters.chartInformationFileName);
                            ParameterUtils.Set(familyMgr, param, fileName);
                        }
                    }
                    catch (Exception ex)
                    {

                        DebugUtils.WriteLine(ex);
                    }
                }
            }
        }

        public void CreateChartParameters(Document doc)
        {
        }

        /// <summary>
        /// Takes the slope and intercept from the active type's two points: the returned MyPoint
        /// carries A in X and B in Y. A null activeFamilyType throws here.
        /// </summary>
        public void CalculateABParameters()
        {
            MyPoint pointk = activeFamilyType.CalculateABParameters();
            this.A = pointk.X;
            this.B = pointk.Y;
        }

        /// <summary>
        /// Makes sure a numeric a parameter exists, then copies the shared A into each type's A
        /// field and into its a value. Types are switched in list order and the last one stays
        /// current.
        /// </summary>
        public void WriteAParameterToAllTypes(Document doc)
        {
            if (doc.IsFamilyDocument)
            {
                FamilyManager familyMgr = doc.FamilyManager;
                FamilyParameter param = null;
                if (familyMgr.GetParameter(GlobalParameters.AParameterName) == null)
                {
                    try
                    {
                        ParameterUtils.AddParameter(familyMgr, GlobalParameters.AParameterName, BuiltInParameterGroup.INVALID
                            , ParameterType.Number
                            , false);
                    }
                    catch (Exception ex)
                    {
                        DebugUtils.WriteLine( ex);

                    }
                }
                foreach (ChartFamilyType chartFamilyType in chartFamilyTypes)
                {
                    try
                    {
                        if (chartFamilyType.familyType!=null)
                        {
                            // The in-memory copy is updated before the document write, so it
                            // changes even if that type's write fails.
                            chartFamilyType.A = A;
                            familyMgr.CurrentType = chartFamilyType.familyType;
                            param = familyMgr.GetParameter(GlobalParameters.AParameterName);
                            familyMgr.Set(param, A);
                        }
                    }
                    catch (Exception ex)
                    {
                        DebugUtils.WriteLine( ex);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one raw value, in Revit internal units, to the named parameter of every type. It
        /// does not create the parameter, so callers create it first; a failure on one type is
        /// logged and the loop goes on.
        /// </summary>
        public void WriteParameterToAllTypes(Document doc, string parameterName, double value)
        {
            if (doc.IsFamilyDocument)
            {
                FamilyManager familyMgr = doc.FamilyManager;
                FamilyParameter param = null;

                foreach (ChartFamilyType chartFamilyType in chartFamilyTypes)
                {
                    try
                    {
                        if (chartFamilyType.familyType != null)
                        {
                            familyMgr.CurrentType = chartFamilyType.familyType;
                            param = familyMgr.GetParameter(parameterName);
                            familyMgr.Set(param, value);
                        }
                    }
                    catch (Exception ex)
                    {
                        DebugUtils.WriteLine( ex);
                    }
                }
            }
        }

        /// <summary>
        /// Derives each type's b from its TypePointForB using the shared A, fits b linearly against
        /// log10 of the width, and sets the fit as the b_formula formula and the pressure-drop
        /// formula on every type. A must already hold the shared slope, and every type needs
        /// TypePointForB assigned.
        /// </summary>
        public void CalculateBParameterFormulaForAllTypes(Document doc)
        {
                // Creates every parameter the two formulas name before they are set, including the
                // help values that scale them.
                CreateAllNeededParameters(doc);

                List<MyPoint> myPoints = new List<MyPoint>();
                foreach (ChartFamilyType chartFamilyType in chartFamilyTypes)
                {
                    double d = chartFamilyType.GetDiameter();
                    // Converted to millimetres so the regression matches a width divided by a
                    // Length Help of 1 mm.
                    double ductSizeDouble = MyUnit.CovertFromAPI(DisplayUnitType.DUT_MILLIMETERS, d);
                   // Intercept of a line with slope A through the type's point in log-log space: b
                   // = log10(y) - A*log10(x). Example: A = 1 and the point (100, 1000) give 3 -
                   // 1*2 = 1.
                   double b = Math.Log10(chartFamilyType.TypePointForB.Y) - A * Math.Log10(chartFamilyType.TypePointForB.X);


                    chartFamilyType.B = b;
                    // WriteBParameter saves and restores the current type, so this loop leaves the
                    // current type unchanged.
                    chartFamilyType.WriteBParameter(doc);
                    // Regression input: x = log10(width in mm), y = b. A 200 mm type gives x ≈
                    // 2.301.
                    myPoints.Add(new MyPoint(Math.Log10(ductSizeDouble), b));



                }

                // The result gives intercept X and slope Y: b = X + Y * log(width).
                MyPoint resultPoint = NordeMex.Utilities.Regression.Regression.LinearRegression(myPoints, out _);
                // The sign is split off so that a negative slope reads as a subtraction. Example:
                // intercept 1.2 and slope -0.5 give "1.2 - 0.5 * log(Duct Width/ Length Help)".
                string sign = resultPoint.Y < 0 ? " - " : " + ";
                // The full-precision text is what goes into the family; the rounded copy below is
                // only kept in BFormula.
                string formula = resultPoint.X + sign + Math.Abs(resultPoint.Y) + " * log("
                    + GlobalParameters.ductWidthParameterName
                    + "/ Length Help)";

                // Rounded to 4 decimals for the stored text, so 1.234567 becomes 1.2346.
                this.BFormula = Math.Round(resultPoint.X, 4) + sign + Math.Abs(Math.Round(resultPoint.Y, 4)) + " * log("
                                + GlobalParameters.ductWidthParameterName
                                + "/ Length Help)";

                BFormulaCofficients = resultPoint;
                SetFamilyParameterFormulaForAllTypes(GlobalParameters.BFormulaParameterName, formula, doc);

                // Pressure drop = 10^(a*log(Air Flow/Flow Help) + b_formula) * Pressure Help,
                // which turns the log-log line back into a value. Dividing by Flow Help makes the
                // log argument a ratio of two airflows, and multiplying by Pressure Help gives the
                // result a pressure unit; both help values are set to 1 when first created.
                PFormula = "10 ^ (" + GlobalParameters.AParameterName + " * log("
                           + GlobalParameters.AirFlowParameterName
                           + " / " + GlobalParameters.FlowHelpParameterName + ") + "
                           + GlobalParameters.BFormulaParameterName + ") * "
                           + GlobalParameters.PressureHelpParameterName;
                SetFamilyParameterFormulaForAllTypes(GlobalParameters.AirPreassureDrop, PFormula, doc);
        }

        /// <summary>
        /// Creates the named numeric parameter if it is missing, then sets the same formula on
        /// every type. If Revit rejects the formula for one type, the error is logged and the other
        /// types are still tried.
        /// </summary>
        public void SetFamilyParameterFormulaForAllTypes(string parameterName, string formula, Document doc)
        {
            if (doc.IsFamilyDocument)
            {
                FamilyManager familyMgr = doc.FamilyManager;
                FamilyParameter param = null;
                if (familyMgr.GetParameter(parameterName) == null)
                {
                    try
                    {
                        ParameterUtils.AddParameter(familyMgr, parameterName, BuiltInParameterGroup.INVALID
                            , ParameterType.Number
                            , false);
                    }
                    catch (Exception ex)
                    {
                        DebugUtils.WriteLine(ex);
                    }
                }
                foreach (ChartFamilyType chartFamilyType in chartFamilyTypes)
                {
                    try
                    {
                        if (chartFamilyType.familyType != null)
                        {
                            familyMgr.CurrentType = chartFamilyType.familyType;
                            param = familyMgr.GetParameter(parameterName);
                            familyMgr.SetFormula(param, formula);
                        }
                    }
                    catch (Exception ex)
                    {
                        DebugUtils.WriteLine( ex);
                    }
                }
            }
        }

        /// <summary>
        /// Adds each parameter that the b and pressure-drop formulas reference, if it is not
        /// already present. Each help value is set to 1 (Length Help to 1 mm) only when its
        /// parameter is first created, so existing values are kept.
        /// </summary>
        public void CreateAllNeededParameters(Document doc)
        {
            if (doc.IsFamilyDocument)
            {
                FamilyManager familyMgr = doc.FamilyManager;
               

                if ( familyMgr.GetParameter(GlobalParameters.AParameterName) == null)
                {
                    // parameter a
                    try
                    {
                        ParameterUtils.AddParameter(familyMgr, GlobalParameters.AParameterName, BuiltInParameterGroup.INVALID
                            , ParameterType.Number
                            , false);
                    }
                    catch (Exception ex)
                    {
                        DebugUtils.WriteLine( ex);
                    }
                }
                if (familyMgr.GetParameter(GlobalParameters.BParameterName) == null)
                {
                    // parameter b
                    try
                    {
                        ParameterUtils.AddParameter(familyMgr, GlobalParameters.BParameterName, BuiltInParameterGroup.INVALID
                            , ParameterType.Number
                            , false);
                    }
                    catch (Exception ex)
                    {
                        DebugUtils.WriteLine( ex);
                    }
                }
                if (familyMgr.GetParameter(GlobalParameters.LengthHelpParameterName) == null)
                {
                    // parameter lengthhelp
                    try
                    {
                        ParameterUtils.AddParameter(familyMgr, GlobalParameters.LengthHelpParameterName, BuiltInParameterGroup.INVALID
                            , ParameterType.Length
                            , false);
                        // A Length Help of 1 mm makes log(Duct Width / Length Help) the log of the
                        // width in millimetres, as the b regression uses.
                        WriteParameterToAllTypes(doc, GlobalParameters.LengthHelpParameterName, MyUnit.CovertToAPI(1, DisplayUnitType.DUT_MILLIMETERS));
                    }
                    catch (Exception ex)
                    {
                        DebugUtils.WriteLine( ex);
                    }
                }
                if (familyMgr.GetParameter(GlobalParameters.BFormulaParameterName) == null)
                {
                    // parameter b_formula -used for calculations
                    try
                    {
                        ParameterUtils.AddParameter(familyMgr, GlobalParameters.BFormulaParameterName, BuiltInParameterGroup.INVALID
                            , ParameterType.Number
                            , false);
                    }
                    catch (Exception ex)
                    {
                        DebugUtils.WriteLine( ex);
                    }
                }
                if (familyMgr.GetParameter(GlobalParameters.AirFlowParameterName) == null)
                {
                    // parameter airflow
                    try
                    {
                        // Air Flow and Air Pressure Drop go into the mechanical airflow group; the
                        // help parameters and a, b and b_formula get no group.
                        ParameterUtils.AddParameter(familyMgr, GlobalParameters.AirFlowParameterName, BuiltInParameterGroup.PG_MECHANICAL_AIRFLOW
                            ,
                            ParameterType.HVACAirflow
                            , true);
                    }
                    catch (Exception ex)
                    {
                        DebugUtils.WriteLine( ex);
                    }
                }
                if (familyMgr.GetParameter(GlobalParameters.FlowHelpParameterName) == null)
                {
                    // parameter flowhelp
                    try
                    {
                        ParameterUtils.AddParameter(familyMgr, GlobalParameters.FlowHelpParameterName, BuiltInParameterGroup.INVALID
                            ,
                            ParameterType.HVACAirflow
                            , true);
                        // Runs inside the same try as the creation, so the value is not written if
                        // creation throws. The 1 is in Revit internal airflow units, not a display
                        // unit.
                        WriteParameterToAllTypes(doc, GlobalParameters.FlowHelpParameterName, 1);
                    }
                    catch (Exception ex)
                    {
                        DebugUtils.WriteLine( ex);
                    }
                }
                if (familyMgr.GetParameter(GlobalParameters.PressureHelpParameterName) == null)
                {
                    // parameter pressurehelp
                    try
                    {
                        ParameterUtils.AddParameter(familyMgr, GlobalParameters.PressureHelpParameterName, BuiltInParameterGroup.INVALID
                            ,
                            ParameterType.HVACPressure
                            , true);
                        // Pressure Help multiplies the pressure-drop formula, so a value of 1 in
                        // internal pressure units leaves the computed value unscaled.
                        WriteParameterToAllTypes(doc, GlobalParameters.PressureHelpParameterName, 1);
                    }
                    catch (Exception ex)
                    {
                        DebugUtils.WriteLine( ex);
                    }
                }
                if (familyMgr.GetParameter(GlobalParameters.AirPreassureDrop) == null)
                {
                    // parameter pressure drop
                    try
                    {
                        ParameterUtils.AddParameter(familyMgr, GlobalParameters.AirPreassureDrop, BuiltInParameterGroup.PG_MECHANICAL_AIRFLOW
                            , ParameterType.HVACPressure
                            , true);
                    }
                    catch (Exception ex)
                    {
                        DebugUtils.WriteLine( ex);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the type whose Duct Width in millimetres is nearest to dVAlue, which is also in
        /// millimetres, and returns that width in mm with its family type. Example: widths 100, 160
        /// and 200 with dVAlue 150 give distances 50, 10 and 50, so 160 is returned.
        /// </summary>
        public KeyValuePair<double, FamilyType> GetBestFittingDiameter(double dVAlue)
        {
            List<MyPointKeyValue> ld = new List<MyPointKeyValue>();
            foreach (ChartFamilyType chartFamilyType in this.chartFamilyTypes)
            {
                double d = chartFamilyType.GetDiameter();
                double ductSize = MyUnit.CovertFromAPI(DisplayUnitType.DUT_MILLIMETERS, d);
                // A width within 0.0001 mm counts as a match and ends the search before later
                // types are checked.
                if (Math.Abs(ductSize - dVAlue) < 0.0001)
                {
                    return new KeyValuePair<double, FamilyType>(ductSize, chartFamilyType.familyType);
                }
                else
                {
                    try
                    {
                        // Each candidate is stored with its distance in X, which the sort below
                        // orders by.
                        ld.Add(new MyPointKeyValue(Math.Abs(ductSize - dVAlue), new KeyValuePair<double, FamilyType>(ductSize, chartFamilyType.familyType)));
                    }
                    catch
                    {
                    }
                }
            }
            if (ld.Count == 1)
            {
                return ld[0].kvp;
            }
            else
            {
                // OrderBy is stable, so among equal distances the type listed first wins.
                ld = ld.OrderBy(x => x.X).ToList();
                return ld[0].kvp;
            }
        }
    }

    /// <summary>
    /// Chart data for one family type: two picked points that define its log-log line, the point
    /// used for its b, and the document and family type it writes to.
    /// </summary>
    public class ChartFamilyType
    {
        public double LwaStart;
        public double LwaEnd;
        [System.Xml.Serialization.XmlIgnore]
        public FamilyType familyType;
        public double A;
        public double B;
        [System.Xml.Serialization.XmlIgnore]
        public Document doc;
        public double diameter;
        private MyPoint valueP0;
        public bool isSetvalueP0 = false;
        private MyPoint valueP1;
        public bool isSetvalueP1 = false;
        private bool isAAndBCalculated;
        private MyPoint typePointForB;
        public bool isSettypePointForB = false;
        /// <summary>
        /// Assigning the point flags it as picked; the getter does not check the flag.
        /// </summary>
        public MyPoint ValueP0
        {
            get { return this.valueP0; }
            set
            {
                this.valueP0 = value;
                this.isSetvalueP0 = true; 
            }
        }
        public MyPoint ValueP1
        {
            get { return this.valueP1; }
            set
            {
                this.valueP1 = value; 
                this.isSetvalueP1 = true;
            }
        }

        /// <summary>
        /// True once both ValueP0 and ValueP1 have been assigned through their setters, even with
        /// null; it does not look at A or B.
        /// </summary>
        public bool IsAAndBCalculated
        {
            get { return this.isSetvalueP0 && isSetvalueP1; }

        }

        /// <summary>
        /// Point used, together with the family's shared slope, to derive this type's b.
        /// </summary>
        public MyPoint TypePointForB
        {
            get { return this.typePointForB; }
            set {
                this.typePointForB = value;
                this.isSettypePointForB = true;
            }
        }

         // used for reference to x and y coordinates
        public string name = "";
        // points that represent points for for a and b parameters chart type
        public MyPoint xyPoint; //reader coordinates
        public MyPoint logPoint; //logarytmic like ln(n) or log(n) 
        public MyPoint dbPoint; //database values these are the ones that are written to excel
        [System.Xml.Serialization.XmlIgnore]
        private ImageValueReader form;
        /// <summary>
        /// Leaves doc and familyType null. GetDiameter then returns 0, and WriteAParameter and
        /// WriteQParameter write nothing.
        /// </summary>
        public ChartFamilyType()
        {

        }
        public ChartFamilyType(Document doc, ImageValueReader forma)
        {
            this.doc = doc;
            this.form = forma;
        }

        public void CalulateAllParameters()
        {

        }

        /// <summary>
        /// Reads Duct Width for this type in Revit internal length units (feet) and caches it in
        /// diameter. Returns 0 when no family type is set, when the document is not a family
        /// document, or when the read fails, for example because the parameter is missing. This
        /// type stays current afterwards.
        /// </summary>
        public double GetDiameter()
        {
            try
            {
                if (this.familyType != null && doc.IsFamilyDocument)
                {
                    FamilyManager familyMgr = doc.FamilyManager;
                    familyMgr.CurrentType = this.familyType;


                    FamilyParameter param = familyMgr.GetParameter(GlobalParameters.ductWidthParameterName);
                    // AsDouble returns a nullable value; casting an empty one throws, and
                    // execution ends at the 0 return below.
                    double value = (double)familyType.AsDouble(param);
                    this.diameter = value;
                    return value;
                    


                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine( ex);
            }
            return 0;
        }

        private void LogPoints(List<MyPoint> points)
        {
            for (int i = 0; i < points.Count; i++)
            {
                points[i].Y = Math.Log10(points[i].Y);
                points[i].X = Math.Log10(points[i].X);
            }
        }
        /// <summary>
        /// Fits a line through the two picked points in log-log space: A is the slope and B the
        /// intercept. Example: P0 = (10, 100) and P1 = (100, 1000) give the logs (1, 2) and (2, 3),
        /// so A = 1 and B = 3 - 2*1 = 1. Two points with the same X make the denominator zero, so A
        /// becomes infinite or NaN.
        /// </summary>
        public MyPoint CalculateABParameters()
        {
            this.A = (Math.Log10(ValueP1.Y) - Math.Log10(ValueP0.Y)) / (Math.Log10(ValueP1.X) - Math.Log10(ValueP0.X));
            this.B = Math.Log10(ValueP1.Y) - Math.Log10(ValueP1.X) * this.A;
            return new MyPoint(this.A,this.B);
        }
        /// <summary>
        /// Writes the given value to this type's a parameter, creating the parameter if it is
        /// missing, then switches back to the type that was current before.
        /// </summary>
        public void WriteAParameter(double parameterAValue)
        {
            try
            {
                if (this.familyType != null && doc.IsFamilyDocument)
                {
                    FamilyManager familyMgr = doc.FamilyManager;
                    FamilyType tempFamilyType = familyMgr.CurrentType;
                    familyMgr.CurrentType = this.familyType;

                    if (familyMgr.GetParameter(GlobalParameters.AParameterName) == null)
                    {
                        try
                        {
                            ParameterUtils.AddParameter(familyMgr, GlobalParameters.AParameterName, BuiltInParameterGroup.INVALID
                                , ParameterType.Number
                                , false);
                        }
                        catch (Exception ex)
                        {
                            DebugUtils.WriteLine(ex);
                        }
                    }
                    FamilyParameter param = familyMgr.GetParameter(GlobalParameters.AParameterName);
                    ParameterUtils.Set(familyMgr, param, parameterAValue);

                    familyMgr.CurrentType = tempFamilyType;

                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(ex);
            }
        }
        /// <summary>
        /// Writes this type's B to its b parameter in the given document and creates the parameter
        /// if it is missing. The previously current type is switched back afterwards, and any error
        /// is swallowed without logging.
        /// </summary>
        public void WriteBParameter(Document docu)
        {
            try
            {
                if (this.familyType != null && docu.IsFamilyDocument)
                {
                    FamilyManager familyMgr = docu.FamilyManager;
                    FamilyType tempFamilyType = familyMgr.CurrentType;
                    familyMgr.CurrentType = this.familyType;
                    FamilyParameter param = null;
                    if (familyMgr.GetParameter(GlobalParameters.BParameterName) == null)
                    {

                        try
                        {
                            // A SubTransaction has to run inside a transaction the caller has
                            // already opened.
                            SubTransaction st = new SubTransaction(docu);
                            st.Start();
                            param = ParameterUtils.AddParameter(familyMgr, GlobalParameters.BParameterName, BuiltInParameterGroup.INVALID
                                , ParameterType.Number
                                , false);
                            st.Commit();
                        }
                        catch (Exception ex)
                        { }

                    }
                    else
                    {
                        param = familyMgr.GetParameter(GlobalParameters.BParameterName);
                    }

                    ParameterUtils.Set(familyMgr, param, this.B);

                    familyMgr.CurrentType = tempFamilyType;

                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Writes an airflow value, in Revit internal units, to this type's Air Flow parameter,
        /// creating it in the mechanical airflow group if it is missing, then restores the
        /// previously current type.
        /// </summary>
        internal void WriteQParameter(double parameterValue)
        {
            try
            {
                if (this.familyType != null && doc.IsFamilyDocument)
                {
                    FamilyManager familyMgr = doc.FamilyManager;
                    FamilyType tempFamilyType = familyMgr.CurrentType;
                    familyMgr.CurrentType = this.familyType;

                    if (familyMgr.GetParameter(GlobalParameters.AirFlowParameterName) == null)
                    {
                        // parameter airflow
                        try
                        {
                            ParameterUtils.AddParameter(familyMgr, GlobalParameters.AirFlowParameterName, BuiltInParameterGroup.PG_MECHANICAL_AIRFLOW
                                , ParameterType.HVACAirflow
                                , true);
                        }
                        catch (Exception ex)
                        {
                            DebugUtils.WriteLine( ex);
                        }
                    }

                    FamilyParameter param = familyMgr.GetParameter(GlobalParameters.AirFlowParameterName);
                    ParameterUtils.Set(familyMgr, param, parameterValue);

                    familyMgr.CurrentType = tempFamilyType;

                }
            }
            catch (Exception ex)
            {

            }
        }
    }

    /// <summary>
    /// Plain data holder for a per-type A and B, a width, a family type and chart points; it has no
    /// behaviour.
    /// </summary>
    public class DiameterClass
    {
        public DiameterClass()
        {

        }

        public double A;
        public double B;
        public double diameter;
        public FamilyType familyType;
        // points that represent points for for a and b parameters chart type

        public MyPoint xyPoint; //reader coordinates
        public MyPoint logPoint; //logarytmic like ln(n) or log(n) 
        public MyPoint dbPoint; //database values these are the ones that are written to excel

    }

    /// <summary>
    /// Weighted multiple linear regression solved through the normal equations. Regress fills the
    /// coefficients and statistics, and the properties only return what the last call left.
    /// </summary>
    public class LinearRegressionn
    {

        /// <summary>
        /// After Regress, the coefficient covariance: the inverse of the normal matrix scaled by
        /// the residual variance.
        /// </summary>
        private double[,] V;
        /// <summary>
        /// Fitted coefficients, one per row of X.
        /// </summary>
        public double[] C;
        /// <summary>
        /// Standard errors of the coefficients: square roots of V's diagonal.
        /// </summary>
        public double[] SEC;
        /// <summary>
        /// 1 - (residual sum of squares / total sum of squares about the weighted mean).
        /// </summary>
        private double RYSQ;
        private double SDV;
        private double FReg;
        private double[] Ycalc;
        private double[] DY;


        /// <summary>
        /// Set to 9.999999e06 when the fit is almost exact; see Regress.
        /// </summary>
        public double FisherF
        {
            get
            {
                return FReg;
            }
        }


        public double CorrelationCoefficient
        {
            get
            {
                return RYSQ;
            }
        }


        public double StandardDeviation
        {
            get
            {
                return SDV;
            }
        }


        public double[] CalculatedValues
        {
            get
            {
                return Ycalc;
            }
        }


        public double[] Residuals
        {
            get
            {
                return DY;
            }
        }


        public double[] Coefficients
        {
            get
            {
                return C;
            }
        }


        public double[] CoefficientsStandardError
        {
            get
            {
                return SEC;
            }
        }

        public double[,] VarianceMatrix
        {
            get
            {
                return V;
            }
        }

        /// <summary>
        /// X is laid out as [coefficient, observation], so a fit y = c0 + c1*x puts a row of ones
        /// in X[0,*] and the x values in X[1,*]. W holds one weight per observation. Returns false
        /// when there are too few observations or the normal matrix cannot be inverted.
        /// </summary>
        public bool Regress(double[] Y, double[,] X, double[] W)
        {
            int m = Y.Length;
            // Coefficient count taken from the array size. Example: 5 observations with a 2x5 X
            // give nc = 2 and n = 3 degrees of freedom.
            int nc = (X.Length / m);
            int n = m - nc;

            Ycalc = new double[m];
            DY = new double[m];

            // There must be more observations than coefficients. Ycalc and DY are already fresh
            // zero arrays when this returns false.
            if (n < 1)
                return false;

            V = new double[nc, nc];
            C = new double[nc];
            SEC = new double[nc];
            double[] Z = new double[nc];

            // Clear Matricies
            int j;
            for (j = 0; j < nc; j++)
            {
                int i;
                for (i = 0; i < nc; i++)
                {
                    V[j, i] = 0.0;
                }
            }

            // Build Normal Equations

            for (j = 0; j < nc; j++)
            {
                // Set Up Matrix
                int i;
                for (i = 0; i < nc; i++)
                {
                    V[j, i] = 0.0;
                    int k;
                    for (k = 0; k < m; k++)
                    {
                        // Normal matrix entry: the sum over all observations of w*x_j*x_i.
                        V[j, i] = V[j, i] + W[k] * X[j, k] * X[i, k];
                    } // next(k);
                } // next(i);

                // Set Up Column Vector

                Z[j] = 0.0;
                int k2;
                for (k2 = 0; k2 < m; k2++)
                {
                    // Right-hand side: the sum of w*x_j*y.
                    Z[j] = Z[j] + W[k2] * X[j, k2] * Y[k2];
                } // next(k2);
            }

            // Solve for Regression Coefficients
            if (!SymmetricMatrixInvert(V))
                return false;
            // V now holds the inverse, so C = V⁻¹·Z solves the normal equations.
            for (j = 0; j < nc; j++)
            {
                C[j] = 0;
                int i;
                for (i = 0; i < nc; i++)
                {
                    C[j] = C[j] + V[j, i] * Z[i];
                } // next(i);
            } // next(j);

            double SumY = 0;
            double SSTReg = 0;
            double MeanY = 0;
            double SumW = 0;
            for (int k = 0; k < m; k++)
            {
                MeanY = MeanY + W[k] * Y[k];
                SumW = SumW + W[k];
            }
            // Weighted mean of Y, which the total sum of squares is measured around.
            MeanY = MeanY / SumW;

            for (int i = 0; i < m; i++)
            {
                Ycalc[i] = 0;
                for (int k = 0; k < nc; k++)
                {
                    Ycalc[i] = Ycalc[i] + C[k] * X[k, i];
                } // next(k);
                // Residuals are taken as fitted minus observed.
                DY[i] = Ycalc[i] - Y[i];
                SumY = SumY + W[i] * (Y[i] - MeanY) * (Y[i] - MeanY);
                SSTReg = SSTReg + W[i] * DY[i] * DY[i];
            } // next(i);

            // Residual variance per degree of freedom.
            double var2 = (SSTReg / n);

            RYSQ = 1 - SSTReg / (SumY);
            // Fixed large F used when RYSQ is at least 0.9999999, where 1 - RYSQ would be near
            // zero.
            FReg = 9.999999e06; // improvises the fisher test;
            if (RYSQ < 0.9999999)
            {
                // F = R²/(1 - R²) * n/(nc - 1). Example: RYSQ = 0.9, n = 3 and nc = 2 give 9 * 3 =
                // 27.
                FReg = RYSQ / (1 - RYSQ) * n / (nc - 1);
            }  // end if improvise on Fisher Test

            SDV = Math.Sqrt(var2);

            // Multiply the result by the their scalar product
            // of their respective weights to get individual SD

            for (j = 0; j < nc; j++)
            {
                int k;
                for (k = 0; k < nc; k++)
                {
                    // Scaling the inverse by the residual variance turns it into the coefficient
                    // covariance.
                    V[j, k] = V[j, k] * var2;
                } // next(k);
                SEC[j] = Math.Sqrt(V[j, j]);
            } // next(j);
            // Parameters SEC and V are standard deviations of Cefficients

            return true;

        }

        /// <summary>
        /// Inverts the symmetric matrix V in place. Each step pivots on the largest remaining
        /// diagonal entry and updates only the upper triangle; the lower triangle is filled by
        /// mirroring at the end. Returns false, with V partly changed, when every remaining
        /// diagonal entry is zero. Example: the 1x1 matrix [4] becomes [0.25].
        /// </summary>
        public bool SymmetricMatrixInvert(double[,] V)
        {
            // V must be square; its side length is taken from the total element count.
            int nC = (int)Math.Sqrt(V.Length); //number of coefficients
            double[] X = new double[nC];
            double[] Y = new double[nC];
            double[] W = new double[nC];
            double absDiagonal;
            int I;
            int J;
            int i;
            int j;
            int k;

            int K;
            for (K = 0; K < nC; K++)
            {
                // W marks the diagonals not yet used as pivots: 1 until a diagonal has been
                // pivoted, then 0.
                W[K] = 1;
            } // end loop ( K)
            I = 0;
            k = 0;
            while (k < nC)
            {
                double BIG = 0;
                int j1 = 0;
                while (j1 < nC)
                {
                    absDiagonal = Math.Abs(V[j1, j1]);
                    if ((absDiagonal > BIG && W[j1] != 0))
                    {
                        BIG = absDiagonal;
                        I = j1;
                    }
                    j1 = j1 + 1;
                }
                if (BIG == 0)
                {
                    return false;
                }
                // end if
                W[I] = 0;
                // Pivot step: the reciprocal of the pivot goes into Y, and the pivot row and
                // column are cleared before the rank-one update below.
                Y[I] = 1 / V[I, I];
                X[I] = 1;
                V[I, I] = 0;
                if (I != 0)
                {
                    for (i = 0; i < I; i++)
                    {
                        X[i] = V[i, I];
                        // The sign depends on whether row i has already been pivoted.
                        if (W[i] == 0) { Y[i] = V[i, I] * Y[I]; } else { Y[i] = -V[i, I] * Y[I]; }
                        V[i, I] = 0;
                    } // end loop (i)
                } // end if

                if (I + 1 < nC)
                {
                    for (i = I + 1; i < nC; i++)
                    {
                        if (W[i] != 0) { X[i] = V[I, i]; } else { X[i] = -V[I, i]; }
                        Y[i] = -V[I, i] * Y[I];
                        V[I, i] = 0;
                    } // end loop (i)
                } // end if
                for (i = 0; i < nC; i++)
                {
                    for (j = i; j < nC; j++)
                    {
                        // Rank-one update of the upper triangle only, with j starting at i.
                        V[i, j] = V[i, j] + X[i] * Y[j];
                    } // end loop ( j)
                } // end loop (i)
                k = k + 1;
            } // end loop (k)
            J = nC;
            i = nC - 1;
            // Copies each upper-triangle entry to its mirror below the diagonal, working upward
            // from the last row.
            for (j = 1; j < nC; j++)
            {
                J = J - 1;
                i = i - 1;

                for (int k1 = 0; k1 <= i; k1++)
                {
                    V[J, k1] = V[k1, J];
                } // end loop (k1)
            } // end loop (j)


            return true;

        }



        public double RunTest(double[] X)
        {
            int runs = 1;
            int n1 = 0;
            int n2 = 0;
            if (X[0] > 0) { n1 = 1; } else { n2 = 1; }
            for (int i = 1; i < X.Length; i++)
            {
                if (X[i] > 0) { n1++; } else { n2++; }
                if (X[i] * X[i - 1] < 0) { runs++; }
            }

            return 1.00;


        }


    }
}
