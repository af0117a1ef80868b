using System;
using System.IO;
using System.Windows.Forms;
using FenveRex.NetworkLicense.Classes;
using Tallenex.Products;

namespace FenveRex.NetworkLicense.ExtentionFunctions
{
    /// <summary>
    /// Работа с файлами приложения.
    /// </summary>
    public class ApplicationData
    {
        #region FileExistsAction enum
        /// <summary>
        /// Действия при создании нового файла, если уже есть одноименный.
        /// </summary>
        public enum FileExistsAction
        {
            /// <summary>
            /// Ничего не делать.
            /// </summary>
            None,
            /// <summary>
            /// Удалить файл.
            /// </summary>
            Delete,
            /// <summary>
            /// Удалить файл, если он захвачен другим приложение - добавить к имени порядковый номер.
            /// </summary>
            DeleteOrAddIndex,
            /// <summary>
            /// Добавить к имени старого файла порядковый номер.
            /// </summary>
            AddIndex
        }
        #endregion FileExistsAction enum
        #region Desiarilize
        /// <summary>
        /// Десериализация клаасса из xml-файла. Файл ищется в папке настроек пользователя.
        /// </summary>
        /// <param name="oSerializationClass">Тип сериализуемого объекта.</param>
        /// <param name="sFileName">Имя файла, который следует прочитать.</param>
        /// <returns>Объект, полученный из файла или null, если файл не найден.</returns>
        public static object DeserializeXml(Type oSerializationClass, string sFileName)
        {
            string sNewFile = GetFileName(sFileName, false);
            if (File.Exists(sNewFile))
                return Serializer.DeserializeXml(oSerializationClass, sNewFile);
            else
                return null;
        }

        /// <summary>
        /// Десериализация клаасса из xml-файла. Файл ищется в папке настроек пользователя.
        /// </summary>
        /// <param name="oSerializationClass">Тип сериализуемого объекта.</param>
        /// <param name="sFileName">Имя файла, который следует прочитать.</param>
        /// <param name="pcName">Имя ПК </param>
        /// <param name="pass">mac </param>
        /// <returns>Объект, полученный из файла или null, если файл не найден.</returns>
        public static object DeserializeLicenseXml(Type oSerializationClass, string sFileName,string pass,string pcName)
        {
            string sNewFile = GetFileName(sFileName, false);
            if(File.Exists(sNewFile))

