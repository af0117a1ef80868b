/*
 * Keeps a list of pairs linking an element to one inserted for it; the list is created on the
 * first add and pruned by the inserted element's UniqueId.
 */
using System.Collections.Generic;

namespace NordeMex.ElementExtentions.StorageClasses
{
    public class InsertedElementData
    {
        public List<InsertedElementDataItem> Items;

        /// <summary>
        /// HostElement and Connectors stay null on items made here.
        /// </summary>
        public InsertedElementDataItem AddItem(Autodesk.Revit.DB.Element RelatedElement, Autodesk.Revit.DB.Element InsertedElement)
        {
            InsertedElementDataItem item = new InsertedElementDataItem();

            item.RelatedElement = RelatedElement;
            item.InsertedElement = InsertedElement;

            AddItem(item);

            return item;
        }

        public void AddItem(InsertedElementDataItem item)
        {
            if (Items == null)
            { Items = new List<InsertedElementDataItem>(); }


            Items.Add(item);
        }


        public void Delete(Autodesk.Revit.DB.Element Inserted)
        {
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    if (item.InsertedElement.UniqueId == Inserted.UniqueId)
                    {
                        // The break right after Remove is required, since continuing the foreach
                        // over the changed list would throw; it also means only the first match is
                        // removed.
                        Items.Remove(item);
                        break;
                    }

                }


            }


        }
    }
}
