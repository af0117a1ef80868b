/*
 * Calls WallJoinsManager directly on a test model of walls to check join rules. One test shows
 * that a shortened wall meeting another at its middle follows that wall's gap when it changes. The
 * other shows that ends which are free or never changed are left as they were.
 */
using Autodesk.Revit.DB;
using FenveRex.Extentions.BID.WallJoins;
using FenveRex.Extentions.BID.WallJoins.Enums;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Bid
{
    [Collection("WinForms")]
    public class WallJoinsRulesTests
    {
        private static Wall Wall(Document document, int id)
        {
            return (Wall)document.GetElement(new ElementId(id));
        }

        /// <summary>
        /// End 0 is the location curve's start and 1 is its end.
        /// </summary>
        private static XYZ End(Document document, int id, int end)
        {
            return ((LocationCurve)Wall(document, id).Location).Curve.GetEndPoint(end);
        }

        [Fact]
        public void AWallStoppingInAnotherKeepsItsGapWhenTheOtherWallsGapChanges()
        {
            var host = AddinHost.Start("walljoins.xml");
            Document document = host.Document;
            var manager = new WallJoinsManager(host.UIApplication);

            // 303 stops at the middle of 301 (a T): shortened there, 301 keeps it among the walls at its middle.
            manager.ClickOnWallShorthen(Wall(document, 303), WallEndType.Start, 0.1);
            // Here the face of 301 sits at Y 0.25, so a gap of 0.1 puts 303's start at 0.25 + 0.1
            // = 0.35.
            Assert.Equal(0.35, End(document, 303, 0).Y, 6);
            WallEnds through = WallJoinsPersistance.GetWallJoinInformation(Wall(document, 301));
            Assert.Contains(through.wallEnds[WallEndType.Midlle].JoinsTo, j => j.IdInt == 303 && j.EndType == WallEndType.Start);

            // The gap changed on 301 reaches 303's end.
            using (var transaction = new Transaction(document, "gap"))
            {
                transaction.Start();
                manager.ChangeGapDistanceFromConfigClick(Wall(document, 301), 0.3);
                transaction.Commit();
            }
            // 0.25 + 0.3 = 0.55: the new gap on 301 is applied to 303's start and stored on that
            // end.
            Assert.Equal(0.55, End(document, 303, 0).Y, 6);
            Assert.Equal(0.3, WallJoinsPersistance.GetWallJoinInformation(Wall(document, 303)).wallEnds[WallEndType.Start].GapDistance, 6);
        }

        [Fact]
        public void AFreeEndOrAnEndNeverChangedIsLeft()
        {
            var host = AddinHost.Start("walljoins.xml");
            Document document = host.Document;
            var manager = new WallJoinsManager(host.UIApplication);

            // 303's end is free and 302's start was never shortened, so both calls leave the
            // geometry as it was. 302 keeps its join allowed, and 303 gets no stored join
            // information.
            manager.ClickOnWallLengthen(Wall(document, 303), WallEndType.End, 0.1);
            manager.ClickOnWallReverse(Wall(document, 302), WallEndType.Start);

            Assert.True(End(document, 303, 1).IsAlmostEqualTo(new XYZ(4, 6, 0)));
            Assert.True(End(document, 302, 0).IsAlmostEqualTo(new XYZ(10, 0, 0)));
            Assert.True(WallUtils.IsWallJoinAllowedAtEnd(Wall(document, 302), 0));
            Assert.Null(WallJoinsPersistance.GetWallJoinInformation(Wall(document, 303)));
        }
    }
}
