using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using FenveRex.Extentions.Utilities;
using ConfigAppDomain = FenveRex.NetworkLicense.ExtentionFunctions.ConfigAppDomain;

namespace FenveRex.Extentions.InsertElements.ByCategory.RulesConfiguration
{
    /// <summary>
    /// The insertion rules that the family types of the insertion browser may be placed by, read from
    /// FamilySymbolController.RulesConfigurationFileName.
    /// </summary>
    [XmlRoot("RulesConfiguration", IsNullable = false)]
    public class RulesConfiguration
    {
        public List<RulesConfigurationItem> Items = new List<RulesConfigurationItem>();

        /// <summary>
        /// Reads the file from the user's settings folder, else the one in the component library; an
        /// empty configuration where neither can be read.
        /// </summary>
        public static RulesConfiguration Deserialize()
        {
            RulesConfiguration result = null;
            try
            {
                result = ApplicationData.DeserializeXml(typeof(RulesConfiguration), FamilySymbolController.RulesConfigurationFileName) as RulesConfiguration;
                if (result == null)
                {
                    string libraryFile = Path.Combine(ConfigAppDomain.GetComponentLibaryPathToMetricOrImperial(), FamilySymbolController.RulesConfigurationFileName);
                    result = ApplicationData.DeserializeXmlFromPath(typeof(RulesConfiguration), libraryFile) as RulesConfiguration;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" RulesConfiguration.Deserialize()  ", ex);
            }
            if (result == null)
                result = new RulesConfiguration();
            if (result.Items == null)
                result.Items = new List<RulesConfigurationItem>();
            return result;
        }

        /// <summary>
        /// The rules for elements related to relatedCategory (rules for every category, RelatedCategoryId -1,
        /// included) that place a family of the given hosting kind, in file order.
        /// </summary>
        public List<RulesConfigurationItem> GetRules(Category relatedCategory, FamilyHostingBehavior familyHostingBehavior)
        {
            return Items.Where(x => x.HostingBehavior == familyHostingBehavior
                && (x.RelatedCategoryId == -1 || (relatedCategory != null && relatedCategory.Id.IntegerValue == x.RelatedCategoryId)))
                .ToList();
        }
    }
}
