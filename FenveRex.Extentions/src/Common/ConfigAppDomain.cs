namespace FenveRex.Extentions.Common
{
    /// <summary>
    /// Values shared through the AppDomain (component name, help address, application data
    /// folders). The class is part 006's ConfigAppDomain (FenveRex.NetworkLicense.ExtentionFunctions),
    /// named here as this part's files call it; its static members are reached through this name.
    /// </summary>
    public class ConfigAppDomain : FenveRex.NetworkLicense.ExtentionFunctions.ConfigAppDomain
    {
    }
}
