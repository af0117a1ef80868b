// Stand-in for Autodesk.Revit.DB.ConnectorProfileType (Revit): the profile shape of a connector (the
// host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum ConnectorProfileType
    {
        Invalid = -1,
        Round = 0,
        Rectangular = 1,
        Oval = 2
    }
}
