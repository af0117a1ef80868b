// Stand-in for Autodesk.Revit.DB.ConnectorType (Revit): the kind of a connector (the host's numeric
// values; only the members the suite names, with End, which the stand-in's connectors are).
namespace Autodesk.Revit.DB
{
    public enum ConnectorType
    {
        Invalid = 0,
        End = 1,
        Curve = 2,
        Logical = 4,
        Reference = 8
    }
}
