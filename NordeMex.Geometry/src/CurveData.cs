/*
 * Plain mutable holder that pairs a curve with a point and an integer index. The parameterless
 * constructor leaves them at 0 and null.
 */
using Autodesk.Revit.DB;

namespace NordeMex.Geometry
{
    public class CurveData
    {
        #region Public
        public int Index;
        public XYZ Point;
        public Curve Curve;

        public CurveData()
        {

        }
        public CurveData(int Index,XYZ Point,Curve Curve)
        {
            this.Index = Index;
            this.Point = Point;
            this.Curve = Curve;
        }
        #endregion
    }
}
