// Stand-in for Autodesk.Revit.DB.CopyPasteOptions (Revit): the options of copying elements between documents
// (ElementTransformUtils.CopyElements); the stand-in has none to set.
namespace Autodesk.Revit.DB
{
    public class CopyPasteOptions
    {
    }
}
