/*
 * Stores a curve's two end points as XYZPoint values and rebuilds bound Revit lines from them,
 * optionally moved by a vector. Every line builder returns null when doc is null, when either end
 * point is missing, or when line creation throws. Apart from the null check, doc is not used.
 * IsEqual compares end points without regard to direction.
 */
using Autodesk.Revit.DB;
using NordeMex.Geometry;
using XYZ = NordeMex.ElementUtils.StorageClasses.XYZPoint;

namespace FenveRex.Extentions.Common.StorageClasses
{
    public class SerializableCurve
    {
        XYZ startPoint;
        XYZ endPoint;

        public XYZ StartPoint { get => startPoint; set => startPoint = value; }
        public XYZ EndPoint { get => endPoint; set => endPoint = value; }

        #region constructor  
        public SerializableCurve()
        { }

        /// <summary>
        /// Only the end points are kept, so a non-straight curve comes back from GetLine as the
        /// straight chord between its ends.
        /// </summary>
        public SerializableCurve(Curve curve)
        {
            if (curve != null)
            {
                try
                {
                    this.startPoint = new XYZ(CurveUtils.GetEndPoint(curve, 0));
                    this.endPoint = new XYZ(CurveUtils.GetEndPoint(curve, 1));
                }
                catch
                { }
            }
        }
        public SerializableCurve(Autodesk.Revit.DB.XYZ start, Autodesk.Revit.DB.XYZ end)
        {
            try
            {
                this.startPoint = new XYZ(start);
                this.endPoint = new XYZ(end);
            }
            catch
            { }
        }
        #endregion

        #region methods  

        public Line GetLine(Autodesk.Revit.DB.Document doc)
        {
            Line result = null;

            try
            {
                if (doc != null)
                {
                    if (this.startPoint != null && this.endPoint != null)
                        result = LineUtils.NewLineBound(this.startPoint.GetXYZ(), this.endPoint.GetXYZ());
                }
            }
            catch
            { }
            return result;
        }
        /// <summary>
        /// Both ends move by transl. For example, (0,0,0)-(1,0,0) with transl (0,5,0) gives
        /// (0,5,0)-(1,5,0).
        /// </summary>
        public Line GetLine(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.XYZ transl)
        {
            Line result = null;

            try
            {
                if (doc != null)
                {
                    if (this.startPoint != null && this.endPoint != null)
                        result = LineUtils.NewLineBound(this.startPoint.GetXYZ() + transl, this.endPoint.GetXYZ() + transl);
                }
            }
            catch
            { }
            return result;
        }
        /// <summary>
        /// The shift is direction times offset, and direction is not normalised, so its length
        /// scales the move. Direction (0,0,2) with offset 3 lifts both ends by 6.
        /// </summary>
        public Line GetLinePushed(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.XYZ direction, double offset)
        {
            Line result = null;

            try
            {
                if (doc != null)
                {
                    if (this.startPoint != null && this.endPoint != null)
                        result = LineUtils.NewLineBound(this.startPoint.GetXYZ() + direction * offset, this.endPoint.GetXYZ() + direction * offset);
                }
            }
            catch
            { }
            return result;
        }
        /// <summary>
        /// Gives the same result as GetLine(doc, transl), using XYZ.Add instead of the plus
        /// operator.
        /// </summary>
        public Line GetLinePushed(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.XYZ transalationVec)
        {
            Line result = null;

            try
            {
                if (doc != null)
                {
                    if (this.startPoint != null && this.endPoint != null)
                        result = LineUtils.NewLineBound(
                            this.startPoint.GetXYZ().Add(transalationVec),
                            this.endPoint.GetXYZ().Add(transalationVec));
                }
            }
            catch
            { }
            return result;
        }
        /// <summary>
        /// A missing end point makes GetXYZ throw, so the caught exception yields 0.
        /// </summary>
        public double GetLength()
        {
            try
            {
                return this.StartPoint.GetXYZ().DistanceTo(this.EndPoint.GetXYZ());
            }
            catch
            { }
            return 0;
        }

        /// <summary>
        /// True when each of this curve's ends is almost equal, within Revit's tolerance, to either
        /// end of the other, so reversed curves count as equal. For example, (0,0,0)-(1,0,0)
        /// matches (1,0,0)-(0,0,0). A null argument or missing point returns false through the
        /// catch.
        /// </summary>
        internal bool IsEqual(SerializableCurve serializableCurve)
        {
            try
            {
                if (this.StartPoint.GetXYZ().IsAlmostEqualTo(serializableCurve.StartPoint.GetXYZ()) ||
                    this.StartPoint.GetXYZ().IsAlmostEqualTo(serializableCurve.EndPoint.GetXYZ()))
                {
                    if (this.EndPoint.GetXYZ().IsAlmostEqualTo(serializableCurve.StartPoint.GetXYZ()) ||
                        this.EndPoint.GetXYZ().IsAlmostEqualTo(serializableCurve.EndPoint.GetXYZ()))
                    {
                        return true;
                    }
                }
            }
            catch
            { }
            return false;
        }
        #endregion


        /// <summary>
        /// GetXYZ is called before the constructor's try, so cloning with a missing end point
        /// throws instead of returning a curve.
        /// </summary>
        public SerializableCurve Clone()
        {
            return new SerializableCurve(this.startPoint.GetXYZ(), this.endPoint.GetXYZ());
        }
    }
}
