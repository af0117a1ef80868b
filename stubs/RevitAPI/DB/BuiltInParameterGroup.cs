// Stand-in for Autodesk.Revit.DB.BuiltInParameterGroup: the groups parameters are shown under (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum BuiltInParameterGroup
    {
        INVALID = -1,
        PG_IDENTITY_DATA = -5000100,
        PG_DATA = -5000175
    }
}
