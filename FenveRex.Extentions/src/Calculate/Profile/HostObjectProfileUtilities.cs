/*
 * Derives per-layer information from the compound structure of walls and floors, and matches model
 * parts to those layers. The HostObject entry points dispatch by runtime type to the Wall or Floor
 * overloads. GetAllLayers walks a type's layers in order, marks which lie in the core and whether
 * they come before it, and for placed elements builds a line offset to the middle of each layer.
 * GetCoreLayers keeps the core-boundary entries, GetCoreLayer and ValidateCoreLayers narrow those
 * to layers whose function is Structure, and GetCoreLayerCurve exposes the curve and width of the
 * single structural core layer. Failures are caught inside the methods, which then return an empty
 * list, null or false rather than throwing.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using NordeMex.Geometry;
using NordeMex.MepUtils;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.Calculate.Profile
{
    public static class HostObjectProfileUtilities
    {
        #region Predicates

        /// <summary>
        /// Both predicates keep layers whose material function is Structure; GetCoreLayer uses this
        /// one and ValidateCoreLayers uses the next.
        /// </summary>
        private static Predicate<CompoundStructureLayerInfo> predCoreLayerTest = delegate(CompoundStructureLayerInfo x)
        {
            return (x.Layer.Function == MaterialFunctionAssignment.Structure);
        };

        private static Predicate<CompoundStructureLayerInfo> predCoreLayerValidate = delegate(CompoundStructureLayerInfo x)
        {
            return (x.Layer.Function == MaterialFunctionAssignment.Structure);
        };

        #endregion

        /// <summary>
        /// Returns a layer only when the core boundary holds exactly one Structure layer. Zero or
        /// several such layers, an unsupported host type, or an exception all give null.
        /// </summary>
        public static CompoundStructureLayerInfo GetCoreLayer(HostObject host)
        {
            try
            {
                List<CompoundStructureLayerInfo> coreLayers = GetCoreLayers(host);

                if ((coreLayers != null) && (coreLayers.Count > 0))
                {
                    List<CompoundStructureLayerInfo> structLayers = coreLayers.FindAll(predCoreLayerTest);

                    if ((structLayers != null) && (structLayers.Count == 1))
                        return structLayers[0];
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Dispatches on the runtime type, so a HostObject that is neither a Wall nor a Floor, a
        /// roof for example, falls through to the empty list.
        /// </summary>
        public static List<CompoundStructureLayerInfo> GetCoreLayers(HostObject host)
        {
            List<CompoundStructureLayerInfo> layerLst = new List<CompoundStructureLayerInfo>();

            try
            {
                if (host is Wall)
                    return GetCoreLayers((host as Wall));

                else if (host is Floor)
                    return GetCoreLayers((host as Floor));
            }

            catch { }

            return layerLst;
        }

        /// <summary>
        /// Keeps the entries from GetAllLayers that are flagged as inside the core boundary, in
        /// their original order.
        /// </summary>
        public static List<CompoundStructureLayerInfo> GetCoreLayers(Wall wall)
        {
            List<CompoundStructureLayerInfo> layerLst = new List<CompoundStructureLayerInfo>();

            try
            {
                List<CompoundStructureLayerInfo> layers = GetAllLayers(wall);
                
                if ((layers != null) && (layers.Count > 0))
                {
                    foreach (CompoundStructureLayerInfo info in layers)
                    {
                        if (info.IsInCoreBoundary)
                            layerLst.Add(info);
                    }
                }
            }
            catch { }

            return layerLst;
        }

        /// <summary>
        /// Applies the same core-boundary filter as the wall overload, here to the floor's layer
        /// entries.
        /// </summary>
        public static List<CompoundStructureLayerInfo> GetCoreLayers(Floor floor)
        {
            List<CompoundStructureLayerInfo> layerLst = new List<CompoundStructureLayerInfo>();

            try
            {
                List<CompoundStructureLayerInfo> layers = GetAllLayers(floor);

                if ((layers != null) && (layers.Count > 0))
                {
                    foreach (CompoundStructureLayerInfo info in layers)
                    {
                        if (info.IsInCoreBoundary)
                            layerLst.Add(info);
                    }
                }
            }
            catch { }

            return layerLst;
        }

        public static List<CompoundStructureLayerInfo> GetAllLayers(HostObject host)
        {
            List<CompoundStructureLayerInfo> layerLst = new List<CompoundStructureLayerInfo>();
            
            try
            {
                if (host is Wall)
                    return GetAllLayers((host as Wall));

                else if (host is Floor)
                    return GetAllLayers((host as Floor));
            }

            catch { }

            return layerLst;
        }

        /// <summary>
        /// Each layer gets a line parallel to the wall's location curve, moved along
        /// wall.Orientation to the middle of that layer. The entry also records the running total
        /// of the widths of the layers before it.
        /// </summary>
        public static List<CompoundStructureLayerInfo> GetAllLayers(Wall wall)
        {
            List<CompoundStructureLayerInfo> layerLst = new List<CompoundStructureLayerInfo>();

            try
            {
                CompoundStructure compoundStruct = wall.WallType.GetCompoundStructure();
                
                if (compoundStruct != null)
                {
                    // isCoreBoss stays true for non-core layers met before the first core layer
                    // and turns false for those after it. Core layers keep whatever value the
                    // layers before them left. For layers [A non-core, B core, C non-core], A
                    // gives (inCore false, boss true), B gives (true, true) and C gives (false,
                    // false).
                    Boolean isCoreChanged = false;
                    Boolean isCoreBoss = true;
                    Boolean isInCore = false;
                    
                    IList<CompoundStructureLayer> layers = compoundStruct.GetLayers();
                    double accumWidth = 0;
                    
                    if (layers != null)
                    {
                        // Every layer line is built from the two end points of this curve, each
                        // shifted by that layer's translation.
                        Curve cur = LocationUtils.GetLocationCurveCurve(wall);

                        foreach (CompoundStructureLayer currLayer in layers)
                        {
                            isInCore = false;

                            if (compoundStruct.IsCoreLayer(currLayer.LayerId))
                            {
                                isInCore = true;
                                isCoreChanged = true;
                            }
                            else
                            {
                                if (isCoreChanged == false)
                                    isCoreBoss = true;
                                else
                                    isCoreBoss = false;
                            }
                        
                            double layerWidth = currLayer.Width;
                            // This is the offset of the layer's middle from the location curve,
                            // which the formula treats as the wall's centre: half the wall width,
                            // minus the widths already passed, minus half this layer. For a 0.8
                            // wall with layers 0.1, 0.5 and 0.2 the offsets are 0.35, 0.05 and
                            // -0.3, so the first layer lies on the Orientation side.
                            double layerStart = -0.5 * layerWidth - accumWidth + (wall.Width / 2.0);

                            XYZ translation = wall.Orientation * layerStart;
                            Curve newCurve = LineUtils.NewLineBound(CurveUtils.GetEndPoint(cur, 0) + translation, CurveUtils.GetEndPoint(cur, 1) + translation);

                            layerLst.Add(new CompoundStructureLayerInfo(currLayer, newCurve, wall.Width, accumWidth, isInCore, isCoreBoss));

                            // accumWidth is advanced only after the entry is created, so the value
                            // stored in each info is the total width of the layers before it.
                            accumWidth += layerWidth;
                        }
                    }
                }
            }
            catch { }

            return layerLst;
        }

        /// <summary>
        /// The floor version builds a reference line through the floor mid-thickness, under a
        /// point inside the top face, and offsets each layer along the top-face
        /// normal.
        /// </summary>
        public static List<CompoundStructureLayerInfo> GetAllLayers(Floor floor)
        {
            List<CompoundStructureLayerInfo> layerLst = new List<CompoundStructureLayerInfo>();

            try
            {
                CompoundStructure compoundStruct = floor.FloorType.GetCompoundStructure();

                if (compoundStruct != null)
                {
                    Boolean isCoreChanged = false;
                    Boolean isCoreBoss = true;
                    Boolean isInCore = false;

                    IList<CompoundStructureLayer> layers = compoundStruct.GetLayers();
                    double accumWidth = 0;

                    if (layers != null)
                    {
                        // Only the first top face is used. The centroid of its first mesh triangle
                        // gives a point on that face, which is then projected vertically onto the
                        // floor's top.
                        Face topFace = floor.GetGeometryObjectFromReference(HostObjectUtils.GetTopFaces(floor)[0]) as Face;
                        MeshTriangle tri = topFace.Triangulate().get_Triangle(0);
                        XYZ ptStart = (tri.get_Vertex(0) + tri.get_Vertex(1) + tri.get_Vertex(2)) / 3.0;
                        XYZ ptOnFloor = floor.GetVerticalProjectionPoint(ptStart, FloorFace.Top);

                        // Layers are offset along this normal, so the first layer sits nearest the
                        // side the normal points to.
                        XYZ orient = floor.GetNormalAtVerticalProjectionPoint(ptOnFloor, FloorFace.Top);
                        double thickness = CompoundStructureLayerUtils.GetThicknessFromLayers(floor);
                        
                        XYZ dirFloor = FloorUtils.GetFloorStartToEndDirection(floor);

                        // Moving half the thickness against the normal puts the reference point at
                        // mid-thickness, which the per-layer offset below depends on.
                        ptOnFloor = ptOnFloor + (orient.Negate() * (thickness / 2));

                        // The reference line runs 10 units each way along the floor's start-to-end
                        // direction, 20 in total, whatever the size of the floor.
                        Curve cur = LineUtils.NewLineBound(ptOnFloor + (dirFloor * -10), ptOnFloor + (dirFloor * 10));

                        foreach (CompoundStructureLayer currLayer in layers)
                        {
                            isInCore = false;
                            if (compoundStruct.IsCoreLayer(currLayer.LayerId))
                            {
                                isInCore = true;
                                isCoreChanged = true;
                            }
                            else
                            {
                                if (isCoreChanged == false)
                                    isCoreBoss = true;
                                else
                                    isCoreBoss = false;
                            }

                            double layerWidth = currLayer.Width;
                            // Uses the same offset rule as for walls, with the floor thickness in
                            // place of the wall width. A 0.3 floor with layers 0.05 and 0.25 gives
                            // offsets of 0.125 and -0.025.
                            double layerStart = -0.5 * layerWidth - accumWidth + (thickness / 2.0);
                            
                            XYZ translation = orient * layerStart;
                            
                            Curve newCur = LineUtils.NewLineBound(
                                CurveUtils.GetEndPoint(cur, 0) + translation,
                                CurveUtils.GetEndPoint(cur, 1) + translation);
                            
                            // The thickness from CompoundStructureLayerUtils is stored as the host
                            // width for every layer.
                            layerLst.Add(new CompoundStructureLayerInfo(currLayer, newCur, thickness, accumWidth, isInCore, isCoreBoss));

                            accumWidth += layerWidth;
                        }
                    }
                }
            }
            catch { }

            return layerLst;
        }

        /// <summary>
        /// This type-level variant sets the same core and isCoreBoss flags but passes no curve and
        /// zero width and offset, because a type has no placement to measure from.
        /// </summary>
        public static List<CompoundStructureLayerInfo> GetAllLayers(HostObjAttributes hostType)
        {
            List<CompoundStructureLayerInfo> layerLst = new List<CompoundStructureLayerInfo>();

            try
            {
                CompoundStructure compoundStruct = hostType.GetCompoundStructure();

                if (compoundStruct != null)
                {
                    Boolean isCoreChanged = false;
                    Boolean isCoreBoss = true;
                    Boolean isInCore = false;

                    IList<CompoundStructureLayer> layers = compoundStruct.GetLayers();
                    
                    if (layers != null)
                    {
                        foreach (CompoundStructureLayer currLayer in layers)
                        {
                            isInCore = false;
                            if (compoundStruct.IsCoreLayer(currLayer.LayerId))
                            {
                                isInCore = true;
                                isCoreChanged = true;
                            }
                            else
                            {
                                if (isCoreChanged == false)
                                    isCoreBoss = true;
                                else
                                    isCoreBoss = false;
                            }

                            layerLst.Add(new CompoundStructureLayerInfo(currLayer, null, 0, 0, isInCore, isCoreBoss));
                        }
                    }
                }
            }
            catch { }

            return layerLst;
        }

        /// <summary>
        /// These convenience overloads discard the out values of the three-argument version.
        /// </summary>
        public static Curve GetCoreLayerCurve(HostObject host)
        {
            double width = 0;
            return GetCoreLayerCurve(host, out width);
        }

        public static Curve GetCoreLayerCurve(HostObject host, out double width)
        {
            width = 0;
            Boolean isStruct = false;

            return GetCoreLayerCurve(host, out width, out isStruct);
        }

        /// <summary>
        /// Width and isCoreStructure stay 0 and false, and null is returned, unless GetCoreLayer
        /// finds exactly one Structure layer in the core. In that case width is that layer's own
        /// width, not the host's.
        /// </summary>
        public static Curve GetCoreLayerCurve(HostObject host, out double width, out Boolean isCoreStructure)
        {
            isCoreStructure = false;
            width = 0;

            try
            {
                CompoundStructureLayerInfo info = GetCoreLayer(host);

                if (info != null)
                {
                    width = info.Layer.Width;
                    isCoreStructure = true;
                    return info.CenterCurve;
                }
            }
            catch { }

            return null;
        }
        
        /// <summary>
        /// Applies the same rule as GetCoreLayer but reports why it failed. message names the check
        /// that failed, and it stays empty when true is returned or an exception is caught.
        /// </summary>
        public static bool ValidateCoreLayers(Wall wall, out string message)
        {
            message = "";
            try
            {
                List<CompoundStructureLayerInfo> coreLayers = GetCoreLayers(wall);

                if ((coreLayers != null) && (coreLayers.Count > 0))
                {
                    List<CompoundStructureLayerInfo> structLayers = coreLayers.FindAll(predCoreLayerValidate);

                    if ((structLayers != null) && (structLayers.Count > 0))
                    {
                        if (structLayers.Count == 1)
                            return true;

                        else
                            message = "Found more than 1  structure layer in core boundary of wall.";
                    }
                    else
                        message = "No structure layer found in core boundary of wall.";
                }
                else
                    message = "Wall has no core layers.";
            }
            catch
            { }

            return false;
        }

        /// <summary>
        /// Pairs each layer with the parts whose centroid falls inside that layer's band. Each part
        /// is reduced to the centroid of its first solid, and parts with no solids are skipped.
        /// </summary>
        public static List<Tuple<CompoundStructureLayerInfo, List<Part>>> BindLayersWithParts(Document doc, List<CompoundStructureLayerInfo> allLayers, List<Part> parts, XYZ frameHostBottomToTopDirection)
        {
            List<Tuple<CompoundStructureLayerInfo, List<Part>>> retLst = new List<Tuple<CompoundStructureLayerInfo, List<Part>>>();

            try
            {
                List<Tuple<Part, XYZ>> centers = new List<Tuple<Part, XYZ>>();

                foreach (Part part in parts)
                {
                    List<Solid> solids = SolidUtilities.GetSolids(part);

                    if ((solids != null) && (solids.Count > 0))
                    {
                        centers.Add(new Tuple<Part, XYZ>(part, solids[0].ComputeCentroid()));
                    }
                }

                foreach (CompoundStructureLayerInfo layerInfo in allLayers)
                {
                    // Projecting centroids onto this plane, through the start of the layer curve
                    // with frameHostBottomToTopDirection as its normal, removes their height
                    // difference from the layer line before distances are measured.
                    Plane plane = new Plane(frameHostBottomToTopDirection, CurveUtils.GetEndPoint(layerInfo.CenterCurve, 0));

                    Tuple<CompoundStructureLayerInfo, List<Part>> layerParts = new Tuple<CompoundStructureLayerInfo, List<Part>>(layerInfo, new List<Part>());

                    foreach (Tuple<Part, XYZ> tupPC in centers)
                    {
                        XYZ pc = ProjectionUtils.PointProjectionOnPlane(plane, tupPC.Item2);
                        if (pc != null)
                        {
                            Line line = LineUtils.MakeLineUnbound(layerInfo.CenterCurve as Line);
                            
                            // The distance is taken to the layer line extended without end. For a
                            // layer 0.2 wide, a projected centroid 0.09 from the line is assigned
                            // and one 0.1 from it is not, because the test is strict.
                            if ((ProjectionUtils.GetPointProjected(line, pc).DistanceTo(pc) < (layerInfo.Layer.Width / 2.0)))
                            {
                                layerParts.Item2.Add(tupPC.Item1);
                            }
                        }
                    }
                    // Every layer gets an entry, with an empty part list when nothing matched. An
                    // exception ends both loops, and only the entries added so far are returned.
                    retLst.Add(layerParts);
                }
            }
            catch { }

            return retLst;
        }
        
    }//public static class HostObjectProfileUtilities
}
