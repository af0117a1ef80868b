// Stand-in for Tallenex.Gui.MyGUI, the maker's small form and input helpers (not shipped).
// The checks mark a bad text box with an error colour; they tell the user in a message box only when
// asked to (TriState.True). A class, not a static class, so a caller's own MyGUI may derive from it.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace Tallenex.Gui
{
    public class MyGUI
    {
        private static readonly Color ErrorColor = Color.MistyRose;

        /// <summary>
        /// Whether the text box holds a number from minValue to maxValue. A valid number with more decimals than
        /// digitsAfterDecimal is rounded to them and written back to the box.
        /// </summary>
        public static bool CheckNumber(ref TextBox ctrl, double minValue, double maxValue, TriState informUser, int digitsAfterDecimal)
        {
            string text = ctrl.Text.Trim();
            double number;
            bool ok = double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out number)
                || double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out number);
            if (!ok || number < minValue || number > maxValue)
            {
                return Fail(ctrl, informUser, string.Format(CultureInfo.CurrentCulture,
                    "Please enter a number from {0} to {1}.", minValue, maxValue));
            }

            int digits = Math.Max(0, Math.Min(15, digitsAfterDecimal));
            double rounded = Math.Round(number, digits, MidpointRounding.AwayFromZero);
            if (rounded != number)
                ctrl.Text = rounded.ToString(CultureInfo.CurrentCulture);
            return Pass(ctrl);
        }

        /// <summary>Whether the text box holds an acceptable text: anything, or with forceNotNull anything but blanks.</summary>
        public static bool CheckText(ref TextBox ctrl, TriState informUser, bool forceNotNull)
        {
            if (forceNotNull && string.IsNullOrWhiteSpace(ctrl.Text))
                return Fail(ctrl, informUser, "Please enter a text.");
            return Pass(ctrl);
        }

        /// <summary>Places the form at the mouse pointer, kept inside the working area of the pointer's screen.</summary>
        public static void SetFormLocationByMouse(Form form)
        {
            Point mouse = Cursor.Position;
            Rectangle area = Screen.FromPoint(mouse).WorkingArea;
            int x = Math.Max(area.Left, Math.Min(mouse.X, area.Right - form.Width));
            int y = Math.Max(area.Top, Math.Min(mouse.Y, area.Bottom - form.Height));
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(x, y);
        }

        private static bool Pass(TextBox ctrl)
        {
            ctrl.BackColor = SystemColors.Window;
            return true;
        }

        private static bool Fail(TextBox ctrl, TriState informUser, string message)
        {
            ctrl.BackColor = ErrorColor;
            if (informUser == TriState.True)
            {
                MessageBox.Show(message, ctrl.FindForm() != null ? ctrl.FindForm().Text : string.Empty,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ctrl.Focus();
            }
            return false;
        }
    }
}
