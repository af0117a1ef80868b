// Part of the stand-in for Tallenex.Gui.Forms.Progress (maker's library, not shipped): the small window that
// Progress shows. It holds no state of its own; Progress tells it what to show.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Tallenex.Gui.Forms
{
    internal class ProgressWindow : Form
    {
        private readonly Label status;
        private readonly Label comment;
        private readonly ProgressBar bar;
        private readonly Button cancel;

        /// <summary>Raised when the user presses Cancel.</summary>
        public event EventHandler CancelRequested;

        public ProgressWindow()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 130);

            status = new Label { Location = new Point(12, 10), Size = new Size(396, 20), AutoEllipsis = true };
            bar = new ProgressBar { Location = new Point(12, 36), Size = new Size(396, 20), Minimum = 0 };
            comment = new Label { Location = new Point(12, 62), Size = new Size(396, 20), AutoEllipsis = true };
            cancel = new Button { Text = "Cancel", Location = new Point(333, 94), Size = new Size(75, 25) };
            cancel.Click += (sender, e) =>
            {
                if (CancelRequested != null)
                    CancelRequested(this, EventArgs.Empty);
            };
            Controls.AddRange(new Control[] { status, bar, comment, cancel });
        }

        /// <summary>Shows the given texts, bar and button; a maximum of 0 or less shows a running (marquee) bar.</summary>
        public void Display(string caption, string statusText, string commentText, bool marquee, int maximum, int value, bool cancelVisible, bool cancelEnabled)
        {
            Text = caption ?? string.Empty;
            status.Text = statusText ?? string.Empty;
            comment.Text = commentText ?? string.Empty;
            if (marquee)
            {
                bar.Style = ProgressBarStyle.Marquee;
            }
            else
            {
                bar.Style = ProgressBarStyle.Continuous;
                bar.Maximum = Math.Max(maximum, 1);
                bar.Value = Math.Min(Math.Max(value, 0), bar.Maximum);
            }
            cancel.Visible = cancelVisible;
            cancel.Enabled = cancelEnabled;
        }
    }
}
