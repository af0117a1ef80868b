namespace NordeMex.Geometry
{
    /// <summary>
    /// A point paired with a value measured for it (LineUtils sorts line end points by their
    /// distance along the line this way).
    /// </summary>
    public class MeasuredPoint<TPoint, TDist>
    {
        public TPoint point;
        public TDist dist;

        public MeasuredPoint(TPoint point, TDist dist)
        {
            this.point = point;
            this.dist = dist;
        }
    }
}
