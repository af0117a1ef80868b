// Stand-in for Tallenex.Products.Package (maker's library, not shipped): a product package.
namespace Tallenex.Products
{
    public class Package
    {
        internal Package(PackageDefinition definition, PackageParameters parameters)
        {
            Definition = definition;
            Parameters = parameters;
        }

        public PackageDefinition Definition { get; private set; }
        public PackageParameters Parameters { get; private set; }
    }
}
