/*
 * Exposes a settable SortFilterController3 for a browser to share.
 */
using FenveRex.Extentions.Common.Controls.Modify3.Controllers;

namespace FenveRex.Extentions.Common.Controls.Modify3.Interfaces
{
    public interface IBidBrowserSortFilter3
    {
       SortFilterController3 SortFilterController { get; set; }
    }
}
