using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.Serializations.RuleParameters;

namespace FenveRex.Extentions.IFC
{
    /// <summary>
    /// Settings of the IFC to native conversion: the insulation thickness (per side) that an
    /// imported pipe or duct includes in its outer size and that the native element leaves out.
    /// </summary>
    public static class ConstantsIfc
    {
        public const string PipeInsulationThickness_ParameterName = "PipeInsulationThickness";
        public const string DuctInsulationThicknessRectangular_ParameterName = "DuctInsulationThicknessRectangular";
        public const string DuctInsulationThicknessRound_ParameterName = "DuctInsulationThicknessRound";
        public const string DuctInsulationThicknessOval_ParameterName = "DuctInsulationThicknessOval";

        /// <summary>
        /// The settings in use; null until InitDefault or the configuration sets them.
        /// </summary>
        public static RuleParameterSet ParameterSet;

        /// <summary>
        /// Sets (and returns) the default settings: no insulation on any shape.
        /// </summary>
        public static RuleParameterSet InitDefault(Document doc)
        {
            RuleParameterSet set = new RuleParameterSet();
            set.AddRuleParameter(doc, PipeInsulationThickness_ParameterName, Tallenex.Mui.Localization.GetString("globalCaptionPipeInsulationThickness"), UnitType.UT_Length, 0.0, null);
            set.AddRuleParameter(doc, DuctInsulationThicknessRectangular_ParameterName, Tallenex.Mui.Localization.GetString("globalCaptionDuctInsulationThicknessRectangular"), UnitType.UT_Length, 0.0, null);
            set.AddRuleParameter(doc, DuctInsulationThicknessRound_ParameterName, Tallenex.Mui.Localization.GetString("globalCaptionDuctInsulationThicknessRound"), UnitType.UT_Length, 0.0, null);
            set.AddRuleParameter(doc, DuctInsulationThicknessOval_ParameterName, Tallenex.Mui.Localization.GetString("globalCaptionDuctInsulationThicknessOval"), UnitType.UT_Length, 0.0, null);
            ParameterSet = set;
            return set;
        }
    }
}
