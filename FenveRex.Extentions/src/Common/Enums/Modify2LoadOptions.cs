namespace FenveRex.Extentions.Common.Enums
{
    /// <summary>
    /// Partial loads only part of the data.
    /// </summary>
    public enum Modify2LoadOptions
    {
        Undefined = 0,

        Partial = 1,

        // The browser opens on the selected elements (its default).
        LoadSelectedElements = 2
    }
}
