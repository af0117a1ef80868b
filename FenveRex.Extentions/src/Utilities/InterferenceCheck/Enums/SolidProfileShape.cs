namespace FenveRex.Extentions.Utilities.InterferenceCheck.Enums
{
    /// <summary>
    /// The clearance body that a rule of the interference check puts around an element (InterferenceRun):
    /// a cylinder, a sphere (Sphere1) or a half sphere (Sphere2).
    /// </summary>
    public enum SolidProfileShape
    {
        Cilinder,
        Sphere1,
        Sphere2
    }
}
