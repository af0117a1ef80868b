using System.Windows.Forms;

namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// A form that opens the help when the user presses F1: OpenHelp is wired to the form's
    /// HelpRequested event.
    /// </summary>
    public interface F1Help
    {
        void OpenHelp(object sender, HelpEventArgs hlpevent);
    }
}
