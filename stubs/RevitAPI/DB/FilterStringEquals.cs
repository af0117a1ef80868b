// Stand-in for Autodesk.Revit.DB.FilterStringEquals: the string equals the rule's string.
namespace Autodesk.Revit.DB
{
    public class FilterStringEquals : FilterStringRuleEvaluator
    {
        internal override bool Evaluate(string value, string ruleString, bool caseSensitive)
        {
            return string.Equals(value, ruleString, caseSensitive ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
