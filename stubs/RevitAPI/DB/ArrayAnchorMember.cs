// Stand-in for Autodesk.Revit.DB.ArrayAnchorMember: which member of an array is placed at the given translation; First is the older name of Second (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum ArrayAnchorMember
    {
        First = 0,
        Last = 1
    }
}
