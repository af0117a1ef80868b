/*
 * Selects which reference, bottom, center or top, an elevation is measured at. Each member carries
 * a Localized caption. Values start at 1, so 0 is unnamed.
 */
using FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationForm;

namespace FenveRex.Extentions.CutOpening
{
    public enum CalculationType
    {
        [Localized("globalCaptionCalculationTypeBottom", "Bottom")]
        Bottom = 1,

        [Localized("globalCaptionCalculationTypeCenter", "Center")]
        Center = 2,

        [Localized("globalCaptionCalculationTypeTop", "Top")]
        Top = 3
    }
}
