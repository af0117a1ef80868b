// Stand-in for the host's Autodesk.Revit.DB.IFailuresPreprocessor (Revit): handles the failures a
// transaction posts before they reach the user. The stand-in's transactions post none.
namespace Autodesk.Revit.DB
{
    public interface IFailuresPreprocessor
    {
    }
}
