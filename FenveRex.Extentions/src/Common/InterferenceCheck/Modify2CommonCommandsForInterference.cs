using FenveRex.Extentions.Common.Controls.Modify2.Controllers;

namespace FenveRex.Extentions.Common.Controls.Modify2
{
    /// <summary>
    /// The grid commands of the interference check's results window (InterferenceCheckUtilities): the element
    /// browser's common commands of its modeless window, which the results window becomes.
    /// </summary>
    public class Modify2CommonCommandsForInterference : Modify2CommonCommandsCntrollerModless
    {
    }
}
