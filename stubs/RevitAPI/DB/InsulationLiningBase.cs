// Stand-in for Autodesk.Revit.DB.InsulationLiningBase (Revit): insulation or lining on a pipe, duct
// or fitting (its host).
namespace Autodesk.Revit.DB
{
    public class InsulationLiningBase : Element
    {
        public ElementId HostElementId { get; set; } = ElementId.InvalidElementId;
    }
}
