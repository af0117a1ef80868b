/*
 * The result of storing a change: None (0), Inserted or Updated.
 */
namespace FenveRex.Extentions.Common.Openings
{
    public enum ElementChangeTypeResult
    {
        None = 0,
        Inserted = 1,
        Updated = 2
    }
}
