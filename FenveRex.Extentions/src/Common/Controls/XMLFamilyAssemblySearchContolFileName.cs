/*
 * Holds the assembly search control's settings file name in a static, writable property; a change
 * applies to every later reader in the process.
 */
namespace FenveRex.Extentions.Common.Controls
{
    public static class XMLFamilyAssemblySearchContolFileName
    {
        private static string _xmlFileName = "FamilySearchAssemblyContolSettings.xml";

        public static string XmlFileName
        {
            get { return XMLFamilyAssemblySearchContolFileName._xmlFileName; }
            set { XMLFamilyAssemblySearchContolFileName._xmlFileName = value; }
        }

    }
}
