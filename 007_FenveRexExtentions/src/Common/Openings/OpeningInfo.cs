namespace FenveRex.Extentions.Common.Openings
{
    /// <summary>
    /// The stored information of an opening, which the element browser's openings mode carries in
    /// its rows (the opening info column) and tree tags. Its members come with the openings (step 9)
    /// that read and write them.
    /// </summary>
    public class OpeningInfo
    {
    }
}
