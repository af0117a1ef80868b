// Stand-in for Autodesk.Revit.DB.Grid (Revit API): a grid line.
namespace Autodesk.Revit.DB
{
    public class Grid : Element
    {
        private Curve _curve;

        // A grid read from a model file has its line as its location.
        public Curve Curve
        {
            get { return _curve ?? (Location is LocationCurve ? ((LocationCurve)Location).Curve : null); }
            set { _curve = value; }
        }
    }
}