            {
                string enc = Serializer.DeserializeXml(typeof(string), sNewFile) as string;
                string decS = string.Empty;
                try
                {
                    decS = MD5CryptoManager.Decrypt(enc, true, pass.ToLower());
                }
                catch
                {
                    decS = string.Empty;
                }
                if(string.IsNullOrEmpty(decS))
                {
                    #region UP
                    System.Collections.Generic.List<string> macUPLst =
                       new System.Collections.Generic.List<string>();
                    try
                    {
                        macUPLst =
                            FenveRex.NetworkLicense.Classes.Util.NewtorkUtilities.GetAllLocalMACs(System.Net.NetworkInformation.OperationalStatus.Up);
                    }
                    catch { }
                    #endregion UP

                    #region Down
                    System.Collections.Generic.List<string> macDNLst =
                        new System.Collections.Generic.List<string>();
                    try
                    {
                        macDNLst =
                            FenveRex.NetworkLicense.Classes.Util.NewtorkUtilities.GetAllLocalMACs(System.Net.NetworkInformation.OperationalStatus.Down);
                    }
                    catch { }
                    #endregion Down

                    System.Collections.Generic.List<string> macLst =
                       new System.Collections.Generic.List<string>();
                    if(macUPLst!= null && macUPLst.Count >0)
                    {
                        macLst.AddRange(macUPLst);
                    }
                    if (macDNLst != null && macDNLst.Count > 0)
                    {
                        macLst.AddRange(macDNLst);
                    }
                    if (macLst != null && macLst.Count > 0)
                    {
                        foreach (string s in macLst)
                        {
                            try
                            {
                                pass = pcName + s;

                                decS = MD5CryptoManager.Decrypt(enc, true, pass.ToLower());
                                break;
                            }
                            catch
                            {
                                decS = string.Empty;
                            }
                        }
                    }
                }
                if (!string.IsNullOrEmpty(decS))
                    return Serializer.DeserializeXml(decS, oSerializationClass);
                else
                {
                    MessageBox.Show(Tallenex.Mui.Localization.GetString("messageLicenceWasNotRetrieved")
                    , CurrentComponent.Component.DisplayName,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return null;
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Десериализация клаасса из зашифрованного xml-файла по указанному пути.
        /// </summary>
        /// <param name="oSerializationClass">Тип сериализуемого объекта.</param>
        /// <param name="fullPath">Полный путь к файлу, который следует прочитать.</param>
        /// <returns>Объект, полученный из файла или null, если файл не найден.</returns>
        public static object DeserializeLicenceFromPath(Type oSerializationClass, string fullPath,string pass)
        {
            if (File.Exists(fullPath))
            {
                string enc = Serializer.DeserializeXml(typeof(string),fullPath) as string;
                string dec = MD5CryptoManager.Decrypt(enc, true, pass.ToLower());
                return Serializer.DeserializeXml(dec, oSerializationClass);
            }
            else
                return null;
        }
        /// <summary>
        /// Десериализация клаасса из xml-файла по указанному пути.
        /// </summary>
        /// <param name="oSerializationClass">Тип сериализуемого объекта.</param>
        /// <param name="fullPath">Полный путь к файлу, который следует прочитать.</param>
        /// <returns>Объект, полученный из файла или null, если файл не найден.</returns>
        public static object DeserializeXmlFromPath(Type oSerializationClass, string fullPath)
        {
            if (File.Exists(fullPath))
                return Serializer.DeserializeXml(oSerializationClass, fullPath);
            else
                return null;
        }
        #endregion Desiarilize
        #region Serialize
        /// <summary>
        /// Сериализация класса при xml-файл. Файл лежит в папке настроек пользователя.
        /// </summary>
        /// <param name="oSerializationObject">Сериализуемый объект.</param>
        /// <param name="sFileName">Имя файла, в который следует сериализовать объект - без пути, например: 'options.cfg'.</param>
        public static void SerializeLicence(object oSerializationObject, string sFileName, string pass)
        {
            string sNewFile = GetFileName(sFileName, true);
            string enc = Serializer.SerializeXml(oSerializationObject);
            string dec = MD5CryptoManager.Encrypt(enc, true, pass.ToLower());
            Serializer.SerializeXml(dec, sNewFile);
        }
        /// <summary>
        /// Сериализация класса при xml-файл. Файл лежит в папке настроек пользователя.
        /// </summary>
        /// <param name="oSerializationObject">Сериализуемый объект.</param>
        /// <param name="sFileName">Имя файла, в который следует сериализовать объект - без пути, например: 'options.cfg'.</param>
        public static void SerializeXml(object oSerializationObject, string sFileName)
        {
            string sNewFile = GetFileName(sFileName, true);
            Serializer.SerializeXml(oSerializationObject, sNewFile);
        }

        /// <summary>
        /// Сериализация класса при xml-файл по указанному пути.
        /// </summary>
        /// <param name="oSerializationObject">Сериализуемый объект.</param>
        /// <param name="fullPath">Полный путь к файлу, в который следует сериализовать объект.</param>
        public static void SerializeXmlWithPath(object oSerializationObject, string fullPath)
        {
            Serializer.SerializeXml(oSerializationObject, fullPath);
        }

        /// <summary>
        /// Сериализация класса при зашифрованный xml-файл по указанному пути.
        /// </summary>
        /// <param name="oSerializationObject">Сериализуемый объект.</param>
        /// <param name="fullPath">Полный путь к файлу, в который следует сериализовать объект.</param>
        public static void SerializeLicenseXmlWithPath(object oSerializationObject,
            string fullPath,string pass)
        {
            string enc= Serializer.SerializeXml(oSerializationObject);
            string dec = MD5CryptoManager.Encrypt(enc, true, pass.ToLower());
            Serializer.SerializeXml(dec, fullPath);

        }
        #endregion Serialize
        /// <summary>
        /// Получение полного пути для файла настроек выполнения команды. Также при необходимости создает папки, входящие в путь.
        /// </summary>
        /// <param name="FileName">Имя файла - без пути, например: 'options.cfg'.</param>
        /// <param name="DeleteIfExist">Если true, то предыдущая версия файла будет удалена.</param>
        /// <returns>Полное имя файла, например: 'c:\Documents and Settings\[User]\Application Data\[ApplicationData_Product]\[ApplicationData_SubProduct]\Serial.cfg'</returns>
        public static string GetFileName(string FileName, bool DeleteIfExist)
        {
            return GetFileName(FileName, DeleteIfExist ? FileExistsAction.Delete : FileExistsAction.None);
        }
        /// <summary>
        /// Получение полного пути для файла настроек выполнения команды. Также при необходимости создает папки, входящие в путь.
        /// </summary>
        /// <param name="FileName">Имя файла - без пути, например: 'options.cfg'.</param>
        /// <param name="fileExistsAction">Действие при создании файла, если уже есть старый одноименный.</param>
        /// <returns>Полное имя файла, например: 'c:\Documents and Settings\[User]\Application Data\[ApplicationData_Product]\[ApplicationData_SubProduct]\Serial.cfg'</returns>
        public static string GetFileName(string FileName, FileExistsAction fileExistsAction)
        {
            FileName = Serializer.PrepareFileName(FileName);
            string sFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string ApplicationData_Product = GetProductFolderName();
            string ApplicationData_SubProduct = GetSubProductFolderName();

            string sRelativeFolder = Path.Combine(ApplicationData_Product, ApplicationData_SubProduct);
            string sRelativeFile = Path.Combine(sRelativeFolder, FileName);
            string sShortFileName = Path.GetFileName(sRelativeFile);
            sRelativeFolder = Path.GetDirectoryName(sRelativeFile);
            string s_Company_Product_User = Path.Combine(sFolderPath, sRelativeFolder);

            if (!Directory.Exists(s_Company_Product_User))
            {
                string[] folders = sRelativeFolder.Split(new char[] { '\\' });
                string sCurrentFolder = sFolderPath;
                for (int i = 0; i <= folders.Length - 1; i++)
                {
                    sCurrentFolder = sCurrentFolder + "\\" + folders[i];
                    if (!Directory.Exists(sCurrentFolder))
                        Directory.CreateDirectory(sCurrentFolder);
                }
            }

            string sNewFile = s_Company_Product_User + "\\" + sShortFileName;
            if (File.Exists(sNewFile))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        File.Delete(sNewFile);
                        break;
                    case FileExistsAction.DeleteOrAddIndex:
                        try
                        {
                            File.Delete(sNewFile);
                        }
                        catch (Exception)
                        {
                            //В сетевых вариантах запуска это нормально, когда файл захвачен другим пользователем - не будем пугать этим
                            // пользователя, просто перейдем на имя с индексом
                            int index = 1;
                            string sNewIndexedFile;
                            do
                            {
                                sNewIndexedFile = Path.GetFileNameWithoutExtension(FileName) + index + Path.GetExtension(FileName);
                                sNewFile = Path.Combine(s_Company_Product_User, sNewIndexedFile);
                                index++;
                            }
                            while (File.Exists(sNewFile));
                        }
                        break;
                    case FileExistsAction.AddIndex:
                        {
                            int index = 1;
                            string sNewIndexedFile;
                            do
                            {
                                sNewIndexedFile = Path.GetFileNameWithoutExtension(FileName) + index + Path.GetExtension(FileName);
                                sNewFile = Path.Combine(s_Company_Product_User, sNewIndexedFile);
                                index++;
                            }
                            while (File.Exists(sNewFile));
                        }
                        break;
                }
            }
            return sNewFile;
        }

        /// <summary>
        /// Полный путь файла в папке настроек пользователя, как его читает DeserializeXml; имеющийся файл не удаляется.
        /// </summary>
        /// <param name="FileName">Имя файла - без пути, например: 'options.cfg'.</param>
        public static string GetFilePath(string FileName)
        {
            return GetFileName(FileName, FileExistsAction.None);
        }

        /// <summary>
        /// Папка настроек пользователя: 'c:\Documents and Settings\[User]\Application Data\[ApplicationData_Product]\[ApplicationData_SubProduct]'.
        /// Создается, если ее нет.
        /// </summary>
        public static string GetApplicationDataAndToolFolder()
        {
            string sFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                Path.Combine(GetProductFolderName(), GetSubProductFolderName()));
            Directory.CreateDirectory(sFolder);
            return sFolder;
        }

