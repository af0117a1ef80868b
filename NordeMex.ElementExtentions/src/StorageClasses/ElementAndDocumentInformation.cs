/*
 * Pairs a Revit Element with a DocumentInfo, so code that receives an element also gets details
 * about the document it came from. ConvertToList wraps a list of elements that share one document.
 */
using System.Collections.Generic;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using NordeMex.ElementUtils.StorageClasses;
using NordeMex.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using FenveRex;
using FenveRex.UnitUtilities;
using NordeMex.Geometry;
using NordeMex.MepUtils;

namespace NordeMex.ElementExtentions.StorageClasses
{
    public class ElementAndDocumentInformation
    {
        public Element oElement { get; set; }
        public DocumentInfo DocInfo { get; set; }


        public ElementAndDocumentInformation()
        {
        }

        public ElementAndDocumentInformation(Element element)
        {
            this.oElement = element;
        }

        public ElementAndDocumentInformation(Element element, DocumentInfo docInfo)
        {
            this.oElement = element;
            DocInfo = docInfo;
        }

        /// <summary>
        /// Every wrapper gets the same docInfo instance. If any exception occurs, the wrappers
        /// built so far are returned.
        /// </summary>
        public static List<ElementAndDocumentInformation> ConvertToList(DocumentInfo docInfo, List<Element> elements)
        {
            var converting = new List<ElementAndDocumentInformation>();
            try
            {
                // A null or empty element list gives an empty list, never null.
                if (!elements.IsNullOrEmptyIList())
                {

                    foreach (var element in elements)
                    {
                        var converted = new ElementAndDocumentInformation(element);
                        converted.DocInfo = docInfo;
                        converting.Add(converted);
                    }
                }
            }
            catch
            {
            }
            return converting;
        }
    }
}
