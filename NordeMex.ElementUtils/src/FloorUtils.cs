/*
 * Reads structural data from floors and ceilings: total layer thickness from compound structures,
 * top or bottom faces through Revit's HostObjectUtils, a normal sampled on the top face, the span
 * direction, a start-to-end direction built from both, and a rotation transform built from those
 * directions. The direction methods chain: GetFloorTransformToWallPossiton calls
 * GetFloorStartToEndDirection, which crosses GetFloorSpanDirection with GetFloorNormal, which
 * reads faces through GetFaceReferences. Most failures are swallowed and replaced by fallback
 * values (null, 0, XYZ.Zero, Transform.Identity or an empty list), so callers test for these
 * instead of catching exceptions.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;
using NordeMex.Geometry;
using NordeMex.DebugUtilities;

namespace NordeMex.ElementUtils
{
    public class FloorUtils
    {
        /// <summary>
        /// Selects which side of a host object GetFaceReferences asks for.
        /// </summary>
        public enum LayerType
        {
            Top,
            Bottom
        }

        public static double GetFloorThickness(Floor floor)
        {
            return FloorUtils.GetFloorThickness(floor.FloorType);
        }

        /// <summary>
        /// Sums the width of each layer returned by
        /// CompoundStructureLayerUtils.GetCompoundStructureLayers; a null type gives 0. Layers
        /// 0.05, 0.5 and 0.1 wide give 0.65 in internal units.
        /// </summary>
        public static double GetFloorThickness(FloorType floor)
        {
            double thickness = 0;

            if (floor != null)
            {
                foreach (CompoundStructureLayer layer in CompoundStructureLayerUtils.GetCompoundStructureLayers(floor))
                {
                    thickness += layer.Width;
                }
            }

            return thickness;
        }

        public static double GetCeilingThickness(Element element)
        {
            double thickness = 0;

            // Only elements of the Ceilings category are measured; anything else, including null
            // or an uncategorised element, returns 0.
            if (element != null && element.Category != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings)
            {
                ElementId ceilingTypeId = element.GetTypeId();

                if (ceilingTypeId != null)
                {
                    ElementType ceillingType = CollectorUtils.GetElement(element.Document, ceilingTypeId) as ElementType;

                    if (ceillingType != null)
                    {
                        // Types that are not HostObjAttributes, or that have no compound
                        // structure, leave the thickness at 0.
                        HostObjAttributes ceilingHostObjecAttributies = ceillingType as HostObjAttributes;

                        if (ceilingHostObjecAttributies != null && ceilingHostObjecAttributies.GetCompoundStructure() != null
                            && ceilingHostObjecAttributies.GetCompoundStructure().GetLayers() != null)
                        {
                            foreach (CompoundStructureLayer layer in ceilingHostObjecAttributies.GetCompoundStructure().GetLayers())
                            {
                                if (layer != null)
                                {
                                    thickness += layer.Width;
                                }

                            }
                        }
                    }
                }

            }

            return thickness;
        }

        /// <summary>
        /// Returns null when no references come back or anything throws; otherwise returns a list
        /// that can be empty, because faces that are not PlanarFace are dropped.
        /// </summary>
        public static List<PlanarFace> GetPlanarFaces(HostObject ho, LayerType layerType  )
        {
            List<PlanarFace> planarFaces = null;


            try
            {
                IList<Reference> references = GetFaceReferences(ho, layerType);

                if (references != null)
                {
                    planarFaces = new List<PlanarFace>();

                    foreach (Reference reference in references)
                    {
                        GeometryObject geometryObject = ho.GetGeometryObjectFromReference(reference);

                        if (geometryObject is PlanarFace)
                        {
                            planarFaces.Add(geometryObject as PlanarFace);
                        }
                    }
                }
            }
            catch
            {
                planarFaces = null;
            }

            return planarFaces;
        }

        /// <summary>
        /// Any exception from HostObjectUtils is swallowed and null returned; a layerType matching
        /// neither case also leaves null.
        /// </summary>
        public static IList<Reference> GetFaceReferences(HostObject ho, LayerType layerType)
        {
            IList<Reference> references = null;
            try
            {
                switch ( layerType )
                {
                    case LayerType.Top :
                        references = Autodesk.Revit.DB.HostObjectUtils.GetTopFaces(ho);
                        break;
                    case LayerType.Bottom :
                        references = Autodesk.Revit.DB.HostObjectUtils.GetBottomFaces(ho);
                        break;

                }
            }
            catch
            {
            }

            return references;
        }

        /// <summary>
        /// Projects the centre of the top face's first triangle (the origin when there is no top
        /// face) vertically onto the top face and reads the normal there, rather than using a
        /// stored face normal. On failure it returns Zero rather than throwing.
        /// </summary>
        public static XYZ GetFloorNormal(Floor floor )
        {
            try
            {
                // instead of below ( we can do that, but it is not precise. ) XYZ point = facePreviousFloor.FaceNormal  we create the below: 

                XYZ testPoint = XYZ.Zero;

                IList<Reference> topFaceReferences = GetFaceReferences(floor, LayerType.Top);
                // Only the first top-face reference is sampled, so for a floor with several top
                // faces the normal comes from that first face.
                Face topFace = (topFaceReferences != null && topFaceReferences.Count > 0) ? floor.GetGeometryObjectFromReference(topFaceReferences[0]) as Face : null;

                if (topFace != null)
                {
                    MeshTriangle triangle = topFace.Triangulate().get_Triangle(0);
                    // Takes the centroid of the first triangle; vertices (0, 0, 3), (3, 0, 3) and
                    // (0, 3, 3) give the test point (1, 1, 3).
                    testPoint = (triangle.get_Vertex(0) + triangle.get_Vertex(1) + triangle.get_Vertex(2)) / 3.0;
                }

                // The test point is projected vertically onto the top face, and the normal is then
                // read at that projected point.
                XYZ pProjection = floor.GetVerticalProjectionPoint(testPoint, FloorFace.Top);
                XYZ pNormal = floor.GetNormalAtVerticalProjectionPoint(pProjection, FloorFace.Top);

                return RoundOffMicroValues(pNormal);
            }
            catch
            {
            }

            return XYZ.Zero; 
        }

        /// <summary>
        /// Rounds off micro values to zero values in a point 
        /// </summary>
        public static XYZ RoundOffMicroValues(XYZ p)
        {
            XYZ newPoint = new XYZ(RoundOffMicroDouble(p.X), RoundOffMicroDouble(p.Y), RoundOffMicroDouble(p.Z));
            // Zeroing happens before normalising, so the remaining components are rescaled to unit
            // length; (1e-8, 0, 2) becomes (0, 0, 2) and then (0, 0, 1).
            return newPoint.Normalize();
        }

        private static double RoundOffMicroDouble(double x)
        {
            double returnedValue = x;

            // Values with magnitude below 1e-6 become 0 and all others pass through unchanged:
            // -4e-7 gives 0, while 2e-6 is kept.
            if (Math.Abs(x) < 0.000001)
            {
                returnedValue = 0;
            }
            else
            {
                returnedValue = x;
            }

            return returnedValue;
        }

        public static void GetSpanSymbols(Floor floor)
        {
            try
            {
                if (floor != null)
                {
                    List<ElementId> spanSymbolIds = floor.GetSpanDirectionSymbolIds() as List<ElementId>;

                    foreach (ElementId spanSymbolId in spanSymbolIds)
                    {
                        Element spanSymbol = CollectorUtils.GetElement(floor.Document, spanSymbolId);
                    }
                }
            }
            catch
            {
            }
        }

        public static XYZ GetFloorSpanDirection(Floor floor)
        {
            try
            {
                // Rotates the X axis about Z by SpanDirectionAngle, so the result lies in the XY
                // plane; an angle of π/2 gives (0, 1, 0).
                Transform transform = Transform.CreateRotationAtPoint(XYZ.BasisZ, floor.SpanDirectionAngle, XYZ.Zero);
                return transform.OfVector(XYZ.BasisX).Normalize();
            }
            catch
            {
            }

            return XYZ.Zero; 
        }

        public static XYZ GetFloorStartToEndDirection(Floor floor)
        {
            try
            {
                // To achieve alignment space
                // We need StartToEnd direction
                // It will be also perpendicular to span direction anyway
                XYZ startToEnd2DDirection = GetFloorSpanDirection(floor).CrossProduct(GetFloorNormal(floor)).Negate();
                // With span (1, 0, 0) and normal (0, 0, 1) the cross product is (0, -1, 0), and
                // negating it gives (0, 1, 0).
                return startToEnd2DDirection.Normalize();
            }
            catch
            {
            }

            return XYZ.Zero; 
        }

        public static Transform GetFloorTransformToWallPossiton(Floor floor)
        {
            try
            {

                // Tolerance passed to VectorUtils.IsVectorsEqual for both rotation-sign checks
                // below.
                double angleAccuracy = 0.008;

                // hostVector is the axis of the first rotation and the vector whose angle to
                // BasisZ sets the second rotation.
                XYZ hostVector = HostObjectUtilities.GetHostObjectBottomToTopVector(floor);

                XYZ floorStartPointDirection = GetFloorStartToEndDirection(floor);
                XYZ floorStartPointDirection2D = NordeMex.Geometry.PointUtils.GetXYZWithZ(floorStartPointDirection, 0.0D);

                // This is the angle between the start-to-end direction and its copy with Z set to
                // 0, i.e. how far that direction tilts out of the horizontal plane.
                double angleBetweenFloorInputVectors = floorStartPointDirection.AngleTo(floorStartPointDirection2D);

                Transform downRotate = Transform.CreateRotationAtPoint(hostVector, angleBetweenFloorInputVectors, XYZ.Zero);

                // AngleTo gives no sign, so the positive rotation is tested first; if its inverse
                // does not bring the direction onto the horizontal copy within angleAccuracy, the
                // opposite angle is used.
                if (!VectorUtils.IsVectorsEqual(downRotate.Inverse.OfVector(floorStartPointDirection).Normalize(), floorStartPointDirection2D, angleAccuracy))
                {
                    downRotate = Transform.CreateRotationAtPoint(hostVector, -angleBetweenFloorInputVectors, XYZ.Zero);
                }

                XYZ floorTurnedHostVector = downRotate.Inverse.OfVector(hostVector).Normalize();

                double angleBetweenFloorTurnedHostVectorAndBasisZ = hostVector.AngleTo(XYZ.BasisZ);

                XYZ floorTurnedStartPointDirection = downRotate.Inverse.OfVector(floorStartPointDirection).Normalize();

                // The second rotation turns about the already-turned start-to-end direction; its
                // sign is chosen the same way, by checking whether the inverse maps the turned
                // host vector onto BasisZ.
                Transform turnRotate = Transform.CreateRotationAtPoint(floorTurnedStartPointDirection, angleBetweenFloorTurnedHostVectorAndBasisZ, XYZ.Zero);

                if (!VectorUtils.IsVectorsEqual(turnRotate.Inverse.OfVector(floorTurnedHostVector).Normalize(), XYZ.BasisZ, angleAccuracy))
                {
                    turnRotate = Transform.CreateRotationAtPoint(floorTurnedStartPointDirection, -angleBetweenFloorTurnedHostVectorAndBasisZ, XYZ.Zero);
                }

                // In Revit's product downRotate * turnRotate, turnRotate is applied first and
                // downRotate second; any exception in the steps above returns Identity instead.
                turnRotate = downRotate * turnRotate;

                return turnRotate;
            }
            catch
            {
            }

            return Transform.Identity; 
        }

        public static Dictionary<string, FloorType> GetFloorTypesDictionary(Document doc)
        {
            Dictionary<string, FloorType> floorTypes = null;

            try
            {
                // Returns null rather than an empty dictionary when the document has no floor
                // types or an exception occurs.
                List<Element> types = FloorTypes(doc);

                if (types != null && types.Count > 0)
                {
                    floorTypes = new Dictionary<string, FloorType>();

                    foreach (FloorType type in types)
                    {
                        // Foundation slabs are skipped, and when two types share a name only the
                        // first one collected is kept.
                        if (!type.IsFoundationSlab && !floorTypes.ContainsKey(type.Name))
                        {
                            floorTypes.Add(type.Name, type);
                        }
                    }
                }
            }
            catch
            {
            }

            return floorTypes; 
        }

        public static List<Element> FloorTypes(Document doc)
        {
            List<Element> types = null;

            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);

                // Collects FloorType definitions only; a failure leaves types null, which is
                // replaced below by an empty list so this method never returns null.
                types = collector.WhereElementIsElementType().OfClass(typeof(FloorType)).ToElements().ToList();
            }
            catch
            {
            }

            if (types == null)
            {
                types = new List<Element>();
            }

            return types;
        }
    }
}
