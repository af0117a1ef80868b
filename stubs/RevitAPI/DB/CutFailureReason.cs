// Stand-in for Autodesk.Revit.DB.CutFailureReason (Revit API): why a solid-solid cut can't be made
// (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum CutFailureReason
    {
        CutAllowed = 0,
        CutAlreadyExists = 1,
        OppositeCutExists = 2,
        CutNotAppropriateForElements = 3
    }
}
