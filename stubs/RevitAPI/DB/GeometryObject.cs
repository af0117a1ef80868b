// Stand-in for Autodesk.Revit.DB.GeometryObject (Revit API): base of every geometric object.
namespace Autodesk.Revit.DB
{
    public abstract class GeometryObject
    {
        /// <summary>The same object moved by the transform (the stand-in's own helper).</summary>
        internal abstract GeometryObject TransformedBy(Transform transform);
    }
}
