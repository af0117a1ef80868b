// Stand-in for Autodesk.Revit.DB.Material: a material.
namespace Autodesk.Revit.DB
{
    public class Material : Element
    {
    }
}
