// Stand-in for Tallenex.Products.PackageParameters (maker's library, not shipped): a package's named parameters.
using System.Collections.Generic;

namespace Tallenex.Products
{
    public class PackageParameters
    {
        private readonly List<InstallParameter> parameters;

        internal PackageParameters(List<InstallParameter> parameters)
        {
            this.parameters = parameters;
        }

        /// <summary>The value of the named parameter, or null when the package has none.</summary>
        public string GetValue(string name)
        {
            return PackageSettings.Find(parameters, name);
        }
    }
}
