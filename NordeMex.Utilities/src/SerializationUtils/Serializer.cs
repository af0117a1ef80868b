/*
 * Turns objects into XML files or strings with XmlSerializer and reads them back, using either an
 * explicit path or a product/subproduct folder under the user's roaming application data. Saving
 * to that folder creates missing folder levels, deletes any old file through GetFullPath, then
 * writes via SerializeXml. Loading from it returns null when the file is absent and otherwise goes
 * through DeserializeXml. File-based methods pass the name through StringUtils.PrepareFileName
 * before opening it.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using NordeMex.DebugUtilities; 

namespace NordeMex.Utilities.SerializationUtils
{
    public class Serializer
    {
        /// <summary>
        /// Example: productFolder "A" and subProductFolder "B" give folder "A\B". If the full path
        /// is missing, the loop creates ApplicationData\A and then ApplicationData\A\B, one level
        /// at a time.
        /// </summary>
        public static void SerilizeIntoToolAppFolder(object oSerializationObject, string sFileName, string productFolder, string subProductFolder)
        {
            string folder = Path.Combine(productFolder, subProductFolder);
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string path = Path.Combine(appData, folder);
            if (Directory.Exists(path) == false)
            {
                string[] folders = folder.Split(new char[] { '\\' });
                string folderPath = appData;
                for (int i = 0; i <= folders.Length - 1; i++)
                {
                    folderPath = folderPath + "\\" + folders[i];
                    if (Directory.Exists(folderPath) == false)
                    {
                        Directory.CreateDirectory(folderPath);
                    }
                }
            }
            // Passing true removes any previous file before it is rewritten.
            string pathFileName = GetFullPath(path, sFileName, true);
            SerializeXml(oSerializationObject, pathFileName);
        }

        public static object DeserializeFromToolAppFolder(Type oSerializationClass, string sFileName, string productFolder, string subProductFolder)
        {
            string folder = Path.Combine(productFolder, subProductFolder);
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string path = Path.Combine(appData, folder);
            // Passing false keeps an existing file in place so it can be read.
            string pathFileName = GetFullPath(path, sFileName, false);
            if (File.Exists(pathFileName))
                return DeserializeXml(oSerializationClass, pathFileName);
            return null;
        }

        /// <summary>
        /// Joins folder and name with a literal backslash rather than Path.Combine. The file is
        /// deleted only when it exists and deleteExisting is true, and the joined path is returned
        /// either way.
        /// </summary>
        public static string GetFullPath(string folder, string FileName, bool deleteExisting)
        {
            string pathFileName = folder + @"\" + FileName;
            if (File.Exists(pathFileName))
            {
                if (deleteExisting)
                {
                    InputOutputUtilities.DeleteFile(pathFileName);
                }
            }
            return pathFileName;
        }

        public static void SerializeXml(object oSerializationObject, string sFileName)
        {
            // The serializer is built from the runtime type, so a derived instance is written with
            // its own members; a null object throws here before any file is opened.
            XmlSerializer oXS = new XmlSerializer(oSerializationObject.GetType());
            sFileName = StringUtils.PrepareFileName(sFileName);
            // FileMode.Create truncates an existing file or creates a new one.
            using (FileStream oSW = new FileStream(sFileName, FileMode.Create))
            {
                oXS.Serialize(oSW, oSerializationObject);
            }
        }

        /// <summary>
        /// The supplied serializer must have been built for the object's type, or Serialize throws.
        /// </summary>
        public static void SerializeXMLToFile(object oSerializationObject, string sFileName, XmlSerializer serializer)
        {
            sFileName = StringUtils.PrepareFileName(sFileName);
            using (FileStream oSW = new FileStream(sFileName, FileMode.Create))
            {
                serializer.Serialize(oSW, oSerializationObject);
            }
        }

        /// <summary>
        /// StringWriter reports UTF-16, so the XML declaration in the returned text names utf-16.
        /// </summary>
        public static string SerializeXmlToString(object oSerializationObject, XmlSerializer serializer)
        {
            StringWriter textWriter = new StringWriter();
            serializer.Serialize(textWriter, oSerializationObject);
            StringBuilder sb = textWriter.GetStringBuilder();
            return sb.ToString();
        }

        /// <summary>
        /// Same as SerializeXmlToString, but the serializer is built from the runtime type.
        /// </summary>
        public static string SerializeXml(object oSerializationObject)
        {
            XmlSerializer oXS = new XmlSerializer(oSerializationObject.GetType());
            StringWriter textWriter = new StringWriter();
            oXS.Serialize(textWriter, oSerializationObject);
            StringBuilder sb = textWriter.GetStringBuilder();
            return sb.ToString();
        }

        /// <summary>
        /// Returns null both when the file is missing and when anything inside the try fails. The
        /// exception is only logged, so callers cannot tell the two cases apart.
        /// </summary>
        public static object DeserializeXml(Type oSerializationClass, string sFileName, bool useFileStreamForDeserializer = false)
        {
            sFileName = StringUtils.PrepareFileName(sFileName);
            if (!File.Exists(sFileName))
                return null;
            object oActionObject = null;
            try
            {
                XmlSerializer oResoureXS = new XmlSerializer(oSerializationClass);
                if (useFileStreamForDeserializer)
                {
                    using (FileStream oSW = new FileStream(sFileName, FileMode.Open, FileAccess.Read))
                    {
                        oActionObject = oResoureXS.Deserialize(oSW);
                    }
                }
                else
                {
                    using (XmlTextReader reader = new XmlTextReader(new StreamReader(sFileName)))
                    {
                        // A null resolver stops the reader from fetching external DTDs or entities
                        // named in the file.
                        reader.XmlResolver = null;
                        oActionObject = oResoureXS.Deserialize(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DeserializeXml(Type oSerializationClass, string sFileName)  ",ex); 
            }       
            return oActionObject;
        }

        /// <summary>
        /// Null, empty or whitespace input returns null. Any exception is swallowed without logging
        /// and also gives null.
        /// </summary>
        public static object DeserializeXml(string s, Type oSerializationClass)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(s) == false)
                {
                    XmlSerializer oResoureXS = new XmlSerializer(oSerializationClass);
                    object oActionObject = null;
                    using (TextReader reader = new StringReader(s))
                    {
                        oActionObject = oResoureXS.Deserialize(reader);
                    }
                    return oActionObject;
                }
            }
            catch 
            { }      
            return null;
        }
    }
}
