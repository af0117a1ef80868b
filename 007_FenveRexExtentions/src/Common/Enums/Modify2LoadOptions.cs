namespace FenveRex.Extentions.Common.Enums
{
    /// <summary>
    /// Partial loads only part of the data.
    /// </summary>
    public enum Modify2LoadOptions
    {
        Undefined = 0,

        Partial = 1
    }
}
