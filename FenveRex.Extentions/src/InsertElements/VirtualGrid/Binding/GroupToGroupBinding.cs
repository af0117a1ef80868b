namespace FenveRex.Extentions.InsertElements.VirtualGrid.Binding
{
    /// <summary>
    /// The binding of a group to another group, by the other group's id; kept with each element's
    /// grid data (MepSchemaSubclass, serialized as XML), hence the empty constructor and settable
    /// properties.
    /// </summary>
    public class GroupToGroupBinding
    {
        public GroupToGroupBinding()
        {
        }

        public GroupToGroupBinding(GroupToGroupBindingType bindingType, string bindsToGroup)
        {
            BindingType = bindingType;
            BindsToGroup = bindsToGroup;
        }

        public GroupToGroupBindingType BindingType { get; set; }

        /// <summary>The id of the group that this group is bound to.</summary>
        public string BindsToGroup { get; set; }
    }
}
