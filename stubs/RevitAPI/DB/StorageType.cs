// Stand-in for the host's Autodesk.Revit.DB.StorageType (Revit): how a parameter stores its value.
namespace Autodesk.Revit.DB
{
    public enum StorageType
    {
        None = 0,
        Integer = 1,
        Double = 2,
        String = 3,
        ElementId = 4
    }
}
