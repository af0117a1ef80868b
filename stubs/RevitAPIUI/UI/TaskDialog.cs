// Stand-in for the host's Autodesk.Revit.UI.TaskDialog (Revit): the host's message box. There is no
// user here: it prints its text to the console and closes with its Close button.
namespace Autodesk.Revit.UI
{
    public class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            System.Console.WriteLine("[host] " + title + ": " + mainInstruction);
            return TaskDialogResult.Close;
        }
    }
}
