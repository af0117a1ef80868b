/*
 * Opening shapes, Round = 1 and Rectangle = 2, each with a Localized caption. The default value 0
 * is unnamed.
 */
using FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationForm;

namespace FenveRex.Extentions.CutOpening
{
    public enum OpeningShape
    {
        [Localized("globalCaptionRound", "Round")]
        Round = 1,
        [Localized("globalCaptionRectangle", "Rectangle")]
        Rectangle = 2
    }
}
