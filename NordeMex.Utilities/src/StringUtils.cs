using System;
using System.Linq;

namespace NordeMex.Utilities
{
    /// <summary>
    /// Text helpers for file names and type-name suffixes.
    /// </summary>
    public class StringUtils
    {
        /// <summary>
        /// The format text with its {0}, {1}, ... places filled by the arguments in order.
        /// </summary>
        public static string FormatText(string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// A new list with the same texts, so changing it leaves the original as it was; a null
        /// list gives an empty one.
        /// </summary>
        public static System.Collections.Generic.List<string> Clone(System.Collections.Generic.List<string> list)
        {
            return list == null ? new System.Collections.Generic.List<string>() : new System.Collections.Generic.List<string>(list);
        }

        /// <summary>
        /// Removes the characters '&lt;' and '&gt;' from a file name; the path stays as given.
        /// </summary>
        /// <summary>
        /// The items of a list written as text, one a line or separated by ';' (trimmed, empty
        /// items left out).
        /// </summary>
        public static string[] GetParsedStringData(string data)
        {
            if (string.IsNullOrEmpty(data))
                return new string[0];
            return data.Split(new[] { ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();
        }

        public static string PrepareFileName(string fileName)
        {
            string newName = fileName;
            newName = newName.Replace("<", "");
            newName = newName.Replace(">", "");
            return newName;
        }

        /// <summary>
        /// The text after the last separator in the name, or an empty string when the name holds
        /// no separator.
        /// </summary>
        public static string getSymbolsAfterSeparator(string name, string separator)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(separator))
            {
                return string.Empty;
            }
            int index = name.LastIndexOf(separator, StringComparison.Ordinal);
            if (index < 0)
            {
                return string.Empty;
            }
            return name.Substring(index + separator.Length);
        }

        /// <summary>
        /// True when the text is made only of lower-case letters.
        /// </summary>
        public static bool IsLower(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            foreach (char c in text)
            {
                if (!char.IsLetter(c) || !char.IsLower(c))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when the text is made only of upper-case letters.
        /// </summary>
        public static bool IsUpper(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            foreach (char c in text)
            {
                if (!char.IsLetter(c) || !char.IsUpper(c))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Upper-case letters to their number in alphabetic order, counted like spreadsheet
        /// columns: A = 1, Z = 26, AA = 27.
        /// </summary>
        public static int LetterToNumber(string letters)
        {
            return LettersToNumber(letters, 'A');
        }

        /// <summary>
        /// Lower-case letters to their number: a = 1, z = 26, aa = 27.
        /// </summary>
        public static int LetterToNumberLower(string letters)
        {
            return LettersToNumber(letters, 'a');
        }

        private static int LettersToNumber(string letters, char first)
        {
            int number = 0;
            foreach (char c in letters)
            {
                number = number * 26 + (c - first + 1);
            }
            return number;
        }

        /// <summary>
        /// True when the text starts with the given beginning (ordinal, case-sensitive).
        /// </summary>
        public static bool CompareByLeft(string text, string start)
        {
            if (text == null || start == null || text.Length < start.Length)
            {
                return false;
            }
            return string.CompareOrdinal(text, 0, start, 0, start.Length) == 0;
        }

        /// <summary>
        /// True when the name holds a character that Revit does not allow in element names
        /// (\ : { } [ ] | ; &lt; &gt; ? ` ~), i.e. when the name is not valid as it stands.
        /// </summary>
        public static bool CheckForValidName(string name)
        {
            return name != null && name.IndexOfAny(new[] { '\\', ':', '{', '}', '[', ']', '|', ';', '<', '>', '?', '`', '~' }) >= 0;
        }
    }
}
