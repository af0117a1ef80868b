namespace NordeMex.Geometry
{
    /// <summary>
    /// Side result of GetVectorDirection; Undefined covers parallel vectors.
    /// </summary>
    public enum VectorDirection
    {
        Undefined = 0,
        Right = 1,
        Left = 2
    }
}
