/*
 * Groups lines into chains of end-to-end connected lines. The constructor wraps each line in a
 * ProceedLinesDataItem with a Proceeded flag. GetLinesContinuos walks greedily from the first
 * item's end, each step taking the unprocessed line with the nearest endpoint. It appends that
 * line if it touches within 0.0001, and otherwise closes the chain and starts a new one with it.
 */
namespace NordeMex.Geometry
{
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;
    using System.Collections.Generic;
    using System.Linq;

    public class ProceedLinesData
    {
        #region Properties

        public List<ProceedLinesDataItem> Data;

        #endregion

        #region Methods

        private Application _application;
        private List<Line> _lines;

        public ProceedLinesData(Application application, List<Line> lines)
        {
            this._application = application;
            this._lines = lines;
            this.Data = new List<ProceedLinesDataItem>();

            foreach (Line line in lines)
            {
                this.Data.Add(new ProceedLinesDataItem(line));
            }

        }

        /// <summary>
        /// Join Model Lines 
        /// </summary>
        /// <returns></returns>
        public List<List<Curve>> GetLinesContinuos()
        {
            List<List<Curve>> foundDataSequences = new List<List<Curve>>();
            List<Curve> sequence = new List<Curve>();

            // The first chain starts with a copy of the first input line, whose end is the point
            // the next line must touch.
            Line currentLine = (Line)Data[0].Line.Clone();
            XYZ newPoint = LineUtils.GetEndPoint(currentLine, 1);
            sequence.Add(currentLine);

            Data[0].Proceeded = true;

            // Each pass consumes one item, so 9999 bounds the lines handled per call.
            for (int moveCount = 0; moveCount < 9999; moveCount++)
            {
                // With newPoint (10,0,0) and a line from (20,0,0) to (10,0,0), distance0 is 10 and
                // distance1 is 0, so dist is 0 and nextPoint, the far end, is (20,0,0).
                var distances = Data
                    .Select(item => new
                    {
                        item,
                        distance0 = (newPoint.DistanceTo(LineUtils.GetEndPoint(item.Line, 0)))
                    })
                    .Select(a => new
                    {
                        a,
                        distance1 = (newPoint.DistanceTo(LineUtils.GetEndPoint(a.item.Line, 1)))
                    })
                    .Select(a => new
                    {
                        a,
                        dist = a.a.distance0 < a.distance1 ? a.a.distance0 : a.distance1

                    })
                    .Select(a => new
                    {
                        a,
                        nextPoint = a.a.a.distance0 < a.a.distance1 ? (LineUtils.GetEndPoint(a.a.a.item.Line, 1)) : (LineUtils.GetEndPoint(a.a.a.item.Line, 0))
                    })
                    .OrderBy(a => a.a.dist)
                    .Where(a => !a.a.a.a.item.Proceeded)
                    .Select(a => new
                    {
                        a.a.dist,
                        a.nextPoint,
                        a.a.a.a.distance0,
                        a.a.a.distance1,
                        a.a.a.a.item,
                    });

                if (distances.Count() == 0)
                {
                    break;
                }

                var next = distances.First();
                // A larger gap starts a new chain from a copy of that line in its stored
                // direction.
                if (next.dist > (0.0001))
                {
                    foundDataSequences.Add(sequence);

                    sequence = new List<Curve>();
                    currentLine = (Line)next.item.Line.Clone();
                    sequence.Add(currentLine);
                    newPoint = LineUtils.GetEndPoint(currentLine, 1);
                    next.item.Proceeded = true;

                }
                else
                {
                    // Starting at newPoint rather than at the matched endpoint leaves no gaps and
                    // keeps every line in a chain running one way.
                    currentLine = LineUtils.NewLineBound(newPoint, next.nextPoint);
                    sequence.Add(currentLine);
                    newPoint = LineUtils.GetEndPoint(currentLine, 1);
                    next.item.Proceeded = true;

                }
            }

            // The last chain is added only here, after the loop ends.
            foundDataSequences.Add(sequence);

            return foundDataSequences;
        }

        #endregion
    }

    public class ProceedLinesDataItem
    {
        #region Properties

        public Line Line;

        public bool Proceeded;

        #endregion

        #region Methods

        public ProceedLinesDataItem(Line Line)
        {
            this.Line = Line;
            this.Proceeded = false;
        }

        #endregion
    }
}
