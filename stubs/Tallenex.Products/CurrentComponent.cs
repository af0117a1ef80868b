// Stand-in for Tallenex.Products.CurrentComponent (maker's library, not shipped): the component that is running,
// named by DisplayName in the settings file Package.settings.
namespace Tallenex.Products
{
    public static class CurrentComponent
    {
        public static Component Component
        {
            get
            {
                var parameters = PackageSettings.Read();
                return new Component(PackageSettings.Find(parameters, "DisplayName")
                    ?? PackageSettings.Find(parameters, "Name") ?? string.Empty);
            }
        }
    }
}
