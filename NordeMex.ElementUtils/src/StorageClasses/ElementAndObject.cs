/*
 * Holds an element together with one untyped value so the two travel as a single item; the
 * constructor only stores the two references and checks neither.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;

using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using NordeMex.Global;
using System.Windows.Forms;

namespace NordeMex.ElementUtils.StorageClasses
{
    public class ElementAndObject
    {
        public Element Element;
        public object Value;

        /// <summary>
        /// Leaves both fields null for callers that fill them afterwards.
        /// </summary>
        public ElementAndObject()
        {
        }

        public ElementAndObject(Element element, object value)
        {
            Element = element;
            Value = value;
        }
    }
}
