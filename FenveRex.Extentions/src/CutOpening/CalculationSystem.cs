/*
 * Selects the coordinate reference system, Shared, Project or Level, for calculations. Each member
 * has a Localized key and a fallback caption. Numbering starts at 1, so 0 matches no member.
 */
using FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationForm;

namespace FenveRex.Extentions.CutOpening
{
    public enum CalculationSystem
    {
        [Localized("globalCaptionCalculationSystemShared", "Shared")]
        Shared = 1,
        [Localized("globalCaptionCalculationSystemProject", "Project")]
        Project = 2,
        [Localized("globalCaptionCalculationSystemLevel", "Level")]
        Level = 3,
    }
}
