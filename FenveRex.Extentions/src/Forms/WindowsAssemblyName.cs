namespace FenveRex.Extentions.Forms
{
    /// <summary>
    /// Names of the window assemblies: the text that an assembly family's name holds (the category browser lists
    /// such families for replacing) and the ElementId parameter that ties a window or its type to its assembly type.
    /// </summary>
    public static class WindowsAssemblyName
    {
        public const string AssemblyNameConst = "Assembly";
        public const string AssemblyParameterName = "Assembly Type";
    }
}
