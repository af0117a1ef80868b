// Stand-in for Autodesk.Revit.DB.ElementTransformUtils: moving, rotating and copying elements.
namespace Autodesk.Revit.DB
{
    public static class ElementTransformUtils
    {
    }
}
