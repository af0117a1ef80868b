using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.StorageClasses
{
    /// <summary>
    /// An element (MainElement, e.g. a room) with the elements found for it (RelatedElements, e.g. its doors);
    /// AdditionalObject tells what the list holds (the areas calculator: the BuiltInCategory of the list).
    /// </summary>
    public class RelatedElementsList
    {
        public Element MainElement;
        public List<Element> RelatedElements = new List<Element>();
        public object AdditionalObject;

        public RelatedElementsList(Element mainElement)
        {
            MainElement = mainElement;
        }

        public void AddRelatedElement(Element element)
        {
            RelatedElements.Add(element);
        }
    }
}
