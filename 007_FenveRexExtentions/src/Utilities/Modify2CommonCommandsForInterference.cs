using FenveRex.Extentions.Common.Controls.Modify2.Controllers;

namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// The element browser's common commands as the interference check's browser (InterferenceCheckUtilities) and the
    /// openings' browser (ModlessInsertUpdate, before it sets its own) get them: Modify2CommonCommandsCntroller's, with
    /// nothing of its own (nothing calls anything else on it).
    /// </summary>
    public class Modify2CommonCommandsForInterference : Modify2CommonCommandsCntroller
    {
    }
}
