/*
 * Natural-order comparers for strings and TreeNode texts, plus adapters between the generic and
 * non-generic comparer interfaces. Each alphanumeric comparer splits both texts into chunks of
 * digits (optionally led by '-') or of non-digits, and compares the chunks pairwise. Numeric pairs
 * go to CompareNumericChunks and other pairs are compared as text. The first unequal pair decides.
 * The two comparers differ only in text comparison: current culture and case-sensitive, or
 * invariant culture ignoring case.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace NordeMex.Utilities.Comparers
{
	public class StringComparers
	{
		/// <summary>
		/// Compares numeric chunks by value without parsing, so digit runs longer than any integer
		/// type still order correctly. Signs decide first. For equal signs, the shorter digit run
		/// is smaller and equal lengths compare digit by digit. The result is flipped for two
		/// negatives, so "-123" vs "-45" gives 1 by length, then -1.
		/// </summary>
		internal static int CompareNumericChunks(string a, string b)
		{
			// The comparers below build chunks in buffers sized to the whole text, so the unused
			// tail is '\0' padding that must not count as digits.
			a = a.TrimEnd('\0');
			b = b.TrimEnd('\0');
			bool negA = a[0] == '-';
			bool negB = b[0] == '-';
			string digitsA = (negA ? a.Substring(1) : a).TrimStart('0');
			string digitsB = (negB ? b.Substring(1) : b).TrimStart('0');
			// A minus sign on an all-zero chunk is dropped, so "-00" equals "0" instead of sorting
			// below it.
			if (digitsA.Length == 0) negA = false;
			if (digitsB.Length == 0) negB = false;
			if (negA != negB) return negA ? -1 : 1;
			// Leading zeros are already gone, so digit count orders by magnitude; Math.Sign keeps
			// the result at -1, 0 or 1.
			int cmp = digitsA.Length != digitsB.Length ? digitsA.Length.CompareTo(digitsB.Length) : Math.Sign(string.CompareOrdinal(digitsA, digitsB));
			return negA ? -cmp : cmp;
		}
	}

	#region Generic Comparer
	/// <summary>
	/// Adapts a non-generic IComparer to IComparer&lt;T&gt;; each pair is passed on as objects, so
	/// value types are boxed.
	/// </summary>
	public class GenericComparer<T> : IComparer<T>
	{
		private IComparer _Comparer;

		public GenericComparer(IComparer comparer)
		{
			_Comparer = comparer;
		}


		public int Compare(T a, T b)
		{
			return _Comparer.Compare(a, b);
		}
	}
	#endregion

	#region Non Generic Comparer
	/// <summary>
	/// Adapts an IComparer&lt;T&gt; for APIs that take a non-generic IComparer; both arguments are
	/// cast to T, so an object of another type throws InvalidCastException.
	/// </summary>
	public class NonGenericComparer<T> : IComparer
	{
		private IComparer<T> _Comparer;
		public NonGenericComparer(IComparer<T> comparer)
		{
			_Comparer = comparer;
		}


		public int Compare(object a, object b)
		{
			return _Comparer.Compare((T)a, (T)b);
		}
	}
	#endregion

	#region Alphanum comparers
    public class AlphanumComparatorFast<T> : IComparer<T>
    {
        public int Compare(T x, T y)
        {
            #region
            string s1 = null;
            string s2 = null;
            // Only strings and TreeNode texts are compared. A null or other-typed x returns 0
            // before y is even read, and likewise for y, so such items count as equal to anything.
            if (x is string)
            {
                s1 = x as string;
            }
            else if (x is TreeNode)
            {
                s1 = (x as TreeNode).Text;
            }
            if(s1 ==null)
            {
                return 0;
            }
            if (y is string)
            {
                s2 = y as string;
            }
            else if (y is TreeNode)
            {
                s2 = (y as TreeNode).Text;
            }
            if (s2 == null)
            {
                return 0;
            }
            #endregion

            int len1 = s1.Length;
            int len2 = s2.Length;
            int marker1 = 0;
            int marker2 = 0;

            // Walk through two the strings with two markers.
            while (marker1 < len1 && marker2 < len2)
            {
                // ch1 and ch2 open the next chunk in each text; every outer pass consumes exactly
                // one chunk from each.
                char ch1 = s1[marker1];
                char ch2 = s2[marker2];

                // Some buffers we can build up characters in for each chunk.
                char[] space1 = new char[len1];
                int loc1 = 0;
                char[] space2 = new char[len2];
                int loc2 = 0;

                // Walk through all following characters that are digits or
                // characters in BOTH strings starting at the appropriate marker.
                // Collect char arrays.
                do
                {
                    // Characters are added while the next one has the same digit-ness as the
                    // chunk's first and neither is '-', or while the chunk began with '-' and the
                    // next is a digit. So '-' always opens a new chunk: "a-12b" splits into "a",
                    // "-12", "b", and "x-y" into "x", "-", "y".
                    space1[loc1++] = ch1;
                    marker1++;

                    if (marker1 < len1)
                    {
                        ch1 = s1[marker1];
                    }
                } while (marker1 < len1 && ((char.IsDigit(ch1) == char.IsDigit(space1[0]) && space1[0] != '-' && ch1 != '-') || (space1[0] == '-' && char.IsDigit(ch1))));

                do
                {
                    // The second text is chunked the same way; the two chunk sequences advance in
                    // step, so chunk boundaries need not line up by position.
                    space2[loc2++] = ch2;
                    marker2++;

                    if (marker2 < len2)
                    {
                        ch2 = s2[marker2];
                    }
                } while (marker2 < len2 && ((char.IsDigit(ch2) == char.IsDigit(space2[0]) && space2[0] != '-' && ch2 != '-') || (space2[0] == '-' && char.IsDigit(ch2))));

                // If we have collected numbers, compare them numerically.
                // Otherwise, if we have strings, compare them alphabetically.
                string str1 = new string(space1);
                // new string over the whole buffer keeps the '\0' padding after the chunk, which
                // CompareNumericChunks trims off.
                string str2 = new string(space2);


                int result;

                // A chunk is numeric when it starts with a digit or with '-' and then a digit.
                // Numeric chunks of any length, such as "99999999999", are compared by value.
                if ((char.IsDigit(space1[0]) || (space1[0] == '-' && char.IsDigit(space1[1]))) && (char.IsDigit(space2[0]) || (space2[0] == '-' && char.IsDigit(space2[1]))))
                {
                    // "file9" vs "file10": the "file" chunks tie, then 9 and 10 differ in digit
                    // count, giving -1.
                    result = StringComparers.CompareNumericChunks(str1, str2);
                }
                else
                {
                    // A digit chunk paired with a letter chunk also lands here and is compared as
                    // text.
                    result = str1.CompareTo(str2);
                }

                if (result != 0)
                {
                    return result;
                }
            }
            // Reached when a text runs out with all pairs equal: "a1" vs "a1b" gives 2 - 3 = -1,
            // and "a01" vs "a1" gives 1 because the chunks match numerically while the texts
            // differ in length.
            return len1 - len2;
        }
    }

    /// <summary>
    /// Uses the same chunking and numeric ordering as AlphanumComparatorFast; only the comparison
    /// of text chunks differs.
    /// </summary>
    public class AlphanumComparatorIvariantCultureInfo<T> : IComparer<T>
    {
        public int Compare(T x, T y)
        {
            #region
            string s1 = null;
            string s2 = null;
            if (x is string)
            {
                s1 = x as string;
            }
            else if (x is TreeNode)
            {
                s1 = (x as TreeNode).Text;
            }
            if (s1 == null)
            {
                return 0;
            }
            if (y is string)
            {
                s2 = y as string;
            }
            else if (y is TreeNode)
            {
                s2 = (y as TreeNode).Text;
            }
            if (s2 == null)
            {
                return 0;
            }
            #endregion
            int len1 = s1.Length;
            int len2 = s2.Length;
            int marker1 = 0;
            int marker2 = 0;

            // Walk through two the strings with two markers.
            while (marker1 < len1 && marker2 < len2)
            {
                char ch1 = s1[marker1];
                char ch2 = s2[marker2];

                // Some buffers we can build up characters in for each chunk.
                char[] space1 = new char[len1];
                int loc1 = 0;
                char[] space2 = new char[len2];
                int loc2 = 0;

                // Walk through all following characters that are digits or
                // characters in BOTH strings starting at the appropriate marker.
                // Collect char arrays.
                do
                {
                    space1[loc1++] = ch1;
                    marker1++;

                    if (marker1 < len1)
                    {
                        ch1 = s1[marker1];
                    }
                } while (marker1 < len1 && ((char.IsDigit(ch1) == char.IsDigit(space1[0]) && space1[0] != '-' && ch1 != '-') || (space1[0] == '-' && char.IsDigit(ch1))));

                // Mirrors the first text's chunking, with '-' again always starting a chunk of its
                // own.
                do
                {
                    space2[loc2++] = ch2;
                    marker2++;

                    if (marker2 < len2)
                    {
                        ch2 = s2[marker2];
                    }
                } while (marker2 < len2 && ((char.IsDigit(ch2) == char.IsDigit(space2[0]) && space2[0] != '-' && ch2 != '-') || (space2[0] == '-' && char.IsDigit(ch2))));

                // If we have collected numbers, compare them numerically.
                // Otherwise, if we have strings, compare them alphabetically.
                string str1 = new string(space1);
                string str2 = new string(space2);

                //There is digit and negative number.
                int result;

                if ((char.IsDigit(space1[0]) || (space1[0] == '-' && char.IsDigit(space1[1]))) && (char.IsDigit(space2[0]) || (space2[0] == '-' && char.IsDigit(space2[1]))))
                {
                    // Numeric pairs are ordered exactly as in the fast comparer, so "-5" sorts
                    // before "3" and "007" equals "7".
                    result = StringComparers.CompareNumericChunks(str1, str2);
                }
                else
                {
                    //Ignore case.
                    result = string.Compare(str1, str2, true, CultureInfo.InvariantCulture);
                }

                if (result != 0)
                {
                    return result;
                }
            }
            // Chunks that were equal but had different leading zeros, or a longer tail, are
            // decided by this length difference.
            return len1 - len2;
        }
    }
    #endregion

}
