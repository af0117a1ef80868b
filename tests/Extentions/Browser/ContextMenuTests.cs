using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Example;
using FenveRex.Extentions.Common.Controls;
using Tests.Extentions.Common;
using Xunit;
using View = Autodesk.Revit.DB.View;
using static Tests.Extentions.Browser.BrowserHost;
using static Tests.Extentions.Common.AddinHost;

namespace Tests.Extentions.Browser
{
    /// <summary>
    /// The element browser's context-menu commands with rules of their own, on contextmenu.xml: doors D1 (300) and D2 (301, 3 ft up) in wall W1 (201), a 3D view active.
    /// </summary>
    [Collection("WinForms")]
    public class ContextMenuTests : System.IDisposable
    {
        private readonly string previous = Isolate();

        public void Dispose()
        {
            Restore(previous);
        }

        internal static Element Get(Host host, int id)
        {
            return host.UIApplication.ActiveUIDocument.Document.GetElement(new ElementId(id));
        }

        // Selects the cells of the column in the rows of the given marks, then runs the menu item (and the sub item).
        internal static void Click(MODIFY2_TEST form, string column, string[] marks, string item, string sub = null)
        {
            DataGridView grid = form.elementBrowser.bidBrowser.DataGridView;
            grid.ClearSelection();
            foreach (DataGridViewRow row in grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow && marks.Contains((string)r.Cells["Mark"].Value)))
                row.Cells[column].Selected = true;
            var menu = (ToolStripMenuItem)form.elementBrowser.bidBrowser.GridContextMenu.Items[item];
            if (sub == null) menu.PerformClick(); else menu.DropDownItems[sub].PerformClick();
        }

        internal static void RunWith(Host host, System.Action<MODIFY2_TEST> user)
        {
            Run(host, "ModifyElements", out _, f => { if (f is MODIFY2_TEST form) user(form); });
        }

        // Runs the browser; in it the user acts, and each dialog that it opens is answered.
        internal static void RunWith(Host host, System.Action<MODIFY2_TEST> user, System.Action<Form> dialog)
        {
            Run(host, "ModifyElements", out _, f => { if (f is MODIFY2_TEST form) user(form); else dialog(f); });
        }

        [Fact]
        public void HandFlipWritesWhetherEachDoorIsMirrored()
        {
            var host = AddinHost.Start("contextmenu.xml", 300, 301);
            ((FamilyInstance)Get(host, 301)).HandFlipped = true;
            RunWith(host, form => Click(form, "Mark", new[] { "D1", "D2" }, "menuItemWriteHandFlipOrientation"));
            Assert.Equal("globalCaptionNotFlippedMirrored", Get(host, 300).LookupParameter("Mark").AsString());
            Assert.Equal("globalCaptionFlippedMirrored", Get(host, 301).LookupParameter("Mark").AsString());
        }

        [Fact]
        public void WallJoinsAreDisallowedAtBothEnds()
        {
            var host = AddinHost.Start("contextmenu.xml", 201);
            var wall = (Wall)Get(host, 201);
            bool[] disallowed = null;
            RunWith(host, form =>
            {
                Click(form, "Mark", new[] { "W1" }, "menuItemDisallowWallJoinsAtEnd");
                disallowed = new[] { WallUtils.IsWallJoinAllowedAtEnd(wall, 0), WallUtils.IsWallJoinAllowedAtEnd(wall, 1) };
            });
            Assert.Equal(new[] { false, false }, disallowed);
        }
    }
}
