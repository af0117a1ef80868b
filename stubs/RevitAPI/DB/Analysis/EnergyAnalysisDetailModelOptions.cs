// Stand-in for Autodesk.Revit.DB.Analysis.EnergyAnalysisDetailModelOptions (Revit): how the energy
// analysis model is built. The stand-in's model has no curtain systems or shading surfaces, so
// both options only keep their values.
namespace Autodesk.Revit.DB.Analysis
{
    public class EnergyAnalysisDetailModelOptions
    {
        public bool SimplifyCurtainSystems { get; set; }

        public bool IncludeShadingSurfaces { get; set; }
    }
}
