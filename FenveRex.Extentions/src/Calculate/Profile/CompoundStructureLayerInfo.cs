/*
 * Bundles one compound-structure layer with its centre curve, the host thickness, the layer's
 * distances to the outer and inner faces, and flags for its position relative to the core. The
 * constructor derives the inner distance from the thickness and the outer distance; after that
 * every property is set independently. GetMaterialName resolves the layer's material against a
 * given document.
 */
namespace FenveRex.Extentions.Calculate.Profile
{
    using Autodesk.Revit.DB;

    using NordeMex.ElementUtils;
    using NordeMex.Geometry;

    public class CompoundStructureLayerInfo
    {
        #region Atributos

        private CompoundStructureLayer _layer;

        private Curve _centerCurve;

        private double _distanceFromExternalToCenter;

        private double _distanceFromInternalToCenter;

        private double _wallThickness;

        private bool _IsInCoreBoundary;

        private bool _isPreCoreBoundary;

        #endregion Atributos

        #region Propiedades

        public bool IsInCoreBoundary
        {
            get { return _IsInCoreBoundary; }
            set { _IsInCoreBoundary = value; }
        }

        /// <summary>
        /// Backed by the field that the constructor fills from its isPreCoreBoundary argument.
        /// </summary>
        public bool IsExteriorFromCore
        {
            get { return _isPreCoreBoundary; }
            set { _isPreCoreBoundary = value; }
        }

        public CompoundStructureLayer Layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        public Curve CenterCurve
        {
            get { return _centerCurve; }
            set { _centerCurve = value; }
        }

        /// <summary>
        /// Setting this later does not update DistanceFromInternalToCenter, which is derived only
        /// in the constructor.
        /// </summary>
        public double WallThickness
        {
            get { return _wallThickness; }
            set { _wallThickness = value; }
        }

        public double DistanceFromExternalToCenter
        {
            get { return _distanceFromExternalToCenter; }
            set { _distanceFromExternalToCenter = value; }
        }

        public double DistanceFromInternalToCenter
        {
            get { return _distanceFromInternalToCenter; }
            set { _distanceFromInternalToCenter = value; }
        }

        /// <summary>
        /// Public field not set by the constructor; it stays empty until a caller assigns it.
        /// </summary>
        public string FrameLayerType = "";
        
        #endregion Propiedades

        #region Constructors

        /// <summary>
        /// The internal distance is wallWidth minus distanceFromExternal. For example, a width of
        /// 0.8 and an external distance of 0.3 give 0.5.
        /// </summary>
        public CompoundStructureLayerInfo(CompoundStructureLayer layer, Curve centerCurve, double wallWidth, double distanceFromExternal, bool isInCoreBoundary, bool isPreCoreBoundary)
        { 
            _layer = layer;
            _centerCurve = centerCurve;
            _wallThickness = wallWidth;
            _distanceFromExternalToCenter = distanceFromExternal;
            _distanceFromInternalToCenter = wallWidth - distanceFromExternal;
            _IsInCoreBoundary = isInCoreBoundary;
            _isPreCoreBoundary = isPreCoreBoundary;
        }

        #endregion Constructors

        /// <summary>
        /// Returns the empty string when the layer is null or has no material. It also returns it
        /// when the id does not resolve to a Material in doc, because the failed cast leads to an
        /// exception that is caught.
        /// </summary>
        public string GetMaterialName(Document doc)
        {
            try
            {
                if (Layer != null && Layer.MaterialId != ElementId.InvalidElementId)
                {
                    return (CollectorUtils.GetElement(doc, Layer.MaterialId) as Material).Name;
                }
            }
            catch { }
            return "";
        }
    }
}
