namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// Positions of the fixed columns in a row of the browser's table (ElementsToDataTable adds the
    /// element's column first).
    /// </summary>
    public enum BidFieldsElementPisition
    {
        Element = 0
    }
}
