using System;
using System.IO;
using Autodesk.Revit.DB;

namespace Tests.Part008
{
    /// <summary>The stand-in model of tests/data/extentions.xml: a level, a family type and two instances of it.</summary>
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

        internal static Element Get(this Document doc, int id) => doc.GetElement(new ElementId(id));

        internal static void Change(this Document doc, Action change)
        {
            using (var transaction = new Transaction(doc, "test"))
            {
                transaction.Start();
                change();
                transaction.Commit();
            }
        }
    }
}
