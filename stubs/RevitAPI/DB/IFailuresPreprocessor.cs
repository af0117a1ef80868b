// Stand-in for the host's Autodesk.Revit.DB.IFailuresPreprocessor (Revit): handles the failures a
// transaction posts before they reach the user; a transaction hands them to it when it commits. The
// stand-in's transactions post none.
namespace Autodesk.Revit.DB
{
    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }
}
