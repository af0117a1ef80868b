// Stand-in for Tallenex.Products.PackageDefinition (maker's library, not shipped): what a package is.
namespace Tallenex.Products
{
    public class PackageDefinition
    {
        internal PackageDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
