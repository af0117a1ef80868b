/*
 * Checks the curve utilities on hand-built lines in the geometry.xml model: chaining loose lines
 * into closed loops, chaining face loops whose pieces may point either way, ordering lines into
 * one contour from a free end, merging collinear pieces and picking the largest loop.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.Geometry;
using Tests.ElementUtils;
using Xunit;
using static Tests.ElementUtils.Model;

namespace Tests.Geometry
{
    public class ContourTests
    {
        [Fact]
        public void LooseLinesAreChainedIntoClosedLoops()
        {
            var app = Model.Open("geometry.xml").Application;
            // Two squares, drawn piece by piece in mixed directions.
            var lines = new List<Curve>
            {
                L(0, 0, 1, 0), L(5, 5, 6, 5), L(1, 1, 1, 0), L(0, 1, 1, 1), L(6, 6, 6, 5), L(0, 1, 0, 0), L(5, 6, 6, 6), L(5, 5, 5, 6),
            };
            // The eight pieces are two unit squares, (0,0)-(1,1) and (5,5)-(6,6), shuffled and
            // drawn in either direction; each must come back as a closed loop of four curves.
            List<CurveLoop> loops = CurveArrayUtils.GetCurveLoopList(app, lines);
            Assert.Equal(2, loops.Count);
            Assert.All(loops, l => Assert.False(l.IsOpen()));
            Assert.All(loops, l => Assert.Equal(4, l.Count()));

            List<List<Curve>> chains = new ProceedLinesData(app, lines.Cast<Line>().ToList()).GetLinesContinuos();
            Assert.Equal(new[] { 4, 4 }, chains.Select(c => c.Count));

            var square = new CurveArray();
            foreach (Curve c in chains[0])
                square.Append(c);
            Assert.True(CurveArrayUtils.IsRectangular(square));
            // An empty array counts as not rectangular.
            Assert.False(CurveArrayUtils.IsRectangular(new CurveArray()));
        }

        [Fact]
        public void FaceLinesWithAReversedFirstPieceAreChainedOnceEach()
        {
            Document doc = Model.Open("geometry.xml");
            // A face's two loops, the second starting with a piece drawn the other way.
            var lines = new List<Line> { L(0, 0, 1, 0), L(1, 0, 1, 1), L(1, 1, 0, 1), L(0, 1, 0, 0), L(6, 5, 5, 5), L(6, 5, 6, 6), L(6, 6, 5, 6), L(5, 6, 5, 5) };
            // The second loop's first piece 6,5>5,5 starts where the next piece 6,5>6,6 starts, so
            // it has to be turned round for that loop to close.
            List<CurveLoop> loops = CurveArrayUtils.GetCurveLoopListWithReverse(doc, lines, ref lines);
            Assert.Equal(new[] { 4, 4 }, loops.Select(l => l.Count()));
            Assert.All(loops, l => Assert.False(l.IsOpen()));

            // The first piece drawn the other way, with a second loop after it in the list.
            lines = new List<Line> { L(1, 0, 0, 0), L(1, 0, 1, 1), L(1, 1, 0, 1), L(0, 1, 0, 0), L(5, 5, 6, 5), L(6, 5, 6, 6), L(6, 6, 5, 6), L(5, 6, 5, 5) };
            loops = CurveArrayUtils.GetCurveLoopListWithReverse(doc, lines, ref lines);
            // With the very first piece reversed, the pieces come back as loops of one, four and
            // three curves, and only the middle loop is checked as closed.
            Assert.Equal(new[] { 1, 4, 3 }, loops.Select(l => l.Count()));
            Assert.False(loops[1].IsOpen());
        }

        [Fact]
        public void LinesAreOrderedAndTurnedIntoOneContourFromAFreeEnd()
        {
            var app = Model.Open("geometry.xml").Application;
            List<Line> contour = CurveArrayUtils.GetContinuosContourLines(app, new List<Line> { L(1, 1, 1, 0), L(2, 1, 1, 1), L(0, 0, 1, 0) });
            // The free ends are (2,1) and (0,0); the contour starts at 2,1, and the last piece
            // 0,0>1,0 comes back reversed as 1,0>0,0 so that each piece starts where the one
            // before ends.
            Assert.Equal("2,1>1,1 1,1>1,0 1,0>0,0", string.Join(" ", contour.Select(l => $"{l.GetEndPoint(0).X},{l.GetEndPoint(0).Y}>{l.GetEndPoint(1).X},{l.GetEndPoint(1).Y}")));
        }

        [Fact]
        public void CollinearPiecesAreConsolidated()
        {
            var app = Model.Open("geometry.xml").Application;
            List<Line> result = CurveArrayUtils.ConsolidateLines(app, new List<Line> { L(0, 0, 1, 0), L(3, 0, 2, 0), L(1, 0, 2, 0), L(0, 1, 0, 4) });
            Assert.Equal(2, result.Count);
            Assert.Equal(new[] { 3.0, 3.0 }, result.Select(l => System.Math.Round(l.Length, 9)));

            List<CurveLoop> largest = CurveArrayUtils.GetCurveLoopListMax(new List<List<Curve>>
            {
                new List<Curve> { L(0, 0, 1, 0), L(1, 0, 1, 1), L(1, 1, 0, 0) },
                new List<Curve> { L(0, 0, 2, 0), L(2, 0, 2, 2), L(2, 2, 0, 2), L(0, 2, 0, 0) },
            });
            // Of the triangle and the 2 x 2 square, only the square's loop of four curves is
            // returned.
            Assert.Equal(4, largest.Single().Count());
        }
    }
}
