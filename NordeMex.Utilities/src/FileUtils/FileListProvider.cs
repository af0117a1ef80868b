/*
 * Lists the .rfa files directly inside the directory given at construction and leaves out any file
 * whose name ends in a dot followed by four characters that parse as an integer. A missing or
 * unreadable directory, or any failure while filtering, yields an empty or partial list instead of
 * an exception.
 */
using System;
using System.Collections.Generic;
using NordeMex.Utilities;
using System.IO;

namespace NordeMex.Utilities.FileUtils
{
    public class FileListProvider
    {        
        string _path;
        string _fileFilter = "*.rfa";

        public FileListProvider(string path)
        {
            _path = path;
        }

        public List<string> GetObjectsFromPath(bool excludeRevitBackups = true)
        {
            List<string> files = new List<string>();
            try
            {
                if (System.IO.Directory.Exists(_path))
                {
                    string[] allFiles = GetFilesFiltered(_path, _fileFilter);
                    if(allFiles != null)
                    {
                        foreach(string filePath in allFiles)
                        {
                            string fileName = Path.GetFileNameWithoutExtension(filePath);
                            // Door.0003.rfa gives the name Door.0003 and the last segment 0003,
                            // which parses as 3, so the file is skipped. Door.rfa has only one
                            // segment and Door.abcd fails to parse, so both are kept.
                            string[] splitted = fileName.Split('.');
                            object yearInName = null;                                                      
                            if (splitted.Length > 1)
                            {
                                string yearCandidate = splitted[splitted.Length - 1];
                                if(yearCandidate.Length == 4)
                                {
                                    try
                                    {
                                        yearInName = Convert.ToInt32(yearCandidate); 
                                    }catch(Exception)
                                    {
                                        yearInName = null;
                                    }
                                }
                            }
                            if (yearInName == null)
                            {
                                files.Add(filePath);
                            }
                        }
                    }
                }
            }
            catch { }

            return files;
        }
        /// <summary>
        /// Returns null instead of throwing when the directory cannot be read, which is why the
        /// caller checks for null. Only the top directory is searched, not subdirectories.
        /// </summary>
        public static string[] GetFilesFiltered(string path, string filter)
        {
            string[] result = null;
            try
            {
                result = System.IO.Directory.GetFiles(path, filter);
            }
            catch
            {
            }
            return result;
        }
    }
}
