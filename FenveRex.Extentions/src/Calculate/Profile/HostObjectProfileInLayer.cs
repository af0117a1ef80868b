/*
 * Pairs a wall or floor with one compound-structure layer and derives that layer's geometry.
 * Profile and ProfileWithOpenings come from the base profile manager, while ProfileCurve and
 * ProfilePlane come from the layer lookup. All four are computed on first read and cached, but a
 * null result is recomputed on the next read. The layer lookup walks the host's layers in order
 * and adds up the widths already passed. For each layer matching the needed one, it builds a
 * center line offset from a reference line; when none matches, the host's core layers are used
 * instead. Further helpers report profile Z extremes and check layer and vertical-side counts.
 */
namespace FenveRex.Extentions.Calculate.Profile
{
    using System.Collections.Generic;

    using Autodesk.Revit.DB;

    using NordeMex.ElementUtils;
    using NordeMex.Geometry;

    public class HostObjectProfileInLayer : IHostObjectProfile
    {
        private HostObject _host;

        private CompoundStructureLayerInfo _neededLayer;

        private Plane _profilePlane;

        /// <summary>
        /// Set to true here and not assigned elsewhere in this class, so both GetCurrentLayers
        /// overloads fall back to core layers whenever no layer matches.
        /// </summary>
        private bool _takeDefaultCoreIfNotFound = true;

        /// <summary>
        /// Protected, so derived classes can read or set the cached arrays directly.
        /// </summary>
        protected CurveArray _profile;

        protected CurveArray _profileWithOpenings;

        private Curve _profileCurve;

        /// <summary>
        /// Changing Host or NeededLayer does not clear the cached profiles, curve or plane, so set
        /// them before the first read of those properties.
        /// </summary>
        public HostObject Host
        {
            get => _host;
            set => _host = value;
        }

        public CompoundStructureLayerInfo NeededLayer
        {
            get => _neededLayer;
            set => _neededLayer = value;
        }

        /// <summary>
        /// Caches the result of the virtual GetCurrentLayerCurve(), so an override changes what is
        /// cached here.
        /// </summary>
        public Curve ProfileCurve
        {
            get
            {
                if (_profileCurve == null)
                {
                    _profileCurve = GetCurrentLayerCurve();
                }

                return _profileCurve;
            }
        }

        public HostObjectProfileInLayer(HostObject host, CompoundStructureLayerInfo csl)
        {
            _host = host;
            _neededLayer = csl;
        }

        public CurveArray Profile
        {
            get
            {
                if (_profile == null) _profile = BaseProfileManager.CalculateProfile(_host);

                return _profile;
            }
        }

        public CurveArray ProfileWithOpenings
        {
            get
            {
                if (_profileWithOpenings == null)
                    _profileWithOpenings = BaseProfileManager.CalculateProfileWithOpenings(_host);

                return _profileWithOpenings;
            }
            set => _profileWithOpenings = value;
        }

        public Plane ProfilePlane
        {
            get
            {
                if (_profilePlane == null)
                {
                    _profilePlane = GetProfilePlane();
                }

                return _profilePlane;
            }
        }

        /// <summary>
        /// Builds the plane from the host normal and the start point of the layer center curve. Any
        /// exception returns null, which ProfilePlane does not cache.
        /// </summary>
        public virtual Plane GetProfilePlane()
        {
            Plane plane = null;
            try
            {
               plane = new Plane(HostObjectUtilities.GetHostObjectNormal(_host), CurveUtils.GetEndPoint(GetCurrentLayerCurve(), 0));
            }
            catch
            {
            }

            return plane;
        }

        public virtual Curve GetCurrentLayerCurve()
        {
            var width = 0.0;
            return GetCurrentLayerCurve(out width);
        }

