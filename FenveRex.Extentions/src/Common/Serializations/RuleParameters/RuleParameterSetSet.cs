using System.Collections.Generic;
using System.Data;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Common.Serializations.RuleParameters
{
    /// <summary>
    /// A named list of rule parameter sets (the configurations of a multi-configuration tool), saved as
    /// name.set.xml in the add-in's settings folder beside the sets' own files.
    /// </summary>
    public class RuleParameterSetSet
    {
        public string Name;
        public List<RuleParameterSet> RuleParameterSets = new List<RuleParameterSet>();

        public void Serialize(string name)
        {
            ApplicationData.SerializeXml(this, name + ".set.xml");
        }

        /// <summary>
        /// Reads the list saved under name (or from fullPath where given); defaultSet where there is none. Each
        /// set's parameters get their data types and tables back as RuleParameterSet.Deserialize gives them.
        /// </summary>
        public static RuleParameterSetSet Deserialize(string name, string fullPath, DataSet dataTables, Document document, RuleParameterSetSet defaultSet)
        {
            RuleParameterSetSet result = null;
            try
            {
                result = (fullPath == null
                    ? ApplicationData.DeserializeXml(typeof(RuleParameterSetSet), name + ".set.xml")
                    : ApplicationData.DeserializeXmlFromPath(typeof(RuleParameterSetSet), fullPath)) as RuleParameterSetSet;
            }
            catch { }
            if (result == null || result.RuleParameterSets == null)
                return defaultSet;
            foreach (RuleParameterSet set in result.RuleParameterSets)
                foreach (RuleParameter rp in set.RuleParameters)
                {
                    if (document != null)
                        rp.SetDataFromSerialization(document);
                    else
                        rp.SetDataType();
                    if (rp.DataSource != null && dataTables != null && rp.DataSource.DataTableName != null
                        && dataTables.Tables.Contains(rp.DataSource.DataTableName))
                        rp.DataSource.SetData(dataTables.Tables[rp.DataSource.DataTableName], RuleParameterSet.Selected_TableName);
                }
            return result;
        }
    }
}
