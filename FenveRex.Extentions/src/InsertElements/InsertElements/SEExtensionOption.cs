namespace FenveRex.Extentions.InsertElements.InsertElements
{
    /// <summary>
    /// At which ends of a curve the laid-out points are extended to the curve's end points.
    /// </summary>
    public enum SEExtensionOption
    {
        None,
        Start,
        End,
        Both
    }
}
