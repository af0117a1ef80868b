namespace NordeMex.Geometry
{
    /// <summary>
    /// Side result of GetVectorDirection; Undefined covers parallel vectors.
    /// </summary>
    public enum VectorDirection
    {
        Undefined = 0,
        Right = 1,
        Left = 2,
        // The same sides as the turn from the main vector: counter-clockwise (positive) is left.
        Positive = Left,
        Negative = Right
    }
}
