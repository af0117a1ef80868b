/*
 * Null-or-empty tests for non-generic collections, lists, generic collections and dictionaries;
 * each returns true when the argument is null or its Count is zero, so callers need no separate
 * null check.
 */
using System.Collections;
using System.Collections.Generic;

namespace NordeMex.Utilities
{
    public static class CollectionUtils
    {
        public static bool IsNullOrEmpty(this ICollection collection)
        {
            if ((collection == null) || (collection.Count == 0))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// IList extends ICollection, so the first extension also accepts lists; this one applies
        /// the same test under its own name.
        /// </summary>
        public static bool IsNullOrEmptyIList(this IList collection)
        {
            if ((collection == null) || (collection.Count == 0))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Not an extension method: call it as CollectionUtils.IsNullOrEmpty(items).
        /// </summary>
        public static bool IsNullOrEmpty<T>(ICollection<T> collection)
        {
            if ((collection == null) || (collection.Count == 0))
            {
                return true;
            }
            return false;
        }
        // A list is both an ICollection and an ICollection<T>: this form takes it, for which the two above are ambiguous.
        public static bool IsNullOrEmpty<T>(List<T> collection)
        {
            return IsNullOrEmpty((ICollection<T>)collection);
        }
        public static bool IsEmpty(IDictionary dictionary)
        {
            if ((dictionary == null) || (dictionary.Count == 0))
            {
                return true;
            }
            return false;
        }
    }
}
