/*
 * Orders model curves by the midpoints of their geometry curves along a direction, delegating the
 * point test to XYZ_ByDirectionComparer. Any exception, such as one from a null argument, returns
 * 0 and leaves the pair treated as equal.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace NordeMex.Geometry.Comparers
{
    // Compare model curve according one direction.
    public class ModelCurveByDirectionComparer : IComparer<ModelCurve>
    {
        #region Private
        private XYZ_ByDirectionComparer _xyzComparer = null;

        #endregion
        #region Public
        public ModelCurveByDirectionComparer(XYZ direction, Document doc)
        {
            _xyzComparer = new XYZ_ByDirectionComparer(direction, doc);
        }
        public int Compare(ModelCurve x, ModelCurve y)
        {
            try
            {
                return _xyzComparer.Compare(CurveUtils.GetMiddlePointOfCurve(x.GeometryCurve), CurveUtils.GetMiddlePointOfCurve(y.GeometryCurve));
            }
            catch { }
            return 0;
        }
        #endregion
    }
}
