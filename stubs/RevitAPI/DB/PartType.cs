// Stand-in for Autodesk.Revit.DB.PartType: the MEP part type of a family (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum PartType
    {
        Undefined = -1
    }
}
