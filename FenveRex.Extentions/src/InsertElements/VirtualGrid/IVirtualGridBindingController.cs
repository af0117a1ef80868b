using System.Collections.Generic;

namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// Brings the group that a virtual grid is bound to into line with the grid's points; gives the
    /// group's members, or null where the group could not be updated.
    /// </summary>
    public interface IVirtualGridBindingController
    {
        List<InsertedElement> CheckBinding(IVirtualGridManager vgManger);
    }
}
