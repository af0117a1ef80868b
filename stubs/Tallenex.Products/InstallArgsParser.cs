// Stand-in for Tallenex.Products.InstallArgsParser (maker's library, not shipped):
// the arguments a package was installed with.
using System.Collections.Generic;

namespace Tallenex.Products
{
    public class InstallArgsParser
    {
        public InstallArgsParser(InstalledPackage package)
        {
            Parameters = package == null ? null : new List<InstallParameter>(package.InstallArgs);
        }

        public List<InstallParameter> Parameters { get; private set; }
    }
}
