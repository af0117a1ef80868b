// Stand-in for Tallenex.Products.InstallParameter (maker's library, not shipped): one install argument.
namespace Tallenex.Products
{
    public class InstallParameter
    {
        public InstallParameter(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; private set; }
        public string Value { get; private set; }
    }
}
