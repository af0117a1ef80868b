/*
 * Plain holder for a related element, the element inserted for it, a host element and a list of
 * connectors.
 */
using System.Collections.Generic;

namespace NordeMex.ElementExtentions.StorageClasses
{
    public class InsertedElementDataItem
    {
        public Autodesk.Revit.DB.Element RelatedElement;
        public Autodesk.Revit.DB.Element InsertedElement;

        public Autodesk.Revit.DB.Element HostElement;


        public List<Autodesk.Revit.DB.Connector> Connectors;

    }
}
