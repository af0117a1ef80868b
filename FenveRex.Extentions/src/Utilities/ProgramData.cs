using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common;

namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// The add-in's shared files (configurations such as the formula calculator's, normative
    /// documents) in the machine's program data folder: '[Common Application Data]\[Product]\[SubProduct]',
    /// the product folders as ConfigAppDomain.InitAppDomain set them, else the add-in's resources.
    /// </summary>
    public static class ProgramData
    {
        public static string GetFolder()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                ConfigAppDomain.GetValue("ApplicationData_ProductUF", Properties.Resources.ApplicationData_Product),
                ConfigAppDomain.GetValue("ApplicationData_SubProductUF", Properties.Resources.ApplicationData_SubProduct));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>The full path of a file in the program data folder; a rooted path stays as it is.</summary>
        public static string GetFullPath(string FileName)
        {
            return Path.IsPathRooted(FileName) ? FileName : Path.Combine(GetFolder(), FileName);
        }

        /// <summary>
        /// The file as the model's project keeps it (beside the model file), else beside the
        /// add-in's assembly, else in the program data folder.
        /// </summary>
        public static string GetFullPath(Assembly assembly, Document document, string FileName)
        {
            if (document != null && !string.IsNullOrEmpty(document.PathName))
            {
                string besideModel = Path.Combine(Path.GetDirectoryName(document.PathName), FileName);
                if (File.Exists(besideModel))
                    return besideModel;
            }
            if (assembly != null && !string.IsNullOrEmpty(assembly.Location))
            {
                string besideAssembly = Path.Combine(Path.GetDirectoryName(assembly.Location), FileName);
                if (File.Exists(besideAssembly))
                    return besideAssembly;
            }
            return GetFullPath(FileName);
        }

        /// <summary>Opens the file with the program the system gives it; a missing file is not opened.</summary>
        public static void OpenFile(string FileName)
        {
            string path = GetFullPath(FileName);
            if (File.Exists(path))
                Process.Start(path);
        }
    }
}
