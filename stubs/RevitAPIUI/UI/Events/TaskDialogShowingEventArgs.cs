// Stand-in for the host's Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs (Revit): the
// DialogBoxShowing arguments of one of the host's task dialogs, with its message.
namespace Autodesk.Revit.UI.Events
{
    public class TaskDialogShowingEventArgs : DialogBoxShowingEventArgs
    {
        // Stand-in only: the host that raises the event gives the dialog's message.
        public TaskDialogShowingEventArgs(int helpId, string message) : base(helpId)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
