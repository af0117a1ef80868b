// Stand-in for Autodesk.Revit.DB.FamilyHostingBehavior: types of host a family is placed on (the
// host's numeric values; NotHosting is the older name of None).
namespace Autodesk.Revit.DB
{
    public enum FamilyHostingBehavior
    {
        None = 0,
        NotHosting = 0,
        Wall = 1,
        Floor = 2,
        Ceiling = 3,
        Roof = 4,
        Face = 5
    }
}
