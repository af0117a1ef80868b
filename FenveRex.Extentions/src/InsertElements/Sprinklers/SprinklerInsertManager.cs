using FenveRex.Extentions.InsertElements.VirtualGrid;

namespace FenveRex.Extentions.InsertElements.Sprinklers
{
    /// <summary>
    /// Places the sprinklers of a virtual grid, the way the diffusers are placed.
    /// </summary>
    public class SprinklerInsertManager : DiffuserInsertManager
    {
    }
}
