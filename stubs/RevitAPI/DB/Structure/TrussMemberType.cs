// Stand-in for Autodesk.Revit.DB.Structure.TrussMemberType: the kind of a truss member (the older names TopChord and BottomChord) (the host's numeric values).
namespace Autodesk.Revit.DB.Structure
{
    public enum TrussMemberType
    {
        TopChord = 1,
        BottomChord = 2
    }
}
