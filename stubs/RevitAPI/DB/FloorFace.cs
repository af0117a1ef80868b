// Stand-in for Autodesk.Revit.DB.FloorFace (Revit API).
namespace Autodesk.Revit.DB
{
    public enum FloorFace
    {
        Top = 0,
        Bottom = 1
    }
}
