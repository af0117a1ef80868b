using System;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.Revit.DB;
using FenveRex.UnitUtilities;

namespace FenveRex.Extentions.Common.Serializations.RuleParameters
{
    /// <summary>
    /// A named list of rule parameters, as a settings form shows them (one caption and one value
    /// column). Values are read by parameter name; a missing parameter or an unreadable value
    /// gives the default the caller passes.
    /// </summary>
    public class RuleParameterSet
    {
        public List<RuleParameter> RuleParameters = new List<RuleParameter>();

        public int CaptionWidth = 200;

        public int ValueWidth = 90;

        public RuleParameterSet()
        { }

        public RuleParameter GetRuleParameter(string name)
        {
            if (RuleParameters == null)
                return null;
            return RuleParameters.Find(x => x.Name == name);
        }

        /// <summary>
        /// Adds a length-like value: it is kept in internal units (ValueDouble) and shown in the
        /// document's display units (ValueString).
        /// </summary>
        public RuleParameter AddRuleParameter(Document doc, string name, string caption, UnitType unitType, double value, string format)
        {
            RuleParameter rp = new RuleParameter();
            rp.Name = name;
            rp.Caption = caption;
            rp.SetValueDouble(doc, unitType, value);
            if (format != null)
                rp.Format = format;
            if (RuleParameters == null)
                RuleParameters = new List<RuleParameter>();
            RuleParameters.Add(rp);
            return rp;
        }

        public string GetValueString(string name)
        {
            RuleParameter rp = GetRuleParameter(name);
            return rp != null ? rp.ValueString : null;
        }

        /// <summary>
        /// The value as written (ValueString), read as a number.
        /// </summary>
        public double GetValueDouble(string name, double defaultValue)
        {
            double value;
            string s = GetValueString(name);
            if (s != null && (double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out value) ||
                double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
                return value;
            return defaultValue;
        }

        /// <summary>
        /// The value in internal units (ValueDouble) of a parameter that has a unit type; without
        /// one, the written value.
        /// </summary>
        public double GetValueDouble1(string name, double defaultValue)
        {
            RuleParameter rp = GetRuleParameter(name);
            if (rp == null)
                return defaultValue;
            if (rp.UnitType != null)
                return rp.ValueDouble;
            return GetValueDouble(name, defaultValue);
        }

        /// <summary>
        /// The written value in the document's display units, converted to internal units.
        /// </summary>
        public double GetValueDouble(Document doc, UnitType unitType, string name, double defaultValue)
        {
            if (GetRuleParameter(name) == null)
                return defaultValue;
            double value = GetValueDouble(name, double.NaN);
            if (double.IsNaN(value))
                return defaultValue;
            return MyUnit.CovertToAPI(value, doc, unitType);
        }

        public int GetValueInteger(string name, int defaultValue)
        {
            int value;
            string s = GetValueString(name);
            if (s != null && int.TryParse(s, out value))
                return value;
            return defaultValue;
        }

        public bool GetValueBoolean(string name)
        {
            bool value;
            string s = GetValueString(name);
            return s != null && bool.TryParse(s, out value) && value;
        }
    }
}
