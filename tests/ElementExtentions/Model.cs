using System;
using System.IO;
using Autodesk.Revit.DB;
using Tests.ElementUtils;

namespace Tests.ElementExtentions
{
    /// <summary>The stand-in model of tests/data/extentions.xml: a level, a family type and two instances of it (Get, Change: part 002's Model).</summary>
    internal static class Model
    {
        internal static Document Open(Autodesk.Revit.ApplicationServices.Application app = null, string file = "extentions.xml")
        {
            Document doc = (app ?? new Autodesk.Revit.ApplicationServices.Application()).OpenDocumentFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", file));
            // The model file does not say which family a type belongs to.
            if (doc.Get(20) is FamilySymbol symbol)
                symbol.Family = (Family)doc.Get(21);
            return doc;
        }
    }
}
