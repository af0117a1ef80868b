namespace NordeMex.Geometry
{
    /// <summary>
    /// A point paired with a value measured for it (LineUtils sorts line end points by their
    /// distance along the line this way).
    /// </summary>
    public class am<TPoint, TDist>
    {
        public TPoint point;
        public TDist dist;

        public am(TPoint point, TDist dist)
        {
            this.point = point;
            this.dist = dist;
        }
    }
}
