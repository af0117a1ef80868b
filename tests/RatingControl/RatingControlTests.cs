using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using FenveRex.RatingControl;
using Xunit;

namespace Tests.RatingControl
{
    [Collection("WinForms")]
    public class RatingControlTests
    {
        internal static void Pump()
        {
            for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        // Moves the real pointer over the control: the X server sends the move.
        internal static void MoveTo(RantingControl star, int x)
        {
            Cursor.Position = star.PointToScreen(new Point(x, star.Height / 2));
            Pump();
        }

        // A click where the pointer is: OnClick reads Control.MousePosition, as for a user's click.
        internal static void Click(RantingControl star)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(star, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void StarsFollowTheMouseAndTheClick()
        {
            using (var form = new Form())
            {
                var star = new RantingControl();
                form.Controls.Add(star);
                form.Show();
                Pump();
                // Stars 16 wide from x = 3, spaced 8: star 2 spans 27..43, star 4 spans 75..91.
                MoveTo(star, 80);
                Assert.Equal(4, star.HoveredStar);
                Click(star);
                Assert.Equal(4, star.SelectedStar);
                MoveTo(star, 30);
                Assert.Equal(2, star.HoveredStar);
                Assert.Equal(4, star.SelectedStar);
                // The right half of a gap belongs to no star: hovered stays as it was.
                MoveTo(star, 45);
                Assert.Equal(2, star.HoveredStar);
            }
        }
    }
}
