using System;
using System.Text;
using System.Xml.Serialization;
using FenveRex.NetworkLicense.ExtentionFunctions;
using System.Windows.Forms;
using Tallenex.Products;

namespace FenveRex.NetworkLicense.ExtentionFunctions
{
    /// <summary>
    /// Сериализация и десериализация объектов.
    /// </summary>
    public class Serializer
    {
        #region Сериализация XML
        /// <summary>
        /// Сериализация объекта в указанный файл.
        /// </summary>
        /// <param name="oSerializationObject">Сериализуемый объект.</param>
        /// <param name="sFileName">Файл, в который следует сериализовать объект.</param>
        public static void SerializeXml(object oSerializationObject, string sFileName)
        {
            sFileName = PrepareFileName(sFileName);
            XmlSerializer oSer = null;
            try
            {
                oSer = new XmlSerializer(oSerializationObject.GetType());
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                GlobalErrorHandler.SetLastSerializationError();
                ShowTextError("Revit locked Tools4Revit files.\nPlease restart Revit.");
                return;
            }
            using (System.IO.FileStream oFs = new System.IO.FileStream(sFileName, System.IO.FileMode.Create))
            {
                oSer.Serialize(oFs, oSerializationObject);
            }
        }

        public static void ShowTextError(string text)
        {
            try
            {
                MessageBox.Show(text, CurrentComponent.Component.DisplayName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Десериализация объекта из указанного файла.
        /// </summary>
        /// <param name="oSerializationClass">Тип сериализуемого объекта.</param>
        /// <param name="sFileName">Файл, из которого следует прочитать объект.</param>
        /// <returns>Созданный объект. Или null, если полезных данных в файле нет.</returns>
        public static object DeserializeXml(Type oSerializationClass, string sFileName)
        {
            sFileName = PrepareFileName(sFileName);
            XmlSerializer oSer = new XmlSerializer(oSerializationClass);
            System.IO.FileStream oFs = new System.IO.FileStream(sFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            object oDeserialized = null;
            try
            {
                oDeserialized = oSer.Deserialize(oFs);
            }
            finally
            {
                oFs.Close();
            }
            return oDeserialized;
        }

        /// <summary>
        /// Очистка имени файла от запрещенных символов.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        /// <returns>Имя файла без запрещенных символов.</returns>
        public static string PrepareFileName(string fileName)
        {
            string newName = fileName;
            newName = newName.Replace("<", "");
            newName = newName.Replace(">", "");
            return newName;
        }

        /// <summary>
        /// Десериализация объекта из строки.
        /// </summary>
        /// <param name="s">Строка с сериализованным объектом.</param>
        /// <param name="oSerializationClass">Тип сериализуемого объекта.</param>
        /// <returns>Созданный объект.</returns>
        public static object DeserializeXml(string s, Type oSerializationClass)
        {
            XmlSerializer oSer = new XmlSerializer(oSerializationClass);
            StringBuilder sb = new StringBuilder(s);
            System.IO.StringReader oFs = new System.IO.StringReader(s);
            object oDeserialized = oSer.Deserialize(oFs);
            return oDeserialized;
        }

        /// <summary>
        /// Сериализация объекта в строку.
        /// </summary>
        /// <param name="oSerializationObject">Сериализуемый объект.</param>
        /// <returns>Сериализованный объект в строковом представлении.</returns>
        public static string SerializeXml(object oSerializationObject)
        {
            XmlSerializer oSer = null;
            
            try
            {
                oSer = new XmlSerializer(oSerializationObject.GetType());
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                GlobalErrorHandler.SetLastSerializationError();
                return string.Empty;
            }

            System.IO.StringWriter oFs = new System.IO.StringWriter();
            oSer.Serialize(oFs, oSerializationObject);
            StringBuilder sb = oFs.GetStringBuilder();
            return sb.ToString();
        }
        #endregion Сериализация XML
    }
}
