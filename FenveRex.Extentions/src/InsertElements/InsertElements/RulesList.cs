/*
 * Defines the XML shape read from RulesList.xml by InsertElementsControler.GetRulesList: a
 * "RulesList" root holding a list of items, each pairing an ElementInserRulesType rule with an
 * mlCode string.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using FenveRex.Extentions.Common;
using Autodesk.Revit.DB.Structure;
using FenveRex.Extentions.Common.Serializations;
using NordeMex.Utilities;
using FenveRex.ExcelReader;
using System.Windows.Forms;
using FenveRex.Extentions.Common.Serializations.RuleParameters;
using NordeMex.DebugUtilities;
using FenveRex.Extentions.Common.StorageClasses;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.InsertElements.InsertElements
{
    [XmlRootAttribute("RulesList", IsNullable = false)]
    public class RulesList
    {
        public List<RulesListItem> Rules;

    }

    public class RulesListItem
    {
        public ElementInserRulesType Rule;
        public string mlCode;
    }
}
