/*
 * Loads objects of a given type from the XML files of one directory. The instance methods scan the
 * directory given at construction with the *.xml filter and return either the objects alone or
 * each object paired with its file details. The static lookup scans the directory of a full path
 * and returns the entry for that one file. Each file is read in its own try block, so a file that
 * fails to deserialize or to cast to T is skipped without stopping the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;

using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Common.ConfigurationFiles
{
    public class SerializedTypeProvider
    {
        private string _path;
        private string _fileFilter = "*.xml";

        public SerializedTypeProvider(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The result order follows Directory.GetFiles. A missing directory or a listing error
        /// gives an empty list.
        /// </summary>
        public List<T> GetObjectsFromPath<T>()
        {
            List<T> retLst = new List<T>();

            try
            {
                if (Directory.Exists(_path))
                {
                    string[] fileArr = GetFilesFiltered(_path, _fileFilter);

                    if (fileArr != null)
                    {
                        foreach (string currFilePath in fileArr)
                        {
                            try
                            {
                                // Null results are dropped, so the list holds only objects that
                                // were read successfully.
                                T newObj = (T)ApplicationData.DeserializeXmlFromPath(typeof(T), currFilePath);

                                if (newObj != null)
                                {
                                    retLst.Add(newObj);
                                }
                            }
                            catch
                            { }
                        }//foreach (string currFilePath in fileArr)
                    }
                }
            }
            catch
            { }

            return retLst;
        } //public List<T> GetObjectsFromPath<T>()

        /// <summary>
        /// Runs the same scan as GetObjectsFromPath, but pairs each object with its path so that
        /// its FileInfo is available.
        /// </summary>
        public List<DeserializedObjectFromFile<T>> GetObjectsAndFileInfoFromPath<T>()
        {
            List<DeserializedObjectFromFile<T>> retLst = new List<DeserializedObjectFromFile<T>>();

            try
            {
                if (Directory.Exists(_path))
                {
                    string[] fileArr = GetFilesFiltered(_path, _fileFilter);

                    if (fileArr != null)
                    {
                        foreach (string currFilePath in fileArr)
                        {
                            try
                            {
                                T newObj = (T)ApplicationData.DeserializeXmlFromPath(typeof(T), currFilePath);

                                if (newObj != null)
                                {
                                    retLst.Add(new DeserializedObjectFromFile<T>(newObj, currFilePath));
                                }
                            }
                            catch
                            { }
                        }//foreach (string currFilePath in fileArr)
                    }
                }
            }
            catch
            { }

            return retLst;
        } //public List<DeserializedObjectFromFile<T>> GetObjectsAndFileInfoFromPath<T>()

        /// <summary>
        /// Every *.xml file in the directory is deserialized until the path matches. If no file
        /// matches or the matching one does not load, null is returned.
        /// </summary>
        public static DeserializedObjectFromFile<T> GetObjectAndFileInfoFromFullPath<T>(string fullPath)
        {
            DeserializedObjectFromFile<T> retObj
                = null;

            try
            {
                string dirPath = System.IO.Path.GetDirectoryName(fullPath);
                if (Directory.Exists(dirPath))
                {
                    // Uses a literal *.xml filter instead of _fileFilter because this method is
                    // static and has no instance to read the field from.
                    string[] fileArr = GetFilesFiltered(dirPath, "*.xml");

                    if (fileArr != null)
                    {
                        foreach (string currFilePath in fileArr)
                        {
                            try
                            {
                                T newObj = (T)ApplicationData.DeserializeXmlFromPath(typeof(T), currFilePath);
                                
                                // Paths are compared in full and ignoring case, so a path
                                // differing only in case or separators still matches.
                                if (newObj != null && string.Equals(Path.GetFullPath(currFilePath), Path.GetFullPath(fullPath), StringComparison.OrdinalIgnoreCase))
                                {
                                    retObj = new DeserializedObjectFromFile<T>(newObj, currFilePath);
                                    return retObj;
                                }
                            }
                            catch
                            { }
                        }//foreach (string currFilePath in fileArr)
                    }
                }
            }
            catch
            { }

            return retObj;
        }

        #region utilities

        /// <summary>
        /// Returns null instead of throwing when the directory cannot be listed, which is why every
        /// caller checks for null. With a three-letter extension filter such as *.xml,
        /// Directory.GetFiles also matches longer extensions that begin with those letters, such as
        /// .xmlx.
        /// </summary>
        public static String[] GetFilesFiltered(String path, String filter)
        {
            String[] retArr = null;
            try
            {
                retArr = Directory.GetFiles(path, filter);
            }
            catch { }
            return retArr;
        }
        #endregion

    }
}
