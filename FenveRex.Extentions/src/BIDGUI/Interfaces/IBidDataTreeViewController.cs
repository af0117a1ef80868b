/*
 * Extends the tree view controller contract with a settable UcBidData control for the tree to work
 * with.
 */
using FenveRex.Extentions.BIDGUI.UserControls;

namespace FenveRex.Extentions.BIDGUI.Interfaces
{
    public interface IBidDataTreeViewController : ITreeViewController
    {
        UcBidData BidData { get; set; }
    }
}
