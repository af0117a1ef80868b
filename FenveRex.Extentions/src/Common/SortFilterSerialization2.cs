using FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance;

namespace FenveRex.Extentions.Common
{
    /// <summary>
    /// The sort and row filter of the element browsers (Modify2, Modify3) as they save them: the
    /// BID data form's SortFilterSerialization under the name these browsers' files carry.
    /// </summary>
    public class SortFilterSerialization2 : SortFilterSerialization
    {
    }
}
