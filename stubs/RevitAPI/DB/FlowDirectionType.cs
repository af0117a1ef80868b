// Stand-in for Autodesk.Revit.DB.FlowDirectionType (Revit): the flow direction of a connector (the
// host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum FlowDirectionType
    {
        Bidirectional = 0,
        In = 1,
        Out = 2
    }
}
