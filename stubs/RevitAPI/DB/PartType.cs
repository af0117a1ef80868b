// Stand-in for Autodesk.Revit.DB.PartType (Revit): the MEP part type of a family (the host's numeric
// values; only the members that the suite and the stand-in name).
namespace Autodesk.Revit.DB
{
    public enum PartType
    {
        Undefined = -1,
        Elbow = 5,
        Tee = 6,
        Transition = 7,
        Cross = 8,
        Cap = 9,
        TapAdjustable = 11,
        Union = 13,
        Damper = 23
    }
}
