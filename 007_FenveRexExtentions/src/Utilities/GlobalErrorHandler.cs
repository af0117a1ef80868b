namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// Part 006's GlobalErrorHandler (FenveRex.NetworkLicense.ExtentionFunctions), named here as
    /// this part's files call it; its static members are reached through this name.
    /// </summary>
    public class GlobalErrorHandler : FenveRex.NetworkLicense.ExtentionFunctions.GlobalErrorHandler
    {
    }
}
