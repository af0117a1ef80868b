// Stand-in for Autodesk.Revit.DB.HostObjAttributes: the type of a host object, with its compound structure.
namespace Autodesk.Revit.DB
{
    public class HostObjAttributes : ElementType
    {
    }
}
