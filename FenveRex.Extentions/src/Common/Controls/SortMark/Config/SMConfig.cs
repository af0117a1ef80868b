using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using FenveRex.Extentions.Common.FormSettings;
using Tallenex.Mui;

namespace FenveRex.Extentions.Common.Controls.SortMark.Config
{
    /// <summary>
    /// A sort and numbering configuration (a preset, saved as XML): the sort levels, how the
    /// numbers are formed and the enum marks of configurable parameters. The parameter that
    /// receives the marks and the host data are set for each run and not saved.
    /// </summary>
    public class SMConfig
    {
        /// <summary>
        /// The text parameter that holds the data of the elements sorted along a model curve.
        /// </summary>
        public const string ElementDataParameterName = "SortMarkElementData";

        private string _parameterName = "";
        private SMPredefinedParameters _predefinedParameters = new SMPredefinedParameters("");
        private UIApplication _uiApp;

        public string ConfigurationName { get; set; }
        /// <summary>
        /// Identifies a preset shipped in the library once it is copied to the user's folder.
        /// </summary>
        public string ConfigurationUID { get; set; }
        public int CategoryId { get; set; }
        public List<SMSortParameter> SortParameters { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public int StartNumber { get; set; }
        public int Step { get; set; }
        /// <summary>
        /// The least number of digits; shorter numbers get leading zeros.
        /// </summary>
        public int Digits { get; set; }
        /// <summary>
        /// Elements with equal sort values share a number and get a sub-number after the separator.
        /// </summary>
        public bool UseSubNumbering { get; set; }
        public string SubNumberSeparator { get; set; }
        public SerializableDictionary<string, SMEnum> Enums { get; set; }

        [XmlIgnore]
        public bool EnableSubNumbering { get; set; }
        [XmlIgnore]
        public bool EnableEnums { get; set; }
        [XmlIgnore]
        public bool SortByLines { get; private set; }
        [XmlIgnore]
        public List<SortCurvesData> SortCurves { get; private set; }

        /// <summary>
        /// The parameter that receives the marks; setting it renames ParameterSortMark.
        /// </summary>
        [XmlIgnore]
        public string ParameterName
        {
            get { return _parameterName; }
            set
            {
                _parameterName = value;
                _predefinedParameters = new SMPredefinedParameters(value);
            }
        }

        [XmlIgnore]
        public SMPredefinedParameters PredefinedParameters
        {
            get { return _predefinedParameters; }
            set { _predefinedParameters = value; }
        }

        public SMConfig()
        {
            ConfigurationName = "";
            ConfigurationUID = Guid.NewGuid().ToString();
            SortParameters = new List<SMSortParameter>();
            Prefix = "";
            Suffix = "";
            StartNumber = 1;
            Step = 1;
            Digits = 1;
            SubNumberSeparator = ".";
            Enums = new SerializableDictionary<string, SMEnum>();
            SortByLines = true;
        }

        public SMConfig(Category category, string parameterName) : this()
        {
            CategoryId = category.Id.IntegerValue;
            ParameterName = parameterName;
        }

        /// <summary>
        /// The values the tool works out itself, offered beside the elements' parameters.
        /// </summary>
        public SMParameters GetBuildInParameters()
        {
            var p = PredefinedParameters;
            var parameters = new SMParameters();
            parameters.AddRange(new[]
            {
                p.ParameterPositionX, p.ParameterPositionMinusX, p.ParameterPositionY, p.ParameterPositionMinusY,
                p.ParameterPositionZ, p.ParameterPositionMinusZ, p.ParameterHostLevel, p.ParameterLevelName,
                p.ParameterLevelNumber, p.ParameterLevelElevation, p.ParameterElementUniqueId
            });
            if (SortByLines)
            {
                parameters.Add(p.ParameterByModelLines);
            }
            return parameters;
        }

        public void SetSortByLines(bool sortByLines)
        {
            SortByLines = sortByLines;
        }

        /// <summary>
        /// Drops the order along model lines from the offered parameters when it is switched off,
        /// and the sort levels whose parameter is not offered; the others take the offered entry.
        /// </summary>
        public void FixAndRemoveNonAvailableParams(SMParameters availableParameters)
        {
            if (!SortByLines)
            {
                availableParameters.Remove(PredefinedParameters.ParameterByModelLines);
            }
            SortParameters.RemoveAll(s => s.Parameter == null || !availableParameters.Contains(s.Parameter));
            foreach (SMSortParameter sortParameter in SortParameters)
            {
                sortParameter.Parameter = availableParameters[availableParameters.IndexOf(sortParameter.Parameter)];
            }
        }

        /// <summary>
        /// The host of the run, which picks the model curves; clears the curves of a former run.
        /// </summary>
        public void SetData(UIApplication uiApp)
        {
            _uiApp = uiApp;
            SortCurves = null;
        }

        public bool IsConfigurableParameter(SMParameter param)
        {
            return EnableEnums && Enums != null && Enums.ContainsKey(param.ID());
        }

        /// <summary>
        /// The user picks the model curves in order; each element goes to the nearest curve and the
        /// elements of a curve are ordered along it. The mark of an element is the curve's number and
        /// its place on the curve, so sorting by the mark follows the curves in order.
        /// </summary>
        public void PickSortCurves(List<Element> elements)
        {
            SortCurves = new List<SortCurvesData>();
            // Esc on the pick cancels the numbering (the command ends Cancelled).
            IList<Reference> references = _uiApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, new SMModelCurvesFilter(this),
                Localization.GetString("SortMark_PickSortCurves", "Pick the model lines to number along, in order"));
            Document document = _uiApp.ActiveUIDocument.Document;
            foreach (Reference reference in references)
            {
                var curve = document.GetElement(reference) as ModelCurve;
                if (curve != null && GetPickSortCurvesDataItem(curve) == null)
                {
                    SortCurves.Add(new SortCurvesData { Curve = curve, Elements = new List<ElementData>() });
                }
            }
            if (SortCurves.Count == 0)
            {
                return;
            }
            var parameters = new Dictionary<ElementData, double>();
            foreach (Element element in elements)
            {
                XYZ point = GetLocationPoint(element);
                if (point == null)
                {
                    continue;
                }
                SortCurvesData nearest = SortCurves.OrderBy(c => c.Curve.GeometryCurve.Distance(point)).First();
                var data = new ElementData { Element = element, ElementUID = element.UniqueId };
                parameters[data] = nearest.Curve.GeometryCurve.Project(point).Parameter;
                nearest.Elements.Add(data);
            }
            for (int c = 0; c < SortCurves.Count; c++)
            {
                List<ElementData> ordered = SortCurves[c].Elements.OrderBy(e => parameters[e]).ToList();
                for (int i = 0; i < ordered.Count; i++)
                {
                    ordered[i].SMmark = (c + 1).ToString("D4") + "-" + (i + 1).ToString("D6");
                }
                SortCurves[c].Elements = ordered;
            }
        }

        /// <summary>
        /// The mark of the element's place along the picked curves; null when it is on none.
        /// </summary>
        public string GetPickSortCurvesDataMark(Element element)
        {
            if (SortCurves == null)
            {
                return null;
            }
            ElementData data = SortCurves.SelectMany(c => c.Elements).FirstOrDefault(e => e.Element.Id == element.Id);
            return data == null ? null : data.SMmark;
        }

        /// <summary>
        /// The sort curve data of a model curve already picked; null for any other element.
        /// </summary>
        public SortCurvesData GetPickSortCurvesDataItem(Element element)
        {
            return SortCurves == null ? null : SortCurves.FirstOrDefault(c => c.Curve.Id == element.Id);
        }

        private static XYZ GetLocationPoint(Element element)
        {
            if (element.Location is LocationPoint)
            {
                return ((LocationPoint)element.Location).Point;
            }
            if (element.Location is LocationCurve)
            {
                return ((LocationCurve)element.Location).Curve.GetEndPoint(0);
            }
            return null;
        }
    }
}
