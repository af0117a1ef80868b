/*
 * Holds one ordering entry for a field: its name, the group it appears in, and its position there.
 * GetFilter gives the document field position 0 in Common.
 */
using NordeMex.ElementExtentions;

namespace FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance
{
    public class FieldOrderParameter
    {
        
        public string fieldNameInGroup;
        public string fieldGroupAppearance;
        public int orderIndexInGroup;

        public FieldOrderParameter(string fieldNameInGroup, string fieldGroupAppearance, int orderIndexInGroup)
        {
            this.fieldNameInGroup = fieldNameInGroup;
            this.fieldGroupAppearance = fieldGroupAppearance;
            this.orderIndexInGroup = orderIndexInGroup;
        }

       
    }
}
