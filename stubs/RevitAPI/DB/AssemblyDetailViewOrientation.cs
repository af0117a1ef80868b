// Stand-in for Autodesk.Revit.DB.AssemblyDetailViewOrientation: the orientation of an assembly detail view (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum AssemblyDetailViewOrientation
    {
        HorizontalDetail = 0,
        DetailSectionA = 1,
        DetailSectionB = 2,
        ElevationTop = 3,
        ElevationBottom = 4,
        ElevationLeft = 5,
        ElevationRight = 6
    }
}
