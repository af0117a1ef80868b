/*
 * Exposes one static string, chartReaderConfiguration, for diffuser code.
 */
namespace FenveRex.Extentions.MEP.Global
{
    public static class GlobalDiffusersParameters
    {
        public static string chartReaderConfiguration = "T4R_ChartReaderConfiguration";
    }
}
