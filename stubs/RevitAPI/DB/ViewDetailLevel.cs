// Stand-in for Autodesk.Revit.DB.ViewDetailLevel (Revit API), with Revit's numeric values.
namespace Autodesk.Revit.DB
{
    public enum ViewDetailLevel
    {
        Undefined = 0,
        Coarse = 1,
        Medium = 2,
        Fine = 3
    }
}