        /// <summary>
        /// Runs the layer lookup on another host but still matches against this instance's needed
        /// layer. Any host that is not a Wall goes to the floor overload through an as-cast. Width
        /// is the first match's Layer.Width, and the result is null when no layer is found or an
        /// exception occurs.
        /// </summary>
        public Curve GetCurrentLayerCurve(HostObject otherHostObject, out double width)
        {
            width = 0.0;
            try
            {
                var layers = new List<CompoundStructureLayerInfo>();
                if (otherHostObject is Wall)
                {
                    layers = GetCurrentLayers(otherHostObject as Wall);
                }
                else
                {
                    layers = GetCurrentLayers(otherHostObject as Floor);
                }

                if (layers != null && layers.Count > 0 && layers[0] != null)
                {
                    width = layers[0].Layer.Width;
                    return layers[0].CenterCurve;
                }
            }
            catch
            {
            }

            return null;
        }

        public Curve GetCurrentLayerCurve(out double width)
        {
            width = 0.0;
            var isCoreStructure = false;
            return GetCurrentLayerCurve(out width, out isCoreStructure);
        }

        /// <summary>
        /// Uses the first current layer; isCoreStructure is true when that layer's function is
        /// Structure.
        /// </summary>
        private Curve GetCurrentLayerCurve(out double width, out bool isCoreStructure)
        {
            isCoreStructure = false;
            width = 0.0;
            try
            {
                var currentLayer = GetCurrentLayer();
                if (currentLayer != null)
                {
                    width = currentLayer.Layer.Width;
                    isCoreStructure = currentLayer.Layer.Function == MaterialFunctionAssignment.Structure;
                    return currentLayer.CenterCurve;
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Returns 0 when no layer is found.
        /// </summary>
        public double GetCurrentLayerWidth()
        {
            var width = 0.0;
            GetCurrentLayerCurve(out width);
            return width;
        }

        public CompoundStructureLayerInfo GetCurrentLayer()
        {
            try
            {
                var currentLayers = GetCurrentLayers();
                if (currentLayers != null && currentLayers.Count > 0)
                {
                    return currentLayers[0];
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// A host that is neither a Wall nor a Floor gives an empty list.
        /// </summary>
        public List<CompoundStructureLayerInfo> GetCurrentLayers()
        {
            var layers = new List<CompoundStructureLayerInfo>();
            try
            {
                if (Host is Wall)
                {
                    return GetCurrentLayers((Wall)Host);
                }

                if (Host is Floor)
                {
                    return GetCurrentLayers((Floor)Host);
                }
            }
            catch
            {
            }

            return layers;
        }

        /// <summary>
        /// Several layers can match, so the list may hold more than one; callers take the first. An
        /// exception or no match falls back to the core layers.
        /// </summary>
        public List<CompoundStructureLayerInfo> GetCurrentLayers(Wall wall)
        {
            var layers = new List<CompoundStructureLayerInfo>();
            try
            {
                var allLayers = HostObjectProfileUtilities.GetAllLayers(wall);
                if (allLayers != null && allLayers.Count > 0)
                {
                    var widthBefore = 0.0;
                    var locationCurveCurve = LocationUtils.GetLocationCurveCurve(wall);
                    foreach (var compoundStructureLayerInfo in allLayers)
                    {
                        var width = compoundStructureLayerInfo.Layer.Width;
                        // The offset is the distance from the location line to the layer center
                        // along wall.Orientation: half the wall width, minus earlier layers, minus
                        // half this layer. Example: a 0.8-wide wall with layers 0.2, 0.4 and 0.2
                        // gives offsets 0.3, 0 and -0.3, so the first listed layer lies on the
                        // Orientation side.
                        var offset = (-0.5 * width) - widthBefore + (wall.Width / 2.0);
                        if (IsLayersEqual(compoundStructureLayerInfo, _neededLayer))
                        {
                            var shift = wall.Orientation * offset;
                            var curve = LineUtils.NewLineBound(CurveUtils.GetEndPoint(locationCurveCurve, 0) + shift, CurveUtils.GetEndPoint(locationCurveCurve, 1) + shift);
                            // The rebuilt info keeps the original layer but carries the shifted
                            // bound line, the full wall width and the width of all layers before
                            // it.
                            layers.Add(new CompoundStructureLayerInfo(compoundStructureLayerInfo.Layer, curve, wall.Width, widthBefore, compoundStructureLayerInfo.IsInCoreBoundary, compoundStructureLayerInfo.IsExteriorFromCore));
                        }

                        // widthBefore grows for every layer, matched or not, so offsets follow the
                        // actual stacking order.
                        widthBefore += width;
                    }
                }
            }
            catch
            {
            }

            if (layers.Count == 0 && _takeDefaultCoreIfNotFound)
            {
                layers = HostObjectProfileUtilities.GetCoreLayers(wall);
            }

            return layers;
        }

        public List<CompoundStructureLayerInfo> GetCurrentLayers(Floor floor)
        {
            var layers = new List<CompoundStructureLayerInfo>();
            try
            {
                var allLayers = HostObjectProfileUtilities.GetAllLayers(floor);
                if (allLayers != null && allLayers.Count > 0)
                {
                    var widthBefore = 0.0;
                    // Only the first bottom face is used, and the centroid of its first triangle
                    // gives a point inside that face.
                    var bottomFace = floor.GetGeometryObjectFromReference(HostObjectUtils.GetBottomFaces(floor)[0]) as Face;
                    var triangle = bottomFace.Triangulate().get_Triangle(0);
                    var xyz = (triangle.get_Vertex(0) + triangle.get_Vertex(1) + triangle.get_Vertex(2)) / 3.0;
                    // The bottom face under a point inside it serves as the reference point; moving
                    // half the layer-stack thickness against the bottom normal places it mid-depth.
                    var verticalProjectionPoint = floor.GetVerticalProjectionPoint(xyz, FloorFace.Bottom);
                    var normalAtVerticalProjectionPoint = floor.GetNormalAtVerticalProjectionPoint(verticalProjectionPoint, FloorFace.Bottom);
                    var thicknessFromLayers = CompoundStructureLayerUtils.GetThicknessFromLayers(floor);
                    var floorStartToEndDirection = FloorUtils.GetFloorStartToEndDirection(floor);
                    verticalProjectionPoint += (normalAtVerticalProjectionPoint.Negate() * (thicknessFromLayers / 2.0));
                    // The reference line is 20 internal units long, centered on the mid-depth
                    // point and running along the floor's start-to-end direction. It is not tied
                    // to the floor's real extent.
                    var curve = LineUtils.NewLineBound(verticalProjectionPoint + (floorStartToEndDirection * -10.0), verticalProjectionPoint + (floorStartToEndDirection * 10.0));
                    foreach (var compoundStructureLayerInfo in allLayers)
                    {
                        var width = compoundStructureLayerInfo.Layer.Width;
                        // Uses the same stacking formula as for walls, with the layer-stack
                        // thickness in place of wall width and the shift along the negated bottom
                        // normal. Example: thickness 1.0 with layers 0.25 and 0.75 gives offsets
                        // 0.375 and -0.125.
                        var offset = (-0.5 * width) - widthBefore + (thicknessFromLayers / 2.0);
                        if (IsLayersEqual(compoundStructureLayerInfo, _neededLayer))
                        {
                            var shift = normalAtVerticalProjectionPoint.Negate() * offset;
                            var layerCurve = LineUtils.NewLineBound(CurveUtils.GetEndPoint(curve, 0) + shift, CurveUtils.GetEndPoint(curve, 1) + shift);
                            layers.Add(new CompoundStructureLayerInfo(compoundStructureLayerInfo.Layer, layerCurve, thicknessFromLayers, widthBefore, compoundStructureLayerInfo.IsInCoreBoundary, compoundStructureLayerInfo.IsExteriorFromCore));
                        }

                        widthBefore += width;
                    }
                }
            }
            catch
            {
            }

            if (layers.Count == 0 && _takeDefaultCoreIfNotFound)
            {
                layers = HostObjectProfileUtilities.GetCoreLayers(floor);
            }

            return layers;
        }

        public List<CompoundStructureLayerInfo> GetAllLayers()
        {
            return HostObjectProfileUtilities.GetAllLayers(Host);
        }

        /// <summary>
        /// Only curve end points are compared, so a curve bulging below its ends is not accounted
        /// for. An empty profile returns double.MaxValue, and an exception returns the lowest value
        /// seen so far.
        /// </summary>
        public double GetLowestProfileZ()
        {
            var lowestZ = 0.0;
            try
            {
                lowestZ = double.MaxValue;
                foreach (Curve curve in Profile)
                {
                    var endPoint = CurveUtils.GetEndPoint(curve, 0);
                    var endPoint2 = CurveUtils.GetEndPoint(curve, 1);
                    if (endPoint.Z < lowestZ)
                    {
                        lowestZ = endPoint.Z;
                    }

                    if (endPoint2.Z < lowestZ)
                    {
                        lowestZ = endPoint2.Z;
                    }
                }
            }
            catch
            {
            }

            return lowestZ;
        }

        /// <summary>
        /// Mirrors GetLowestProfileZ, so an empty profile gives double.MinValue.
        /// </summary>
        public double GetHighestProfileZ()
        {
            var highestZ = 0.0;
            try
            {
                highestZ = double.MinValue;
                foreach (Curve curve in Profile)
                {
                    var endPoint = CurveUtils.GetEndPoint(curve, 0);
                    var endPoint2 = CurveUtils.GetEndPoint(curve, 1);
                    if (endPoint.Z > highestZ)
                    {
                        highestZ = endPoint.Z;
                    }

                    if (endPoint2.Z > highestZ)
                    {
                        highestZ = endPoint2.Z;
                    }
                }
            }
            catch
            {
            }

            return highestZ;
        }

        /// <summary>
        /// Layers match when they have the same material id and the same exterior and core flags.
        /// Failing that, they match when the flags agree and both material names are equal and not
        /// blank. A null argument or an exception gives false.
        /// </summary>
        public bool IsLayersEqual(CompoundStructureLayerInfo a, CompoundStructureLayerInfo b)
        {
            try
            {
                if (a != null && b != null)
                {
                    if (a.Layer.MaterialId == b.Layer.MaterialId && a.IsExteriorFromCore == b.IsExteriorFromCore && a.IsInCoreBoundary == b.IsInCoreBoundary)
                    {
                        return true;
                    }

                    if (a.IsExteriorFromCore == b.IsExteriorFromCore && a.IsInCoreBoundary == b.IsInCoreBoundary)
                    {
                        var materialName = a.GetMaterialName(Host.Document);
                        var materialName2 = b.GetMaterialName(Host.Document);
                        if (!string.IsNullOrWhiteSpace(materialName) && !string.IsNullOrWhiteSpace(materialName2) && materialName == materialName2)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Checks whatever GetCurrentLayers(wall) returns, either matched layers or the core
        /// fallback. It passes only when exactly one of them has the Structure function; otherwise
        /// message explains why, and it stays empty if an exception occurs.
        /// </summary>
        public bool ValidateCoreLayers(Wall wall, out string message)
        {
            message = "";
            try
            {
                var currentLayers = GetCurrentLayers(wall);
                if (currentLayers != null && currentLayers.Count > 0)
                {
                    var structureLayers = currentLayers.FindAll(x => x.Layer.Function == MaterialFunctionAssignment.Structure);
                    if (structureLayers != null && structureLayers.Count > 0)
                    {
                        if (structureLayers.Count == 1)
                        {
                            return true;
                        }

                        message = "Found more than 1  structure layer in core boundary of wall.";
                    }
                    else
                    {
                        message = "No structure layer found in core boundary of wall.";
                    }
                }
                else
                {
                    message = "Wall has no core layers.";
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Fails as soon as a third vertical curve is seen; an exception while reading the profile
        /// returns true.
        /// </summary>
        public bool ValidateSingleSides()
        {
            try
            {
                var verticalCurves = 0;
                foreach (Curve curve in Profile)
                {
                    // ++verticalCurves runs only for vertical curves, because && short-circuits.
                    if (CurveUtils.IsCurveVertical(curve) && ++verticalCurves > 2)
                    {
                        return false;
                    }
                }
            }
            catch
            {
            }

            return true;
        }
    }
}
