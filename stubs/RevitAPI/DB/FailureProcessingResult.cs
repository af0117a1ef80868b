// Stand-in for the host's Autodesk.Revit.DB.FailureProcessingResult (Revit): what a failures
// preprocessor tells the transaction to do with the failures it was handed.
namespace Autodesk.Revit.DB
{
    public enum FailureProcessingResult
    {
        Continue = 0,
        ProceedWithCommit = 1,
        ProceedWithRollBack = 2,
        WaitForUserInput = 3
    }
}
