/*
 * Holds two handlers for Revit's DialogBoxShowing event that answer certain dialogs automatically.
 * The first matches a task dialog's message exactly against a fixed list of texts. The second
 * reacts to a dialog's HelpId.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System.Collections.Generic;
using System.Linq;

namespace FenveRex.Extentions.Utilities.RevitDialogs
{
    public class RevitDialogSupressor
    {
        /// <summary>
        /// Exact message texts in English, Russian and German; a dialog is matched only by full
        /// string equality, so any change of wording in a text makes it no longer match.
        /// </summary>
        public static List<string> supressDialogTexts = new List<string>
        {
            "There is no open view that shows any of the highlighted elements.  Searching through the closed views to find a good view could take a long time.  Continue?",
            "No good view could be found.",
            "Не существует открытого вида, на котором отображаются какие-либо из выделенных элементов. Поиск подходящего вида среди закрытых может занять много времени. Продолжить?",
            "Невозможно подобрать подходящий вид.",
            "Es gibt keine geöffnete Ansicht, die alle hervorgehobenen Elemente anzeigt. Das Durchsuchen der geschlossenen Ansichten für eine gute Ansicht kann einige Zeit in Anspruch nehmen. Fortfahren?",
            "Es wurde keine gute Ansicht gefunden."
        };


        public static void Application_DialogBoxShowing_NoGoodViewFound(object sender, DialogBoxShowingEventArgs e)
        {
            TaskDialogShowingEventArgs dialog = e as TaskDialogShowingEventArgs;
            if (dialog != null)
            {
                if (supressDialogTexts.Any(x => x == dialog.Message))
                {
                    // A matched task dialog is answered with its first command link instead of
                    // waiting for the user; other dialogs, and non-task dialogs, are left alone.
                    dialog.OverrideResult((int)TaskDialogResult.CommandLink1);
                }
            }
        }


        internal static void Application_DialogBoxShowing(object sender, DialogBoxShowingEventArgs e)
        {
            try
            {
                // Only dialogs with HelpId 1211 are overridden, with result 1; exceptions are
                // swallowed so the handler never breaks the dialog event.
                if (e.HelpId == 1211)
                {
                    e.OverrideResult(1);
                }
            }
            catch { }
        }
    }
}
