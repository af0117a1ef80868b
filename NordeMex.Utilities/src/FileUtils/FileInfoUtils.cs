/*
 * Returns a file's last write time as text, in the default DateTime format when format is null,
 * empty or whitespace and in the given format otherwise, and returns an empty string when the
 * existence check fails or any step throws.
 */
using System;
using NordeMex.Utilities;
using System.IO;

namespace NordeMex.Utilities.FileUtils
{
    public static class FileInfoUtils
    {
        
        public static string GetFileLastWriteTime(string filePath, string format="")
        {
            try
            {
                if (InputOutputUtilities.FileExists(filePath))
                {
                    DateTime dtLastWrite = File.GetLastWriteTime(filePath);
                    if (string.IsNullOrWhiteSpace(format))
                    {
                        return dtLastWrite.ToString();
                    }
                    else
                    {
                        return dtLastWrite.ToString(format);
                    }
                }
            }catch{}
            return string.Empty;
        }
              
    }
}