        /// <summary>
        /// Полный путь файла в общей папке всех инструментов продукта: '...\Application Data\[ApplicationData_Product]\FileName'.
        /// Также при необходимости создает папку.
        /// </summary>
        /// <param name="FileName">Имя файла - без пути.</param>
        /// <param name="DeleteIfExist">Если true, то предыдущая версия файла будет удалена.</param>
        public static string GetFileNameInToolsFolder(string FileName, bool DeleteIfExist)
        {
            string sFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), GetProductFolderName());
            Directory.CreateDirectory(sFolder);
            string sNewFile = Path.Combine(sFolder, Serializer.PrepareFileName(FileName));
            if (DeleteIfExist && File.Exists(sNewFile))
                File.Delete(sNewFile);
            return sNewFile;
        }

        /// <summary>
        /// Переименование файла в папке настроек пользователя.
        /// Если файла нет или файл с новым именем уже есть, выбрасывается исключение.
        /// </summary>
        /// <param name="oldFileName">Имя файла - без пути (может содержать подпапки).</param>
        /// <param name="newFileName">Новое имя файла - без пути.</param>
        public static void RenameFile(string oldFileName, string newFileName)
        {
            File.Move(GetFileName(oldFileName, FileExistsAction.None), GetFileName(newFileName, FileExistsAction.None));
        }

