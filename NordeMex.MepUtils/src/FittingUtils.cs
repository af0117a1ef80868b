/*
 * Creates MEP fittings where connectors meet, and moves an inserted fitting onto a connector,
 * through the document's creation API. The New*Fitting helpers reorder their connectors so that
 * collinear runs, or pipe-owned and curve-owned connectors, come first in the order the creation
 * calls take. They log any exception and return null. AddFittings drives them: it takes the
 * connectors ConnectorUtils reports at a point and, by their count and geometry, picks a tee,
 * cross, elbow or transition, regenerating the document after placing one.
 */
using System;
using System.Collections.Generic;
using NordeMex.ElementUtils;
using NordeMex.DebugUtilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

using NordeMex.Geometry;
using NordeMex.Utilities;
namespace NordeMex.MepUtils
{
    public class FittingUtils
    {
        /// <summary>
        /// Moves the inserted fitting along connector c's BasisZ. The first fitting connector whose
        /// Z axis is opposite to c's Z axis is taken as the one facing c, and its distance from
        /// origin becomes the move length. For example, a distance of 0.25 moves the fitting 0.25
        /// internal length units along c's BasisZ. If no connector faces c, or the distance is
        /// 0.001 or less, nothing moves.
        /// </summary>
        public static void MoveInsertedFittingByOriginDistanceToConnector(Document document, Connector c, XYZ origin, FamilyInstance fittingInstance, List<Connector> fittingConnectors)
        {
            if (fittingConnectors != null && fittingConnectors.Count > 0)
            {
                double distance = 0.0;
                foreach (Connector connector in fittingConnectors)
                {
                    if (connector != null)
                    {
                        if (connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(-c.CoordinateSystem.BasisZ))
                        {
                            distance = connector.Origin.DistanceTo(origin);
                            // Only the first opposing connector counts; later matches are ignored.
                            break;
                        }
                    }
                }
                if (distance > 0.001)
                {
                    ElementTransformUtils.MoveElement(document, fittingInstance.Id, c.CoordinateSystem.BasisZ * distance);
                }
            }
        }
        /// <summary>
        /// For each pipe connector whose origin is more than 0.001 from c1's origin, a union
        /// joining it to c2 is requested, and connectors at c1's position are skipped. Null
        /// arguments make the method do nothing, and an exception from creation ends the loop
        /// silently.
        /// </summary>
        public static void ConnectUnionTest(Pipe pipe, Connector c1, Connector c2, Document doc)
        {
            if (pipe != null && c1 != null && c2 != null && doc != null)
            {
                try
                {
                    foreach (Connector c in pipe.ConnectorManager.Connectors)
                    {
                        if (c != null)
                        {
                            double distance = c.Origin.DistanceTo(c1.Origin);
                            if (distance > 0.001)
                            {
                                doc.Create.NewUnionFitting(c, c2);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Orders the connectors so that the two whose owners are collinear form the main run and
        /// the remaining one is the branch. Pairs are tested as (1,2), then (1,3), then (2,3), and
        /// the first collinear pair wins. If none is collinear, the given order is kept. For
        /// example, when only the owners of connector2 and connector3 are collinear, creation gets
        /// (connector2, connector3, connector1).
        /// </summary>
        public static FamilyInstance NewTeeFitting(Document document, Connector connector1, Connector connector2, Connector connector3)
        {
            try
            {
                Connector mainConnector = connector1;
                Connector secondaryConnector = connector2;
                Connector thirdConnector = connector3;
                if (LocationUtils.IsCollinearLocationCurveCurves(connector1.Owner, connector2.Owner))
                {
                    mainConnector = connector1;
                    secondaryConnector = connector2;
                    thirdConnector = connector3;
                }
                else if (LocationUtils.IsCollinearLocationCurveCurves(connector1.Owner, connector3.Owner))
                {
                    mainConnector = connector1;
                    secondaryConnector = connector3;
                    thirdConnector = connector2;
                }
                else if (LocationUtils.IsCollinearLocationCurveCurves(connector2.Owner, connector3.Owner))
                {
                    mainConnector = connector2;
                    secondaryConnector = connector3;
                    thirdConnector = connector1;
                }
                return document.Create.NewTeeFitting(mainConnector, secondaryConnector, thirdConnector);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" NewTeeFitting(Document document, Connector connector1, Connector connector2, Connector connector3)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Puts a connector owned by a Pipe first. When connector1's owner is not a Pipe the two
        /// connectors are swapped, so connector2 then leads whatever its owner is.
        /// </summary>
        public static FamilyInstance NewTransitionFitting(Document document, Connector connector1, Connector connector2)
        {
            try
            {
                Connector c1 = connector1;
                Connector c2 = connector2;

                if (!(connector1.Owner is Pipe))
                {
                    c1 = connector2;
                    c2 = connector1;
                }
                return document.Create.NewTransitionFitting(c1, c2);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Uses the same swap as the transition helper but tests for an MEPCurve owner, so a duct
        /// or pipe connector goes first.
        /// </summary>
        public static FamilyInstance NewUnionFitting(Document document, Connector connector1, Connector connector2, XYZ vector)
        {
            try
            {
                Connector c1 = connector1;
                Connector c2 = connector2;

                if (!(connector1.Owner is MEPCurve))
                {
                    c1 = connector2;
                    c2 = connector1;
                }
                return document.Create.NewUnionFitting(c1, c2);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Passes both connectors straight to elbow creation; a failure is logged and gives null.
        /// </summary>
        public static FamilyInstance NewElbowFitting(Document document, Connector connector1, Connector connector2)
        {
            try
            {
                return document.Create.NewElbowFitting(connector1, connector2);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Moves connector1's collinear partner to second place and keeps the other two in their
        /// original relative order. Partners are tested in the order connector2, connector3,
        /// connector4. For example, if only the owners of connector1 and connector4 are collinear,
        /// creation gets (1, 4, 2, 3), so that pair is passed as the main run.
        /// </summary>
        public static FamilyInstance NewCrossFitting(Document document, Connector connector1, Connector connector2, Connector connector3, Connector connector4)
        {
            try
            {
                Connector c1 = null;
                Connector c2 = null;
                Connector c3 = null;
                Connector c4 = null;
                if (LocationUtils.IsCollinearLocationCurveCurves(connector1.Owner, connector2.Owner))
                {
                    c1 = connector1;
                    c2 = connector2;
                    c3 = connector3;
                    c4 = connector4;
                }
                else if (LocationUtils.IsCollinearLocationCurveCurves(connector1.Owner, connector3.Owner))
                {
                    c1 = connector1;
                    c2 = connector3;
                    c3 = connector2;
                    c4 = connector4;
                }
                else if (LocationUtils.IsCollinearLocationCurveCurves(connector1.Owner, connector4.Owner))
                {
                    c1 = connector1;
                    c2 = connector4;
                    c3 = connector2;
                    c4 = connector3;
                }
                return document.Create.NewCrossFitting(c1, c2, c3, c4);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Creates a takeoff on connector for the branch pipe, first adjusting the pipe that owns
        /// connector when that owner is a Pipe. If the owner's type does not prefer tee junctions,
        /// the owner temporarily takes the branch pipe's type and gets its own type back after the
        /// attempt. Each type or diameter change is followed by a zero-length move of that element.
        /// Exceptions are logged and give null.
        /// </summary>
        public static FamilyInstance NewTakeoffFitting(Connector connector, Pipe pipe)
        {
            try
            {

                PipeType originalPipeType = null;
                Pipe originalPipe = connector.Owner as Pipe;
                if (originalPipe != null)
                {
                    JunctionType originalType = MepCurveUtils.GetPreferredJunctionType(originalPipe.PipeType);
                    if (originalType != JunctionType.Tee)
                    {
                        originalPipeType = originalPipe.PipeType;
                        originalPipe.PipeType = pipe.PipeType;
                        TransformationUtils.MoveElement(originalPipe, XYZ.Zero, false);
                    }
                    // This runs whether or not the type was swapped, and the change is kept. For
                    // example, a 0.1 branch on a 0.2 owner is set to 0.2 before the takeoff.
                    if (pipe.Diameter < originalPipe.Diameter)
                    {
                        ParameterUtils.SetParameterValue(pipe, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, originalPipe.Diameter);
                        TransformationUtils.MoveElement(pipe, XYZ.Zero, false);
                    }
                }

                FamilyInstance fi = null;
                try
                {
                    fi = pipe.Document.Create.NewTakeoffFitting(connector, pipe);
                }
                finally
                {
                    // The borrowed type is handed back even if the creation throws.
                    if (originalPipeType != null)
                    {
                        originalPipe.PipeType = originalPipeType;
                        TransformationUtils.MoveElement(originalPipe, XYZ.Zero, false);
                    }
                }


                return fi;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Pairs the connectors as the other four-connector overload does, then picks the main run
        /// by junction preference. The type of the first reordered connector's owner is read as an
        /// MEPCurveType, and its preferred junction type is compared with preferedJunctionType. On
        /// a match the (c1, c2) pair is passed first as the main run; otherwise the (c3, c4) pair
        /// is.
        /// </summary>
        public static FamilyInstance NewCrossFitting(Document document, Connector connector1, Connector connector2, Connector connector3, Connector connector4, JunctionType preferedJunctionType)
        {
            try
            {
                Connector c1 = null;
                Connector c2 = null;
                Connector c3 = null;
                Connector c4 = null;
                if (LocationUtils.IsCollinearLocationCurveCurves(connector1.Owner, connector2.Owner))
                {
                    c1 = connector1;
                    c2 = connector2;
                    c3 = connector3;
                    c4 = connector4;
                }
                else if (LocationUtils.IsCollinearLocationCurveCurves(connector1.Owner, connector3.Owner))
                {
                    c1 = connector1;
                    c2 = connector3;
                    c3 = connector2;
                    c4 = connector4;
                }
                else if (LocationUtils.IsCollinearLocationCurveCurves(connector1.Owner, connector4.Owner))
                {
                    c1 = connector1;
                    c2 = connector4;
                    c3 = connector2;
                    c4 = connector3;
                }
                Connector mainConnector1 = null;
                Connector mainConnector2 = null;
                Connector secondConnector1 = null;
                Connector secondConnector2 = null;

                MEPCurveType curveType = ElementInfoUtils.GetObjectTypeAsElementType(c1.Owner) as MEPCurveType;
                var junctionType = MepCurveUtils.GetPreferredJunctionType(curveType);
                if (junctionType == preferedJunctionType)
                {
                    mainConnector1 = c1;
                    mainConnector2 = c2;
                    secondConnector1 = c3;
                    secondConnector2 = c4;
                }
                else
                {
                    mainConnector1 = c3;
                    mainConnector2 = c4;
                    secondConnector1 = c1;
                    secondConnector2 = c2;
                }

                return document.Create.NewCrossFitting(mainConnector1, mainConnector2, secondConnector1, secondConnector2);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" NewCrossFitting(Document document, Connector connector1, Connector connector2, Connector connector3,  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Looks up the connectors at pdPoint and adds the fitting their count and layout call for,
        /// returning it through fi. fi is reset to null first, so it stays null when nothing is
        /// added. Three connectors give a tee, four give a cross only when they split into two
        /// collinear pairs, and two give a transition or an elbow. Other counts add nothing. The
        /// optional mainVector only steers which pair of a cross becomes the main run.
        /// </summary>
        public static void AddFittings(Document _document, XYZ pdPoint, ref FamilyInstance fi, XYZ mainVector = null)
        {
            try
            {
                fi = null;
                List<Connector> connectors = ConnectorUtils.GetConnectorsAtPoint(_document, pdPoint);
                if (connectors != null)
                {
                    if (connectors.Count == 3)
                    {
                        fi = NewTeeFitting(_document, connectors[0], connectors[1], connectors[2]);
                        // The document is regenerated right after each creation, here and in the
                        // other branches.
                        DocumentRefreshUtils.RegenerateDocument(_document);
                    }
                    else if (connectors.Count == 4)
                    {
                        // Four connectors are accepted only when one of the three ways of
                        // splitting them into pairs gives two pairs whose owners are both
                        // collinear, for example 0 with 2 and 1 with 3.
                        bool isAcceptable = false;
                        if (LocationUtils.IsCollinearLocationCurveCurves(connectors[0].Owner, connectors[1].Owner) && LocationUtils.IsCollinearLocationCurveCurves(connectors[2].Owner, connectors[3].Owner))
                        {
                            isAcceptable = true;
                        }
                        else if (LocationUtils.IsCollinearLocationCurveCurves(connectors[0].Owner, connectors[2].Owner) && LocationUtils.IsCollinearLocationCurveCurves(connectors[1].Owner, connectors[3].Owner))
                        {
                            isAcceptable = true;
                        }
                        else if (LocationUtils.IsCollinearLocationCurveCurves(connectors[0].Owner, connectors[3].Owner) && LocationUtils.IsCollinearLocationCurveCurves(connectors[1].Owner, connectors[2].Owner))
                        {
                            isAcceptable = true;
                        }
                        if (isAcceptable)
                        {
                            var trial = false;
                            // If the first connector is not parallel to mainVector within 0.001,
                            // the pair without the first connector is passed first so that the run
                            // along mainVector becomes the main run.
                            if (mainVector != null && !VectorUtils.IsCollinearVectors(mainVector, connectors[0].CoordinateSystem.BasisZ, 0.001))
                            {
                                // The pair without connector 0 goes first: (1,3) when 0 and 2 are
                                // collinear, otherwise (2,3). NewCrossFitting then reorders so
                                // each collinear pair stays together.
                                if (LocationUtils.IsCollinearLocationCurveCurves(connectors[0].Owner, connectors[2].Owner))
                                    fi = NewCrossFitting(_document, connectors[1], connectors[3], connectors[0], connectors[2]);
                                else
                                    fi = NewCrossFitting(_document, connectors[2], connectors[3], connectors[0], connectors[1]);
                                trial = true;
                            }
                            if (!trial)
                            {
                                // Without mainVector, or when connector 0 already lies along it,
                                // the connectors go in the order found and NewCrossFitting does
                                // the pairing.
                                fi = NewCrossFitting(_document, connectors[0], connectors[1], connectors[2], connectors[3]);
                            }
                            DocumentRefreshUtils.RegenerateDocument(_document);
                        }
                    }
                    else if (connectors.Count == 2)
                    {
                        // QualifyElement fills these two lists from the two owners. Exactly one
                        // fitting with one pipe gives a transition, two pipes are tested by angle,
                        // and any other result adds nothing.
                        List<FamilyInstance> fittingsAlreadyAddedCurves = new List<FamilyInstance>();
                        List<Pipe> pipesAlreadyAddedCurves = new List<Pipe>();
                        MepCurveUtils.QualifyElement(connectors[0].Owner, ref fittingsAlreadyAddedCurves, ref pipesAlreadyAddedCurves);
                        MepCurveUtils.QualifyElement(connectors[1].Owner, ref fittingsAlreadyAddedCurves, ref pipesAlreadyAddedCurves);
                        if (fittingsAlreadyAddedCurves.Count == 1 && pipesAlreadyAddedCurves.Count == 1)
                        {
                            fi = NewTransitionFitting(_document, connectors[0], connectors[1]);
                            DocumentRefreshUtils.RegenerateDocument(_document);
                        }
                        else if (pipesAlreadyAddedCurves.Count == 2)
                        {
                            Curve location1 = LocationUtils.GetLocationCurveCurve(pipesAlreadyAddedCurves[0]);
                            Curve location2 = LocationUtils.GetLocationCurveCurve(pipesAlreadyAddedCurves[1]);
                            XYZ direction1 = VectorUtils.GetVectorOfCurve(location1);
                            XYZ direction2 = VectorUtils.GetVectorOfCurve(location2);
                            // Two pipes whose directions are within 0.01 radian of a right angle
                            // get an elbow. For example, an angle of 1.5658 differs from π/2 by
                            // about 0.005 and qualifies.
                            double directionAngle = direction1.AngleTo(direction2);
                            if (Math.Abs(Math.PI / 2 - directionAngle) < 0.01)
                            {
                                fi = NewElbowFitting(_document, connectors[0], connectors[1]);
                                DocumentRefreshUtils.RegenerateDocument(_document);
                            }
                            else
                            {
                                double diameter1 = ParameterUtils.GetParameterValueAsDoubleNotNullable(pipesAlreadyAddedCurves[0], BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                                double diameter2 = ParameterUtils.GetParameterValueAsDoubleNotNullable(pipesAlreadyAddedCurves[1], BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                                // Other angles give a transition only when the directions are
                                // within 0.001 radian of each other and the diameters differ by
                                // more than 0.001. Equal diameters or any other angle add no
                                // fitting.
                                if (Math.Abs(directionAngle) < 0.001 && Math.Abs(diameter1 - diameter2) > 0.001)
                                {
                                    fi = NewTransitionFitting(_document, connectors[0], connectors[1]);
                                    DocumentRefreshUtils.RegenerateDocument(_document);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }


    }
}
