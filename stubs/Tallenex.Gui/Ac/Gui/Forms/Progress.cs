// Stand-in for Ac.Gui.Forms.Progress: the maker's progress window under its other name (not shipped).
// It hands on to the Tallenex.Gui.Forms.Progress stand-in, so both names act on the one window.
namespace Ac.Gui.Forms
{
    public class Progress
    {
        public static bool WasTerminatedByUser
        {
            get { return Tallenex.Gui.Forms.Progress.WasTerminatedByUser; }
            set { Tallenex.Gui.Forms.Progress.WasTerminatedByUser = value; }
        }

        public static bool IsShown
        {
            get { return Tallenex.Gui.Forms.Progress.IsShown; }
        }

        public static bool IsVisible
        {
            get { return Tallenex.Gui.Forms.Progress.IsVisible; }
        }

        public static void Show(bool reset)
        {
            Tallenex.Gui.Forms.Progress.Show(reset);
        }

        public static void Show(string caption, bool reset)
        {
            Tallenex.Gui.Forms.Progress.Show(caption, reset);
        }

        public static void Hide()
        {
            Tallenex.Gui.Forms.Progress.Hide();
        }

        public static void Hide(bool destroy)
        {
            Tallenex.Gui.Forms.Progress.Hide(destroy);
        }

        public static void ProgressMargue()
        {
            Tallenex.Gui.Forms.Progress.ProgressMargue();
        }

        public static void ProgressInit(int maximum)
        {
            Tallenex.Gui.Forms.Progress.ProgressInit(maximum);
        }

        public static void ProgressNext()
        {
            Tallenex.Gui.Forms.Progress.ProgressNext();
        }

        public static void SetStatus(string text)
        {
            Tallenex.Gui.Forms.Progress.SetStatus(text);
        }

        public static void SetComment(string text)
        {
            Tallenex.Gui.Forms.Progress.SetComment(text);
        }

        public static void ShowCancelButton()
        {
            Tallenex.Gui.Forms.Progress.ShowCancelButton();
        }

        public static void HideCancelButton()
        {
            Tallenex.Gui.Forms.Progress.HideCancelButton();
        }

        public static void BringToFront()
        {
            Tallenex.Gui.Forms.Progress.BringToFront();
        }
    }
}
