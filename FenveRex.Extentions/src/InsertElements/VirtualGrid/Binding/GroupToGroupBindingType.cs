namespace FenveRex.Extentions.InsertElements.VirtualGrid.Binding
{
    /// <summary>
    /// Which way a group is bound to another: the group's objects to the other's placeholder (a
    /// virtual grid), or a placeholder to the other's objects.
    /// </summary>
    public enum GroupToGroupBindingType
    {
        ObjectToPalceHolder,
        PlaceHolderToObject
    }
}
