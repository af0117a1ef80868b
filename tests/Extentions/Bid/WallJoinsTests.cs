/*
 * Drives the wall join commands through the add-in host. WallJoinSettings saves a gap in
 * millimetres and a shortening type, and the shorten, reverse and gap commands act on a wall end
 * given by a queued pick. The tests follow one wall end through shortening, reversal and a new
 * gap. They also check that the saved shortening type is shown, and kept, when the settings are
 * reopened.
 */
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.BID.WallJoins;
using FenveRex.Extentions.BID.WallJoins.Configuration;
using FenveRex.Extentions.BID.WallJoins.Enums;
using FenveRex.Extentions.Common.Controls;
using Tests.Extentions.Browser;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Bid
{
    [Collection("WinForms")]
    public class WallJoinsTests : System.IDisposable
    {
        private readonly string previous = BrowserHost.Isolate();

        public void Dispose()
        {
            BrowserHost.Restore(previous);
        }

        /// <summary>
        /// Enters the gap text, picks the shortening type by list index (index 2 unless given),
        /// then confirms.
        /// </summary>
        private static void SaveGap(Example.Host host, string millimetres, int type = 2)
        {
            Result result;
            AddinHost.Run(host, "WallJoinSettings", out result, form =>
            {
                var dialog = (FormGetValueComboBox)form;
                dialog.tbValue.Text = millimetres;
                dialog.comboBoxValues.SelectedIndex = type;
                AddinHost.Find<Button>(form, "buttonOK").PerformClick();
            });
            Assert.Equal(Result.Succeeded, result);
        }

        private static XYZ Start(Example.Host host, int id)
        {
            return ((LocationCurve)host.Document.GetElement(new ElementId(id)).Location).Curve.GetEndPoint(0);
        }

        /// <summary>
        /// The queued element and point answer the command's pick.
        /// </summary>
        private static void Click(Example.Host host, string command, int id, XYZ point)
        {
            host.QueuePick(id, point);
            Result result;
            AddinHost.Run(host, command, out result);
            Assert.Equal(Result.Succeeded, result);
        }

        [Fact]
        public void AWallEndIsShortenedByTheSavedGapReversedAndItsGapChanged()
        {
            var host = AddinHost.Start("walljoins.xml");
            SaveGap(host, "100");
            // 100 mm is stored in feet: 100 / 304.8 ≈ 0.328.
            Assert.Equal(100 / 304.8, WallJoinsConfiguration.GetConfiguration().GapDistanceInFeet, 6);

            // Wall 302 meets 301 (0.5 ft thick) end to end at (10, 0): its start stops 100 mm short of 301's face.
            var wall = (Wall)host.Document.GetElement(new ElementId(302));
            Assert.Contains(host.Document.GetElement(new ElementId(301)), ((LocationCurve)wall.Location).get_ElementsAtJoin(0).Cast<Element>());
            Click(host, "WallJoinShorten", 302, new XYZ(10, 1, 0));
            // 301's face is at Y 0.25, so the start lands at 0.25 + 0.328 ≈ 0.578, and joining at
            // that end is switched off.
            Assert.Equal(0.25 + 100 / 304.8, Start(host, 302).Y, 6);
            Assert.False(WallUtils.IsWallJoinAllowedAtEnd(wall, 0));
            Assert.True(WallJoinsPersistance.GetWallJoinInformation(wall).wallEnds[WallEndType.Start].Shortened);

            // Reversed, it runs through 301 to its far face.
            Click(host, "WallJoinReverse", 302, new XYZ(10, 1, 0));
            // The far face is at Y -0.25, 0.5 ft from the near one.
            Assert.Equal(-0.25, Start(host, 302).Y, 3);
            Assert.True(WallJoinsPersistance.GetWallJoinInformation(wall).wallEnds[WallEndType.Start].Lengthened);

            // Shortened again (with the end's gap, 0), then its gap set to the saved 50 mm.
            Click(host, "WallJoinShorten", 302, new XYZ(10, 1, 0));
            Assert.Equal(0.25, Start(host, 302).Y, 3);
            SaveGap(host, "50");
            Click(host, "WallJoinGap", 302, new XYZ(10, 1, 0));
            // 50 mm ≈ 0.164 ft, so the start moves to about 0.25 + 0.164 = 0.414.
            Assert.Equal(0.25 + 50 / 304.8, Start(host, 302).Y, 3);
        }

        [Fact]
        public void TheSavedShorteningTypeShowsOnReopeningAndOkKeepsIt()
        {
            var host = AddinHost.Start("walljoins.xml");
            SaveGap(host, "20", 0);
            object shown = null;
            Result result;
            AddinHost.Run(host, "WallJoinSettings", out result, form =>
            {
                // The settings form shows the saved type, and index 0 is expected to be
                // AtStartPoint.
                shown = ((FormGetValueComboBox)form).comboBoxValues.SelectedValue;
                AddinHost.Find<Button>(form, "buttonOK").PerformClick();
            });

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(WallShorteningType.AtStartPoint, shown);
            // Confirming without changes keeps the saved type.
            Assert.Equal(WallShorteningType.AtStartPoint, WallJoinsConfiguration.GetConfiguration().ShorteringType);
        }
    }
}
