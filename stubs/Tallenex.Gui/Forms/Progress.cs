// Stand-in for Tallenex.Gui.Forms.Progress, the maker's shared progress window (not shipped).
// Only what the parts in the build call; later parts add theirs.
namespace Tallenex.Gui.Forms
{
    public class Progress
    {
        /// <summary>Whether the progress window offers its Cancel button.</summary>
        public static bool CancelButtonVisible { get; private set; } = true;

        /// <summary>The progress window shows no Cancel button.</summary>
        public static void HideCancelButton()
        {
            CancelButtonVisible = false;
        }
    }
}
