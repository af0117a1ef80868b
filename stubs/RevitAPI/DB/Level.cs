// Stand-in for Autodesk.Revit.DB.Level: a level: a named elevation.
namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        public double Elevation { get; set; }

        // Elevation above the project base point; the stand-in's base point is at the origin.
        public double ProjectElevation { get { return Elevation; } }
    }
}