        /// <summary>
        /// Копирование файла в папку настроек пользователя под именем sFileName (старая копия заменяется).
        /// </summary>
        /// <param name="fullPath">Полный путь копируемого файла.</param>
        /// <param name="sFileName">Имя копии - без пути, например: 'tmp.html'.</param>
        /// <returns>Полный путь копии.</returns>
        public static string CopyFile2IsolatedStorage(string fullPath, string sFileName)
        {
            string sNewFile = GetFileName(sFileName, FileExistsAction.Delete);
            File.Copy(fullPath, sNewFile);
            return sNewFile;
        }

        /// <summary>
        /// Имена папок продукта: значения, заданные ConfigAppDomain.InitAppDomain, иначе ресурсы этой сборки.
        /// </summary>
        private static string GetProductFolderName()
        {
            return ConfigAppDomain.GetValue("ApplicationData_ProductUF", FenveRex.NetworkLicense.Properties.Resources.ApplicationData_Product);
        }

        private static string GetSubProductFolderName()
        {
            return ConfigAppDomain.GetValue("ApplicationData_SubProductUF", FenveRex.NetworkLicense.Properties.Resources.ApplicationData_SubProduct);
        }

        /// <summary>
        /// Удаление файла из папки "Application Data".
        /// </summary>
        /// <param name="sFileName">Имя файла, - без пути, например: 'options.cfg'.</param>
        public static void DeleteFile(string sFileName)
        {
            string sNewFile = GetFileName(sFileName, true);
            try
            {
                File.Delete(sNewFile);
            }
            catch (Exception)
            {
            }
        }
    }
}
