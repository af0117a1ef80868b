// Stand-in for Autodesk.Revit.DB.Events.DocumentClosingEventArgs (Revit): what Application.DocumentClosing
// hands its handlers before a document closes (the project reads nothing from it).
namespace Autodesk.Revit.DB.Events
{
    public class DocumentClosingEventArgs : System.EventArgs
    {
        internal DocumentClosingEventArgs() { }
    }
}
