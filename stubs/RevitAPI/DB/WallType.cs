// Stand-in for Autodesk.Revit.DB.WallType: a wall type; its width is that of its layers.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class WallType : HostObjAttributes
    {
        public WallKind Kind { get; set; } = WallKind.Basic;

        public double Width
        {
            get
            {
                var structure = GetCompoundStructure();
                return structure == null ? 0 : structure.GetLayers().Sum(l => l.Width);
            }
        }
    }
}
