// Stand-in for Autodesk.Revit.DB.FilterStringRule: a string parameter compared with a string.
namespace Autodesk.Revit.DB
{
    public class FilterStringRule : FilterRule
    {
        private readonly ParameterValueProvider valueProvider;
        private readonly FilterStringRuleEvaluator evaluator;
        private readonly string ruleString;
        private readonly bool caseSensitive;

        public FilterStringRule(ParameterValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString, bool caseSensitive)
        {
            this.valueProvider = valueProvider;
            this.evaluator = evaluator;
            this.ruleString = ruleString;
            this.caseSensitive = caseSensitive;
        }

        internal override bool Matches(Element element)
        {
            Parameter parameter = valueProvider.Find(element);
            return parameter != null && parameter.StorageType == StorageType.String
                && evaluator.Evaluate(parameter.AsString() ?? string.Empty, ruleString, caseSensitive);
        }
    }
}
