// Stand-in for Tallenex.Products.Licence.LicenseTypeManager (maker's library, not shipped):
// the kinds of licence a package is sold with.
using System;

namespace Tallenex.Products.Licence
{
    public static class LicenseTypeManager
    {
        public enum LicenseType
        {
            Single,
            Network
        }

        /// <summary>The licence type a package parameter names; throws when it names none.</summary>
        public static LicenseType GetLicenseType(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("No licence type given.", "name");
            return (LicenseType)Enum.Parse(typeof(LicenseType), name.Trim(), true);
        }
    }
}
