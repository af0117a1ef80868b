using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.MEP.Common.Peristance
{
    /// <summary>
    /// The hangers of one host inserted by one rule instance (InsertedElementInfoHostUpdateHellper
    /// groups them), so that they can be removed together before the rule inserts them again.
    /// </summary>
    public class InsertedElementInfoUpdateRuleHellper
    {
        public string RuleInstanceGUID { get; set; }

        public InsertedElementInfo Info { get; set; }

        public List<FamilyInstance> Hangers { get; set; }

        public InsertedElementInfoUpdateRuleHellper()
        {
            Hangers = new List<FamilyInstance>();
        }

        /// <summary>
        /// The group takes the rule instance of its first hanger.
        /// </summary>
        public void Add(FamilyInstance hanger, InsertedElementInfo ie)
        {
            if (hanger == null || ie == null)
                return;
            if (Info == null)
            {
                Info = ie;
                RuleInstanceGUID = ie.RuleInsatnceGUID;
            }
            Hangers.Add(hanger);
        }

        /// <summary>
        /// Deletes the group's hangers that are still in the document (needs an open transaction).
        /// </summary>
        public void DeleteHangers(Document doc)
        {
            foreach (FamilyInstance hanger in Hangers)
            {
                if (hanger != null && doc.GetElement(hanger.Id) != null)
                    doc.Delete(hanger.Id);
            }
            Hangers.Clear();
        }
    }
}
