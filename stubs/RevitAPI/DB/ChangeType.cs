// Stand-in for the host's Autodesk.Revit.DB.ChangeType (Revit): the kind of change an updater's
// trigger waits for (Element.GetChangeTypeAny, ...ElementAddition, ...ElementDeletion, ...).
namespace Autodesk.Revit.DB
{
    public class ChangeType
    {
        internal ChangeType(string kind) { Kind = kind; }

        // Stand-in only: "Any", "ElementAddition", "ElementDeletion", "Geometry" or "Calculation".
        public string Kind { get; private set; }

        // Both kinds of change ("ElementDeletion|ElementAddition").
        public static ChangeType ConcatenateChangeTypes(ChangeType changeType1, ChangeType changeType2)
        {
            return new ChangeType(changeType1.Kind + "|" + changeType2.Kind);
        }
    }
}
