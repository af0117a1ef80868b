/*
 * Runs GravityPoint on picked elements of gravity.xml. The first test checks that one marker
 * instance is placed at the centroid weighted by mass and that the Mass parameter is written. The
 * second checks that an element without material makes the run cancel and leave nothing behind,
 * and that it is reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Example;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Tools
{
    [Collection("007 tools")]
    public class GravityPointTests
    {
        [Fact]
        public void GravityPointCommandPlacesAMarkerAtTheMassWeightedCentroidAndWritesTheMass()
        {
            Host host = AddinHost.Start("gravity.xml");
            host.QueuePicks(new[] { 301 });
            var messages = new List<string>();
            AddinHost.Run(host, "GravityPoint", out Result result, null, messages, "OK");
            Assert.Equal(Result.Succeeded, result);

            Document document = host.Document;
            // Single shows that the marker is the model's only family instance.
            FamilyInstance marker = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single();
            Assert.Equal("M_Gravity_Center", marker.Symbol.Family.Name);
            Assert.Equal("std", marker.Symbol.Name);
            // 1 ft³ at x 0.5 and 2 ft³ at x 2: the centroid at x 1.5.
            XYZ point = ((LocationPoint)marker.Location).Point;
            // (1·0.5 + 2·2) / 3 = 4.5 / 3 = 1.5.
            Assert.Equal(1.5, point.X, 6);
            Assert.Equal(0.5, point.Z, 6);
            // 3 ft³ of concrete of 24 kN/m³, read as 2400 kg/m³.
            Element column = document.GetElement(new ElementId(301));
            // 3 ft³ is about 0.08495 m³, so the mass is about 203.9 kg; the stored value is in
            // internal units and is converted to kilograms before comparing.
            Assert.Equal(2400 * 3 * Math.Pow(0.3048, 3), UnitUtils.ConvertFromInternalUnits(column.LookupParameter("Mass").AsDouble(), DisplayUnitType.DUT_KILOGRAMS_MASS), 3);
        }
    
        [Fact]
        public void AnElementWithoutMaterialIsListedAndACancelledRunKeepsNothing()
        {
            Host host = AddinHost.Start("gravity.xml");
            // 302 is the element without material.
            host.QueuePicks(new[] { 301, 302 });
            var messages = new List<string>();
            // The boxes are answered No; the inserted points' box (OK, Cancel) has none: closed, it cancels.
            AddinHost.Run(host, "GravityPoint", out Result result, null, messages, "No");
            Assert.Equal(Result.Cancelled, result);
            Assert.Empty(new FilteredElementCollector(host.Document).OfClass(typeof(FamilyInstance)));
            // No Family is left either, so loading the marker's family is rolled back too.
            Assert.Empty(new FilteredElementCollector(host.Document).OfClass(typeof(Family)));

            // A fresh host makes the second run start from the unchanged model.
            host = AddinHost.Start("gravity.xml");
            host.QueuePicks(new[] { 302 });
            messages.Clear();
            AddinHost.Run(host, "GravityPoint", out result, null, messages, "No");
            Assert.Equal(Result.Cancelled, result);
            // That is the only message recorded for the lone problematic pick.
            Assert.Equal(new[] { "messageProblematicElementsFound" }, messages);
        }
    }
}
