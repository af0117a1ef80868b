/*
 * Wraps a non-generic sequence or enumerator as IEnumerable<T>, casting each element to T through
 * TypedEnumerator. Both GetEnumerator paths, generic and non-generic, end in the same method.
 */
namespace FenveRex.Extentions.ElementsFilter
{
    using System.Collections;
    using System.Collections.Generic;

    public class TypedEnumerable<T> : IEnumerable<T>
    {
        #region Constructors and Destructors

        /// <summary>
        /// The source sequence is kept here. Every later GetEnumerator takes a fresh enumerator
        /// from it, so each pass starts from the beginning.
        /// </summary>
        public TypedEnumerable(IEnumerable enumerable)
        {
            this.enumerable = enumerable;
        }

        /// <summary>
        /// Every GetEnumerator call wraps this one enumerator instance, so a second pass continues
        /// where the first stopped unless it is reset.
        /// </summary>
        public TypedEnumerable(IEnumerator iterator)
        {
            this.iterator = iterator;
        }

        #endregion

        #region Fields

        private IEnumerator iterator;

        private IEnumerable enumerable;

        #endregion

        #region Current Procedures

        public IEnumerator IEnumerable_GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        #region Procedures

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.IEnumerable_GetEnumerator();
        }
        
        public IEnumerator<T> GetEnumerator()
        {
            // When an enumerable was given, it supplies a fresh enumerator; otherwise the stored
            // iterator is reused.
            return new TypedEnumerator<T>(this.enumerable != null ? this.enumerable.GetEnumerator() : this.iterator);
        }

        #endregion
    }
}
