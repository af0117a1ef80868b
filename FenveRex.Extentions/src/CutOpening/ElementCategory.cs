/*
 * The element categories handled when cutting openings: ducts, pipe systems, cable trays, conduits
 * and IFC elements. Each carries a Localized key and a fallback caption.
 */
using FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationForm;

namespace FenveRex.Extentions.CutOpening
{
   public enum ElementCategory
    {
        /// <summary>
        /// None is 0, so a default-initialized ElementCategory reads as None.
        /// </summary>
        [Localized("globalCaptptionNone", "None")]
        None = 0,

        [Localized("globalCaptionRectangularDuct", "Rectangular Duct")]
        RectangularDuct = 1,

        [Localized("globalCaptionRoundDuct", "Round Duct")]
        RoundDuct = 2,

        [Localized("globalCaptionPipesFireProtection", "Pipes: Fire Protection")]
        PipesFireProtection = 3,

        [Localized("globalCaptionPipesPlumbing", "Pipes: Plumbing")]
        PipesPlumbing = 4,

        [Localized("globalCaptionPipesSanitary", "Pipes: Sanitary")]
        PipesSanitary = 5,

        [Localized("globalCaptionPipesHeating", "Pipes: Heating")]
        PipesHeating = 6,

        [Localized("globalCaptionCableTrays", "Cable Trays")]
        CableTrays = 7,

        [Localized("globalCaptionConduits", "Conduits")]
        Conduits = 8,

        /// <summary>
        /// The trailing comma after the last member is allowed in C# and has no effect.
        /// </summary>
        [Localized("globalCaptionIFCElement", "IFC Element")]
        IfcElement = 9,
    }
}
