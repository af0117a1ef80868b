/*
 * Rotates a family instance about an axis through its location point so that a reference direction
 * of the instance lines up with the vector of a line derived from a related element's location
 * line. The angle is measured with AngleOnPlaneTo, using the instance's cross-product vector as
 * the plane normal. The reference is BasisZ of the first connector in the largest collinear
 * connector group, or FacingOrientation when none is found. All failures are swallowed, leaving
 * the instance unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace NordeMex.MepUtils
{
    public class TransformUtils
    {
        /// <summary>
        /// Nothing happens unless the related element's location curve is a Line. The rotation runs
        /// in the active UI document from commandData, not in familyInstance.Document.
        /// </summary>
        public static void RotateFamilyInstanceAlongConnectors(ExternalCommandData commandData, Element relatedElement, FamilyInstance familyInstance)
        {
            try
            {

                Line relatedCurveLine = LocationUtils.GetLocationCurveCurve(relatedElement) as Line;

                if (relatedCurveLine != null)
                {

                    XYZ rotationPoint = LocationUtils.GetLocationPointPoint(familyInstance);

                    Line horizontalLine = LineUtils.GetHorizontalLineFromStartPoint(relatedCurveLine);
                    XYZ relatedCurveVector = VectorUtils.GetVectorOfCurve(horizontalLine);

                    XYZ famCrossProduct = VectorUtils.GetFamilyInstanceCrossProduct(familyInstance);



                    double angle = 0;
                    bool flagAngle = false;


                    try
                    {
                        List<List<Connector>> connectorsCollinear = ConnectorUtils.GetConnectorsCollinear(familyInstance);

                        // Sorting groups by size descending puts the group with the most collinear
                        // connectors first; OrderByDescending is stable, so ties keep
                        // GetConnectorsCollinear's order. Example: groups of 2 and 1 connectors
                        // give the group of 2.
                        IEnumerable<List<Connector>> connectorsCollinearOrd = connectorsCollinear.
                            Select(item => new { item, count = item.Count }).
                            OrderByDescending(c => c.count).
                            Select(c => c.item);



                        List<Connector> connectorsFirst = connectorsCollinearOrd.FirstOrDefault();

                        if (connectorsFirst != null && connectorsFirst.Count > 0)
                        {
                            flagAngle = true;

                            // AngleOnPlaneTo returns an angle from 0 up to 2π radians, measured
                            // counterclockwise about famCrossProduct from the related vector to
                            // the connector's BasisZ.
                            angle = relatedCurveVector.AngleOnPlaneTo(connectorsFirst[0].CoordinateSystem.BasisZ, famCrossProduct);
                        }
                    }
                    catch
                    {

                    }

                    // The fallback covers both an empty grouping and an exception while grouping.
                    if (!flagAngle)
                    {
                        angle = relatedCurveVector.AngleOnPlaneTo(familyInstance.FacingOrientation, famCrossProduct);
                    }





                    // adjust the FamilyInstance so that it connects correctly
                    try
                    {
                        // Angles within 0.001 radians of zero are skipped, but a value just under
                        // 2π still rotates, by nearly a full turn. Rotating about the negated
                        // normal turns the instance opposite to how the angle was measured,
                        // bringing the reference direction back onto the related vector.
                        if (Math.Abs(angle) > 0.001)
                        {
                            Line rotatationLine = LineUtils.NewLineUnbound(rotationPoint, famCrossProduct * (-1));
                            ElementUtils.TransformationUtils.RotateElement(commandData.Application.ActiveUIDocument.Document, familyInstance.Id, rotatationLine, angle, true);
                        }
                    }
                    catch
                    {
                        // e.g. if objects do not intersect, rotation of object may fail, we just do not modify it in this case
                    }
                }

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine("  RotateFamilyInstanceAlongConnectors  ", ex);
            }

        }
    }
}
