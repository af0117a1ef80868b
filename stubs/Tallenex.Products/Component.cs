// Stand-in for Tallenex.Products.Component (maker's library, not shipped): a component of a package.
namespace Tallenex.Products
{
    public class Component
    {
        internal Component(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; private set; }
    }
}
