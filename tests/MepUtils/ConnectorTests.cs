/*
 * Checks the connector helpers on pipes built by MepModel: finding connectors by element, point
 * and link, reading shape and area, and connecting and disconnecting pipe ends at shared points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using NordeMex.MepUtils;
using Xunit;
using static Tests.MepUtils.MepModel;

namespace Tests.MepUtils
{
    public class ConnectorTests
    {
        [Fact]
        public void ConnectorsAreFoundByElementPointAndLink()
        {
            var m = new MepModel();
            Pipe a = m.Pipe(0, 0, 10, 0), b = m.Pipe(10, 0, 10, 5);
            FamilyInstance elbow = FittingUtils.NewElbowFitting(m.Doc, End(a, 10, 0), End(b, 10, 0));

            Assert.Equal(2, ConnectorUtils.GetConnectors(a).Count);
            // Four connectors meet at (10, 0): one end of each pipe and the two connectors of the
            // elbow.
            Assert.Equal(4, ConnectorUtils.GetConnectorsAtPoint(m.Doc, P(10, 0)).Count);
            Assert.True(ConnectorUtils.GetConnectorFarthest(a, P(10, 0)).Origin.IsAlmostEqualTo(P(0, 0)));
            Assert.Equal(new[] { elbow.Id.IntegerValue }, Linked(a));
            Assert.Equal(new[] { a.Id.IntegerValue, b.Id.IntegerValue }, Linked(elbow));
            Assert.Equal(ConnectorProfileType.Round, ConnectorUtils.GetShape(elbow));
            // A pipe of diameter 0.25 gives connectors of radius 0.125, so the expected area is pi
            // times 0.125 squared, compared to nine decimals.
            Assert.Equal(Math.PI * 0.125 * 0.125, ConnectorUtils.GetConnectorArea(End(elbow, 10, 0)), 9);
        }

        [Fact]
        public void PipesAreConnectedAtAPointAndDisconnected()
        {
            var m = new MepModel();
            Pipe a = m.Pipe(0, 0, 5, 0), b = m.Pipe(5, 0, 9, 0), c = m.Pipe(9, 0, 9, 4);
            ConnectorUtils.ConnectAtPoint(m.Doc, P(5, 0));
            ConnectorUtils.ConnectTo(End(b, 9, 0), End(c, 9, 0));
            Assert.Equal(new[] { b.Id.IntegerValue }, Linked(a));

            var points = new List<XYZ>();
            ConnectorUtils.DisconnectElement(a, ref points);
            Assert.Empty(Linked(a));
            // DisconnectElement records each point where it broke a link; a had one, at (5, 0).
            Assert.True(points.Single().IsAlmostEqualTo(P(5, 0)));

            // The returned list holds only c, the element that was linked to b at (9, 0).
            Assert.Equal(new[] { c.Id }, ConnectorUtils.DisconnectElements(b, P(8, 0), P(10, 0)).Select(e => e.Id));
            Assert.Empty(Linked(c));
        }

        [Fact]
        public void ConnectAtPointLeavesAPointOfThreeAlone()
        {
            var m = new MepModel();
            Pipe a = m.Pipe(0, 0, 5, 0);
            m.Pipe(5, 0, 9, 0);
            m.Pipe(5, 0, 5, 4);
            // Three pipe ends meet at (5, 0), so ConnectAtPoint links nothing there and a stays
            // unlinked.
            ConnectorUtils.ConnectAtPoint(m.Doc, P(5, 0));
            Assert.Empty(Linked(a));
        }
    }
}
