namespace FenveRex.Extentions.Forms
{
    /// <summary>
    /// The ElementId parameter that ties a door or its type to its assembly type (the windows' is WindowsAssemblyName's).
    /// </summary>
    public static class DoorAssemblyName
    {
        public const string AssemblyParameterName = "Door Assembly Type";
    }
}
