// Stand-in for Autodesk.Revit.DB.RoutingPreferenceManager (Revit): the routing preferences of a pipe
// or duct type: per rule group, an ordered list of rules naming a segment or fitting type, and the
// preferred junction.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class RoutingPreferenceManager
    {
        private readonly Dictionary<RoutingPreferenceRuleGroupType, List<RoutingPreferenceRule>> _rules =
            new Dictionary<RoutingPreferenceRuleGroupType, List<RoutingPreferenceRule>>();

        internal RoutingPreferenceManager(ElementId ownerId)
        {
            OwnerId = ownerId;
        }

        public ElementId OwnerId { get; private set; }

        public PreferredJunctionType PreferredJunctionType { get; set; }

        public int GetNumberOfRules(RoutingPreferenceRuleGroupType groupType)
        {
            return Rules(groupType).Count;
        }

        public RoutingPreferenceRule GetRule(RoutingPreferenceRuleGroupType groupType, int index)
        {
            List<RoutingPreferenceRule> rules = Rules(groupType);
            if (index < 0 || index >= rules.Count)
                throw new Autodesk.Revit.Exceptions.ArgumentException("There is no rule at this index.");
            return rules[index];
        }

        public void AddRule(RoutingPreferenceRuleGroupType groupType, RoutingPreferenceRule rule)
        {
            Rules(groupType).Add(rule);
        }

        // The part of the first rule, in order, whose criteria accept every size of the conditions.
        public ElementId GetMEPPartId(RoutingPreferenceRuleGroupType groupType, RoutingConditions conditions)
        {
            RoutingPreferenceRule rule = Rules(groupType).FirstOrDefault(r => conditions.Sizes.All(r.Accepts));
            return rule == null ? ElementId.InvalidElementId : rule.MEPPartId;
        }

        private List<RoutingPreferenceRule> Rules(RoutingPreferenceRuleGroupType groupType)
        {
            List<RoutingPreferenceRule> rules;
            if (!_rules.TryGetValue(groupType, out rules))
                _rules[groupType] = rules = new List<RoutingPreferenceRule>();
            return rules;
        }
    }
}
