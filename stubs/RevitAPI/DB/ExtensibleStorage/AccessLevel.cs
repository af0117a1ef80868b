// Stand-in for Autodesk.Revit.DB.ExtensibleStorage.AccessLevel (Revit's numeric values).
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel
    {
        Public = 1,
        Vendor = 2,
        Application = 3
    }
}
