// Stand-in for Autodesk.Revit.DB.GroupType: the type of a group, which gives the group its name.
namespace Autodesk.Revit.DB
{
    public class GroupType : ElementType
    {
    }
}
