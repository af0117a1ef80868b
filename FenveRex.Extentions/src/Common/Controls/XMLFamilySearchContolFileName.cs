/*
 * Same static holder for the family search control's settings file name; assigning XmlFileName
 * changes it for all later readers.
 */
namespace FenveRex.Extentions.Common.Controls
{
    public static class XMLFamilySearchContolFileName
    {
        private static string _xmlFileName = "FamilySearchContolSettings.xml";

        public static string XmlFileName
        {
            get { return XMLFamilySearchContolFileName._xmlFileName; }
            set { XMLFamilySearchContolFileName._xmlFileName = value; }
        }
        
    }
}
