// Stand-in for Autodesk.Revit.DB.MaterialFunctionAssignment: the function of a compound structure layer (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum MaterialFunctionAssignment
    {
        None = 0,
        Structure = 1,
        Insulation = 3,
        Membrane = 6
    }
}
