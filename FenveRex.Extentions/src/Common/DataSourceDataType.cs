namespace FenveRex.Extentions.Common
{
    /// <summary>
    /// The type of a data source.
    /// </summary>
    public enum DataSourceDataType
    {
        /// <summary>
        /// No data source type has been set.
        /// </summary>
        Undefined = 0,
        DataSet = 1,
    }
}
