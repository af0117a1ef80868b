namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// What a virtual grid places: supply or return diffusers, or sprinklers (read from the grid
    /// family's type parameter, see VirtualGridSubcomponent.GetGridType).
    /// </summary>
    public enum VirtualGridType
    {
        Supply,
        Return,
        Sprinkler
    }
}
