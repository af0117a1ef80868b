// Stand-in for Autodesk.Revit.DB.FilterStringRuleEvaluator: how a string rule compares.
namespace Autodesk.Revit.DB
{
    public abstract class FilterStringRuleEvaluator
    {
        internal abstract bool Evaluate(string value, string ruleString, bool caseSensitive);
    }
}
