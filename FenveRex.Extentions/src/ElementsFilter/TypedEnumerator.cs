/*
 * Adapts a non-generic IEnumerator to IEnumerator<T>: MoveNext, Reset and Current pass straight to
 * the wrapped enumerator, and the typed Current casts to T.
 */
namespace FenveRex.Extentions.ElementsFilter
{
    using System.Collections;
    using System.Collections.Generic;

    public class TypedEnumerator<T> : IEnumerator<T>
    {
        #region Constructors and Destructors

        public TypedEnumerator(IEnumerator iterator)
        {
            this._iterator = iterator;
        }

        #endregion

        #region Fields

        private IEnumerator _iterator;

        #endregion

        #region Current Properties

        public object IEnumerator_Current
        {
            get
            {
                return this._iterator.Current;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return this.IEnumerator_Current;
            }
        }

        public T Current
        {
            get
            {
                // The cast throws InvalidCastException when an element is not a T; for a value
                // type T, a null element throws NullReferenceException.
                return (T)this._iterator.Current;
            }
        }

        #endregion

        #region Procedures

        public void Reset()
        {
            this._iterator.Reset();
        }

        public bool MoveNext()
        {
            return this._iterator.MoveNext();
        }

        /// <summary>
        /// Leaves the wrapped enumerator untouched, so it stays usable when TypedEnumerable wraps
        /// the same shared enumerator again.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
