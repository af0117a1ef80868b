// Stand-in for Autodesk.Revit.DB.FamilyInstance (Revit API): a placed family; its hand and facing
// directions are the X and Y of its transform.
namespace Autodesk.Revit.DB
{
    public class FamilyInstance : Instance
    {
        public Element Host { get; set; }
        public Reference HostFace { get; set; }
        public MEPModel MEPModel { get; internal set; }

        public XYZ HandOrientation => GetTransform().BasisX;
        public XYZ FacingOrientation => GetTransform().BasisY;

        /// <summary>The geometry of the family itself, before it is placed (symbol coordinates).</summary>
        public GeometryElement GetOriginalGeometry(Options options)
        {
            foreach (GeometryObject o in GeometryObjects)
                if (o is GeometryInstance instance)
                    return instance.GetSymbolGeometry();
            return get_Geometry(options);
        }
    }
}
