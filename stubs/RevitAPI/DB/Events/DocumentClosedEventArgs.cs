// Stand-in for Autodesk.Revit.DB.Events.DocumentClosedEventArgs (Revit): what Application.DocumentClosed
// hands its handlers after a document closed (the project reads nothing from it).
namespace Autodesk.Revit.DB.Events
{
    public class DocumentClosedEventArgs : System.EventArgs
    {
        internal DocumentClosedEventArgs() { }
    }
}
