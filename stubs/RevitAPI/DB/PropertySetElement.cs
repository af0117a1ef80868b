// Stand-in for Autodesk.Revit.DB.PropertySetElement: an element that holds a set of properties, such as
// a material's structural asset (its density among its parameters).
namespace Autodesk.Revit.DB
{
    public class PropertySetElement : Element
    {
    }
}
