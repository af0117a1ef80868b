// Stand-in for Autodesk.Revit.DB.AssemblyInstance: an assembly: a named set of member elements.
namespace Autodesk.Revit.DB
{
    public class AssemblyInstance : Element
    {
    }
}
