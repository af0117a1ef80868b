/*
 * Holds three location mark captions as const strings. The compiler copies const values into every
 * caller, so changing a value requires rebuilding the code that uses it.
 */
namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands
{
    public static class FramingLocationGlobalConstants
    {
        public const string FramingLocationMark =
                "Location Mark";

        public const string FramingStartLocationMark =
                "Start Location Mark";

        public const string FramingEndLocationMark =
                "End Location Mark";
    }
}
