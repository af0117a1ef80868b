namespace NordeMex.ElementExtentions
{
    using Autodesk.Revit.DB;

    /// <summary>
    /// A parameter definition seen as one of its kinds (the form that 007 calls).
    /// </summary>
    public static class DefinitionExtentions
    {
        /// <summary>
        /// The definition as the given kind (InternalDefinition, ExternalDefinition), or null when
        /// it is of another kind.
        /// </summary>
        public static T As<T>(this Definition definition) where T : Definition
        {
            return definition as T;
        }
    }
}
