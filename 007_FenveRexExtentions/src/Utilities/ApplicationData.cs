namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// The add-in's files in the user's application data folder. The class is part 006's
    /// ApplicationData (FenveRex.NetworkLicense.ExtentionFunctions), named here as this part's
    /// files call it; its static members are reached through this name.
    /// </summary>
    public class ApplicationData : FenveRex.NetworkLicense.ExtentionFunctions.ApplicationData
    {
    }
}
