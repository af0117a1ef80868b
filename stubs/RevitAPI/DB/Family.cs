// Stand-in for Autodesk.Revit.DB.Family: a loaded family, with its symbols.
namespace Autodesk.Revit.DB
{
    public class Family : Element
    {
    }
}
