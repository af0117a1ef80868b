using Tallenex.Products;

namespace FenveRex.NetworkLicense.Commands
{
    /// <summary>
    /// The help web of the installed package
    /// </summary>
    public class EHelpWeb
    {
        /// <summary>
        /// Address of the help web: the package parameter HelpURL, empty when the package has none
        /// </summary>
        public static string GetHelpURL()
        {
            return CurrentPackage.Package.Parameters.GetValue("HelpURL") ?? string.Empty;
        }
    }
}
