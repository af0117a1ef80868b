// Stand-in for Autodesk.Revit.DB.GeometryInstance (Revit API): a family symbol's geometry placed by a transform.
namespace Autodesk.Revit.DB
{
    public class GeometryInstance : GeometryObject
    {
        private readonly GeometryElement _symbolGeometry;

        /// <summary>Stand-in only: symbol geometry (symbol coordinates) and where it is placed.</summary>
        public GeometryInstance(GeometryElement symbolGeometry, Transform transform)
        {
            _symbolGeometry = symbolGeometry;
            Transform = transform;
        }

        public Transform Transform { get; }

        public GeometryElement SymbolGeometry => _symbolGeometry;

        public GeometryElement GetSymbolGeometry() => _symbolGeometry;

        /// <summary>The symbol geometry moved to the model's coordinates.</summary>
        public GeometryElement GetInstanceGeometry() => _symbolGeometry.GetTransformed(Transform);

        internal override GeometryObject TransformedBy(Transform transform) =>
            new GeometryInstance(_symbolGeometry, transform.Multiply(Transform));

        // The family symbol whose geometry this is.
        public ElementType Symbol { get; set; }
    }
}
