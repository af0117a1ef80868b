// Stand-in for Tallenex.Products.InstalledPackage (maker's library, not shipped): the package as installed here.
using System.Collections.Generic;

namespace Tallenex.Products
{
    public class InstalledPackage
    {
        internal InstalledPackage(List<InstallParameter> installArgs)
        {
            InstallArgs = installArgs;
            Language = PackageSettings.Find(installArgs, "Language") ?? "en";
        }

        internal List<InstallParameter> InstallArgs { get; private set; }

        /// <summary>The language the package was installed in.</summary>
        public string Language { get; private set; }
    }
}
