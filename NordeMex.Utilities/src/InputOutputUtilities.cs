/*
 * Wraps common file and directory operations so that failures come back as return values or debug
 * log entries instead of exceptions. Most calls either return a success flag or an empty string,
 * or log the error and swallow it. It also opens Explorer at a file and probes write access by
 * creating and deleting a test file. The methods are independent and keep no state.
 */
using NordeMex.DebugUtilities;
using System;
using System.IO;
using System.Linq;

namespace NordeMex.Utilities
{
    public class InputOutputUtilities
    {
        public const string explorer = "explorer.exe";
        public static void GotoLocationAndSelectFile(string fullPath)
        {
            // Explorer's /select switch opens the containing folder with the file highlighted. The
            // quotes keep a path with spaces together as one argument.
            string param = "/select, \"" + fullPath + "\"";
            System.Diagnostics.Process.Start(explorer, param);
        }

        public static void DeleteFile(string fullFileName)
        {
            try
            {
                File.Delete(fullFileName);
            }
            catch (Exception ex)
            {
                // Any exception is logged through DebugUtils and not rethrown.
                DebugUtils.WriteLine(" DeleteFile(string fullFileName)  ", ex);
            }
        }
        /// <summary>
        /// An existing destination is overwritten by the copy. Success is
        /// judged by the file existing afterwards.
        /// </summary>
        public static bool CopyFile(string sourceFileName, string destFileName)
        {

            bool isSucseesfullyCoppied = false;
            try
            {
                // A file copied onto itself is left as it is.
                if (!string.Equals(Path.GetFullPath(sourceFileName), Path.GetFullPath(destFileName), StringComparison.OrdinalIgnoreCase))
                    File.Copy(sourceFileName, destFileName, true);
                // When both paths resolve to the same file, the copy is skipped and the result
                // reflects only whether that file exists.
                if (System.IO.File.Exists(destFileName))
                {
                    isSucseesfullyCoppied = true;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DeleteFile(string fullFileName)  ", ex);
            }
            return isSucseesfullyCoppied;
        }
        public static void MoveFile(string sourceFileName, string destFileName)
        {
            try
            {
                // File.Move refuses an existing destination, and that failure, like any other, is
                // only logged.
                System.IO.File.Move(sourceFileName, destFileName);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DeleteFile(string fullFileName)  ", ex);
            }
        }
        /// <summary>
        /// Returns true when the file ends up writable. It returns false for a null, empty or
        /// missing path, or when clearing the flag fails.
        /// </summary>
        public static bool RemoveReadOnlyAtribute(string filePath)
        {
            System.IO.FileInfo fileInfo = null;
            if (!string.IsNullOrEmpty(filePath) && System.IO.File.Exists(filePath))
            {

                fileInfo = new System.IO.FileInfo(filePath);
                if (fileInfo.IsReadOnly)
                {
                    try
                    {
                        fileInfo.IsReadOnly = false;
                    }
                    catch { }
                    
                }
                else
                {
                    return true;
                }
            }
            if (fileInfo != null)
            {
                // FileInfo caches attributes, so Refresh is needed to see whether clearing the
                // flag took effect.
                fileInfo.Refresh();
                if (!fileInfo.IsReadOnly)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Checks only for characters that are invalid in file names, so any path separator makes
        /// the name invalid. A null name throws inside and returns false.
        /// </summary>
        public static bool ValidateFileName(string fileName)
        {
            try
            {
                char[] invChars = System.IO.Path.GetInvalidFileNameChars();

                if (fileName.IndexOfAny(invChars) != -1)
                {
                    return false;
                }
                return true;
            }
            catch (Exception E)
            {
                DebugUtils.WriteLine(" aaaa  ", E);

            }
            return false;
        }



        public static bool CreateDirectory(string fullpath)
        {
            try
            {
                // Also returns true when the directory already exists, because CreateDirectory
                // then does nothing.
                Directory.CreateDirectory(fullpath);
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Creates fullpath if it is missing. If it exists and holds .txt files at its top level,
        /// the method creates the first free fullpath_1, fullpath_2 and so on, and writes that path
        /// back through the ref. An existing folder without .txt files is reused as it is. For
        /// example, with out and out_1 present and out holding a.txt, the result is out_2.
        /// </summary>
        public static bool CreateDirectoryWithNumber(ref string fullpath)
        {
            try
            {
                if (!Directory.Exists(fullpath))
                {
                    Directory.CreateDirectory(fullpath);
                }
                else
                {
                    string[] files = Directory.GetFiles(fullpath, "*.txt");
                    if (files != null && files.Count()>0)
                    {
                        bool directoryCreated = false;
                        int index=1;
                        while (!directoryCreated)
                        {
                            string numberedPath = fullpath + "_" + (index).ToString();
                            if (!Directory.Exists(numberedPath))
                            {
                                Directory.CreateDirectory(numberedPath);
                                fullpath = numberedPath;
                                directoryCreated = true;
                            }
                            index++;
                        }
                    }
                }
                    return true;
            }
            catch { }
            return false;
        }

        public static string GetFileDirectoryPath(string filePath)
        {
            try
            {
                // Returns an empty string unless the file exists on disk.
                if (!string.IsNullOrWhiteSpace(filePath) && System.IO.File.Exists(filePath))
                {
                    return System.IO.Path.GetDirectoryName(filePath);
                }
            }
            catch { }
            return string.Empty;
        }
        public static string GetFileName(string file)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(file))
                {
                    return System.IO.Path.GetFileName(file);
                }
            }
            catch { }
            return string.Empty;
        }
        public static string GetFileNameWithoutExtension(string file)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(file))
                {
                    return System.IO.Path.GetFileNameWithoutExtension(file);
                }
            }
            catch { }
            return string.Empty;
        }
        /// <summary>
        /// Probes write access by creating, writing and deleting test_Permissions.txt in the
        /// folder, replacing any existing file of that name. A folder that does not exist returns
        /// true without a probe, and any failure returns false.
        /// </summary>
        public static bool CheckWritePermissionsInApplicationDataFolder(string folder)
        {
            string file = folder + "\\test_Permissions.txt";
            if (Directory.Exists(folder))
            {
                try
                {
                    using (FileStream fs = new FileStream(file, FileMode.Create))
                    {
                        using (TextWriter tw = new StreamWriter(fs))
                        {
                            tw.WriteLine("some text");
                        }
                    }
                    File.Delete(file);
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        
        
        /// <summary>
        /// Creates the whole subfolder tree first so every file's target folder exists, then copies
        /// the files that match the filter. Target paths swap sourceDirectory for destDirectory in
        /// each found path. Failures on single items are skipped so one bad entry does not stop the
        /// rest.
        /// </summary>
        public static void CopyDirectoryAndSubDirectories(string sourceDirectory, string destDirectory, bool overwriteFiles = true, string copyFilesFilter = "*.*")
        {
            try
            {
                //Now Create all of the directories
                Directory.CreateDirectory(destDirectory);
                foreach (string newPath in Directory.GetDirectories(sourceDirectory, "*", SearchOption.AllDirectories))
                {
                    try
                    {
                        Directory.CreateDirectory(newPath.Replace(sourceDirectory, destDirectory));
                    }
                    catch { }
                }

                //Copy all the files & Replaces any files with the same name
                foreach (string newPath in Directory.GetFiles(sourceDirectory, copyFilesFilter, SearchOption.AllDirectories))
                {
                    try
                    {
                        File.Copy(newPath, newPath.Replace(sourceDirectory, destDirectory), overwriteFiles);
                    }
                    catch { }
                }
            }
            catch { }
        }

        public static void RenameDirectory(string currentDirectory, string newDirectory)
        {
            try
            {
                Directory.Move(currentDirectory, newDirectory);
            }
            catch { }
        }

        public static void DeleteDirectory(string currentDirectory)
        {
            try
            {
                // The delete is recursive and removes all contents. Failures, such as a missing
                // folder, are swallowed.
                Directory.Delete(currentDirectory, true);
            }
            catch { }
        }
        public static bool FileExists(string filePath)
        {
            try
            {
                return !string.IsNullOrWhiteSpace(filePath) && System.IO.File.Exists(filePath);
            }
            catch { }
            return false;
        }
    }
}
