using System;
using FenveRex.Extentions.Common.Serializations.RuleParameters;
using FenveRex.Extentions.InsertElements.InsertElements;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.InsertElements.ByCategory.RulesConfiguration
{
    /// <summary>
    /// One insertion rule: its name, the rule that runs it, the related elements' category
    /// (a BuiltInCategory value, -1 for every category) and hosting kind it applies to, and its
    /// parameter values. Serialized with the rules file and onto the elements it placed.
    /// </summary>
    public class RulesConfigurationItem
    {
        public Guid Id;
        public string RuleName;
        public ElementInserRulesType RuleType;
        public int RelatedCategoryId = -1;
        public FamilyHostingBehavior HostingBehavior;
        public RuleParameterSet RuleParameters = new RuleParameterSet();

    }
}
