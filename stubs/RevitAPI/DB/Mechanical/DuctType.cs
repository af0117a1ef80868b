// Stand-in for Autodesk.Revit.DB.Mechanical.DuctType (Revit): a duct type; its family name (Round Duct,
// Rectangular Duct, Oval Duct) tells its shape.
namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctType : MEPCurveType
    {
    }
}
