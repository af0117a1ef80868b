using System;
using System.Data;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.Serializations.RuleParameters;
using FenveRex.Extentions.Utilities.InterferenceCheck.Enums;

namespace FenveRex.Extentions.Utilities.InterferenceCheck.Controllers
{
    /// <summary>
    /// The rules of the interference check, one row per rule with the rule sheet's columns
    /// (InterferenceCheckConstants: Guid, RelatedCategory, RelatedCategory1, Shape, Active, RuleParameterSet
    /// holding the rule's RuleParameterSet). A rule applies to the elements of its related categories (category
    /// ids) and gives the clearance body (InterferenceRun) with its sizes.
    /// </summary>
    public class InterferenceCheckController
    {
        public DataTable Rules;

        public InterferenceCheckController(DataTable rules)
        {
            Rules = rules;
        }

        /// <summary>
        /// The key (Guid) of the first active rule whose related categories hold the category; null where none does.
        /// </summary>
        public string GetKeyByRelatedCategory4AllCategories(int categoryId)
        {
            if (Rules == null)
                return null;
            foreach (DataRow row in Rules.Rows)
            {
                if (!Convert.ToBoolean(row[InterferenceCheckConstants.Active_FieldName]))
                    continue;
                if (IsCategory(row[InterferenceCheckConstants.RelatedCategory_FieldName], categoryId)
                    || IsCategory(row[InterferenceCheckConstants.RelatedCategory1_FieldName], categoryId))
                    return Convert.ToString(row[InterferenceCheckConstants.Guid_FieldName]);
            }
            return null;
        }

        /// <summary>
        /// Whether the rule's body can be built at the element: every shape at a point-placed element, the
        /// cylinder (a sleeve) also along a curve-placed one.
        /// </summary>
        public bool CheckLocation(string key, Element element)
        {
            if (element.Location is LocationPoint)
                return true;
            return element.Location is LocationCurve && GetShape(key) == SolidProfileShape.Cilinder;
        }

        public SolidProfileShape GetShape(string key)
        {
            return (SolidProfileShape)Enum.Parse(typeof(SolidProfileShape), Convert.ToString(GetRule(key)[InterferenceCheckConstants.Shape_FieldName]));
        }

        public RuleParameterSet GetRuleParameterSet(string key)
        {
            return GetRule(key)[InterferenceCheckConstants.RuleParameterSet_FieldName] as RuleParameterSet;
        }

        private DataRow GetRule(string key)
        {
            foreach (DataRow row in Rules.Rows)
                if (Convert.ToString(row[InterferenceCheckConstants.Guid_FieldName]) == key)
                    return row;
            return null;
        }

        private static bool IsCategory(object value, int categoryId)
        {
            int id;
            return value != null && int.TryParse(Convert.ToString(value), out id) && id == categoryId;
        }
    }
}
