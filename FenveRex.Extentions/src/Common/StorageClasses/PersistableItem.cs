/*
 * Pairs a Revit element with a PersistableElement holding its identifiers. Only that snapshot is
 * exposed as a property.
 */
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.StorageClasses
{
    public class PersistableItem<T> where T : Element
    {
        private T _item;
        private PersistableElement _persitedElement;

        public PersistableElement PersitedElement { get => _persitedElement; set => _persitedElement = value; }

        public PersistableItem()
        { }

        /// <summary>
        /// A null item gives a snapshot left at its default values.
        /// </summary>
        public PersistableItem(T item)
        {
            _item = item;
            _persitedElement = new PersistableElement(_item);
        }
    }
}
