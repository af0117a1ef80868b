/*
 * Holds the shared-parameter group name used when creating sort-mark parameters.
 */
namespace FenveRex.Extentions.Common.Controls.SortMark
{
    public static class SortMarkGlobalParameters
    {
        public static string SortMarkSharedParameterGroup = "SortMark";
    }
}
