namespace FenveRex.Extentions.ElementsFilter
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Wraps a non-generic sequence so it can be used as IEnumerable&lt;T&gt;; each item is cast to
    /// T only when it is read.
    /// </summary>
    public class TypedEnumerable<T> : IEnumerable<T>
    {
        #region Constructors and Destructors

        /// <summary>
        /// The source enumerator is taken once, here. Every later GetEnumerator wraps that same
        /// enumerator, so a second pass resumes where the first one stopped.
        /// </summary>
        public TypedEnumerable(IEnumerable enumerable)
        {
            this.iterator = enumerable.GetEnumerator();
        }

        public TypedEnumerable(IEnumerator iterator)
        {
            this.iterator = iterator;
        }

        #endregion

        #region Fields

        private IEnumerator iterator;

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
            return new TypedEnumerator<T>(this.iterator);
        }

        #endregion
    }
}
