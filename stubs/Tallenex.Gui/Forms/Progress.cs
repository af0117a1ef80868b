// Stand-in for Tallenex.Gui.Forms.Progress, the maker's shared progress window (not shipped).
// One window for the whole add-in: a caption, a status line, a counted or running (marquee) bar, a comment line
// and a Cancel button. The window lives on the thread that shows it; each call lets it paint and take the
// user's Cancel click (Application.DoEvents), so long loops can ask WasTerminatedByUser between steps.
using System.Windows.Forms;

namespace Tallenex.Gui.Forms
{
    public class Progress
    {
        private static ProgressWindow window;
        private static string caption = string.Empty;
        private static string status = string.Empty;
        private static string comment = string.Empty;
        private static bool marquee;
        private static int maximum;
        private static int value;

        /// <summary>Whether the progress window offers its Cancel button.</summary>
        public static bool CancelButtonVisible { get; private set; } = true;

        /// <summary>True once the user pressed Cancel (or a caller set it); cleared only when a Show resets the window.</summary>
        public static bool WasTerminatedByUser { get; set; }

        /// <summary>Whether the window is open (shown and not hidden since).</summary>
        public static bool IsShown { get; private set; }

        /// <summary>Whether the window can be seen on the screen: open and not minimised.</summary>
        public static bool IsVisible
        {
            get { return window != null && !window.IsDisposed && window.Visible && window.WindowState != FormWindowState.Minimized; }
        }

        /// <summary>Opens the window with its last caption; reset starts a new run (texts, bar and cancel flag cleared).</summary>
        public static void Show(bool reset)
        {
            Show(null, reset);
        }

        /// <summary>Opens the window with the given caption; reset starts a new run (texts, bar and cancel flag cleared).</summary>
        public static void Show(string caption, bool reset)
        {
            if (caption != null)
                Progress.caption = caption;
            if (reset)
            {
                WasTerminatedByUser = false;
                status = string.Empty;
                comment = string.Empty;
                marquee = false;
                maximum = 0;
                value = 0;
            }
            IsShown = true;
            Update();
        }

        /// <summary>Hides the window; it is kept for the next Show.</summary>
        public static void Hide()
        {
            Hide(false);
        }

        /// <summary>Hides the window; destroy also closes it, so the next Show makes a new one.</summary>
        public static void Hide(bool destroy)
        {
            IsShown = false;
            if (window == null)
                return;
            if (destroy)
            {
                window.Close();
                window.Dispose();
                window = null;
            }
            else
            {
                window.Hide();
            }
            Application.DoEvents();
        }

        /// <summary>The bar runs without a count (marquee), for work of unknown length.</summary>
        public static void ProgressMargue()
        {
            marquee = true;
            Update();
        }

        /// <summary>The bar counts from 0 to the given number of steps.</summary>
        public static void ProgressInit(int maximum)
        {
            marquee = false;
            Progress.maximum = maximum;
            value = 0;
            Update();
        }

        /// <summary>One step further on the counted bar, never past its end.</summary>
        public static void ProgressNext()
        {
            if (value < maximum)
                value++;
            Update();
        }

        /// <summary>The status line above the bar.</summary>
        public static void SetStatus(string text)
        {
            status = text ?? string.Empty;
            Update();
        }

        /// <summary>The comment line under the bar.</summary>
        public static void SetComment(string text)
        {
            comment = text ?? string.Empty;
            Update();
        }

        /// <summary>The progress window offers its Cancel button.</summary>
        public static void ShowCancelButton()
        {
            CancelButtonVisible = true;
            Update();
        }

        /// <summary>The progress window shows no Cancel button.</summary>
        public static void HideCancelButton()
        {
            CancelButtonVisible = false;
            Update();
        }

        /// <summary>Puts an open window back on top of the others, restored if it was minimised.</summary>
        public static void BringToFront()
        {
            if (!IsShown)
                return;
            Update();
            if (window.WindowState == FormWindowState.Minimized)
                window.WindowState = FormWindowState.Normal;
            window.BringToFront();
            Application.DoEvents();
        }

        // Shows the current state in the window while it is open, and lets it paint and take a Cancel click.
        private static void Update()
        {
            if (!IsShown)
                return;
            if (window == null || window.IsDisposed)
            {
                window = new ProgressWindow();
                window.CancelRequested += (sender, e) => WasTerminatedByUser = true;
            }
            window.Display(caption, status, comment, marquee, maximum, value, CancelButtonVisible, !WasTerminatedByUser);
            if (!window.Visible)
                window.Show();
            Application.DoEvents();
        }
    }
}
