/*
 * Serializes an object to XML, written to a file or returned as a string, by building an
 * XmlSerializer for its runtime type and passing it to the NordeMex helpers; if building the
 * serializer throws an ExternalException, the error is recorded, a localized message is shown, and
 * nothing is serialized.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using NordeMex.Utilities.SerializationUtils;

using Tallenex.Mui;

namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// Providing serialization as XML.
    /// </summary>
    public class Serializer
    {
        public static void SerializeXml(object oSerializationObject, string sFileName)
        {
            XmlSerializer oXmlSerializer = null;
            try
            {
                // The runtime type is used, so derived objects serialize with their own members; a
                // null object throws here, and that exception is not caught.
                oXmlSerializer = new XmlSerializer(oSerializationObject.GetType());
            }
            catch (ExternalException)
            {
                GlobalErrorHandler.SetLastSerializationError();
                MessageBoxUtilities.ShowTextError(Localization.GetString("message055"));
                return;
            }
            NordeMex.Utilities.SerializationUtils.Serializer.SerializeXMLToFile(oSerializationObject, sFileName, oXmlSerializer);
        }

        public static string SerializeXml(object oSerializationObject)
        {
            XmlSerializer oXmlSerializer = null;
            try
            {
                oXmlSerializer = new XmlSerializer(oSerializationObject.GetType());
            }
            catch (ExternalException)
            {
                GlobalErrorHandler.SetLastSerializationError();
                MessageBoxUtilities.ShowTextError(Localization.GetString("message055"));
                // An empty string signals this failure to callers.
                return string.Empty;
            }
            return NordeMex.Utilities.SerializationUtils.Serializer.SerializeXmlToString(oSerializationObject, oXmlSerializer);
        }

    }
}
