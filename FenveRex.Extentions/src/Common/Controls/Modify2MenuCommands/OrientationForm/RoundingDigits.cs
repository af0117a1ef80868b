/*
 * Rounding choices whose numeric value equals the number of decimal places. Each carries a
 * Localized key and a fallback caption.
 */
namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationForm
{
    public enum RoundingDigits
    {
        [Localized("globalCaption0DecPlaces", "0 decimal placess")]
        Zero = 0,

        [Localized("globalCaption1DecPlaces", "1 decimal placee")]
        One = 1,

        [Localized("globalCaption2DecPlaces", "2 decimal placess")]
        Two = 2
    }
}
