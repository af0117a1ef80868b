// Stand-in for Autodesk.Revit.DB.ViewDuplicateOption: how a view is duplicated (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum ViewDuplicateOption
    {
        Duplicate = 0,
        AsDependent = 1,
        WithDetailing = 2
    }
}
