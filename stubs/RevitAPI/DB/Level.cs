// Stand-in for Autodesk.Revit.DB.Level: a level: a named elevation.
namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        public double Elevation { get; set; }
    }
}
