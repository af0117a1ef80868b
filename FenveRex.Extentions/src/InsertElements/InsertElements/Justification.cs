namespace FenveRex.Extentions.InsertElements.InsertElements
{
    /// <summary>
    /// Where along a curve elements are laid out from: its start, its middle or its end.
    /// </summary>
    public enum Justification
    {
        Start,
        Center,
        End
    }
}
