// Stand-in for Autodesk.Revit.DB.Part (Revit): a part made by dividing a layered element; its
// geometry is an element's geometry.
namespace Autodesk.Revit.DB
{
    public class Part : Element
    {
    }
}
