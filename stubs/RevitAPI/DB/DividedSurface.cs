// Stand-in for Autodesk.Revit.DB.DividedSurface: a divided surface on a face of its host.
namespace Autodesk.Revit.DB
{
    public class DividedSurface : Element
    {
        public Element Host { get; set; }
    }
}
