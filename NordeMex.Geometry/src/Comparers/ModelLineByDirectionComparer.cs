/*
 * Orders model lines by the midpoints of their geometry curves along a direction, using
 * XYZ_ByDirectionComparer for the point test. Any exception, such as one from a null argument,
 * returns 0, so the pair is treated as equal.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace NordeMex.Geometry.Comparers
{
    // Compare model line according one direction.
    public class ModelLineByDirectionComparer : IComparer<ModelLine>
    {
        #region Private

        private XYZ_ByDirectionComparer _xyzComparer = null;
        #endregion

        #region Public
        public ModelLineByDirectionComparer(XYZ direction, Document doc)
        {
            _xyzComparer = new XYZ_ByDirectionComparer(direction, doc);
        }
        public int Compare(ModelLine x, ModelLine y)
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
