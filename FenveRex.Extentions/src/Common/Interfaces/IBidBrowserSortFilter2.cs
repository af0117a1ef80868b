/*
 * Exposes a settable SortFilterController2 for a browser to share.
 */
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;

namespace FenveRex.Extentions.Common.Interfaces
{
    public interface IBidBrowserSortFilter2
    {
        SortFilterController2 SortFilterController { get; set; }
    }
}
