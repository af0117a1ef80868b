namespace FenveRex.Extentions.MySchema
{
    /// <summary>
    /// The extensible-storage schema in which RvtPersistence keeps its key/value data set on the
    /// project information element: the schema and its one text field share this name.
    /// </summary>
    public class RvtPersistenceSchemaData
    {
        public const string SchemaName = "RvtPersistenceSchemaData";
    }
}
