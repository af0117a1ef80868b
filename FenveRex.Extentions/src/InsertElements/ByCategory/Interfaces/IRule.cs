using System.Collections.Generic;
using NordeMex.ElementExtentions;

namespace FenveRex.Extentions.InsertElements.ByCategory.Interfaces
{
    /// <summary>
    /// An insertion rule (ByCategory.Rules): Init takes the family type to insert (with its selected
    /// RulesConfigurationItem) and the related elements, and gives the rule ready to run or null;
    /// Execute inserts and tells whether it did.
    /// </summary>
    public interface IRule
    {
        IRule Init(ElementInfoCS elementInfo4Symbol, List<ElementInfoCS> relatedElements);

        bool Execute();
    }
}
