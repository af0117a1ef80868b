using Autodesk.Revit.DB;

namespace FenveRex.Extentions.MEP.SystemElementsWalker
{
    /// <summary>
    /// The built-in parameters the walker reads, as numbers (the walker casts them back to
    /// BuiltInParameter): the system classification, the velocity of a duct (of a pipe as the
    /// fallback), the fluid density of a piping system and the pressure drop of a pipe (of a duct
    /// as the fallback).
    /// </summary>
    internal static class mep_ids
    {
        public const int E_RBSSystemClassification = (int)BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM;
        public const int RBS_VELOCITY = (int)BuiltInParameter.RBS_VELOCITY;
        public const int RBS_CALCULATED_AIR_FINAL_VELOCITY_PARAM = (int)BuiltInParameter.RBS_PIPE_VELOCITY_PARAM;
        public const int RBS_PIPING_FLUID_DENSITY = (int)BuiltInParameter.RBS_PIPE_FLUID_DENSITY_PARAM;
        public const int RBS_PRESSURE_DROP_PARAM = (int)BuiltInParameter.RBS_PIPE_PRESSUREDROP_PARAM;
        public const int RBS_DUCT_STATIC_PRESSURE_DROP_PARAM = (int)BuiltInParameter.RBS_PRESSURE_DROP;
    }
}
