/*
 * Bundles an element, one of its parameters and an untyped value into a single item; the
 * constructor only stores the three references and checks nothing.
 */
using System;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using NordeMex.Global;

namespace NordeMex.ElementUtils.StorageClasses
{
    public class ElementParameterAndObject
    {
        public Element Element;
        public Parameter Param;
        public Object Value;

        /// <summary>
        /// Leaves all three fields null.
        /// </summary>
        public ElementParameterAndObject()
        {
        }

        public ElementParameterAndObject(Element element, Parameter param, Object value)
        {
            Element = element;
            Param = param;
            Value = value;
        }
    }
}
