// Stand-in for FenveRex.ExcelReader.Commands, the maker's Excel reading entry point (not shipped).
// It hands the reading on to EPPlus.
using System;
using System.IO;
using OfficeOpenXml;

namespace FenveRex.ExcelReader
{
    public static class Commands
    {
        /// <summary>
        /// Reads an .xlsx workbook into memory, also while Excel holds it open; null when the file is missing or
        /// is not a workbook EPPlus can read.
        /// </summary>
        public static EReaderPack OpenExcel(string path)
        {
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    ExcelPackage package = new ExcelPackage();
                    package.Load(stream);
                    return new EReaderPack(package);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
