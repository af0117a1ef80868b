using System;
using System.IO;
using Autodesk.Revit.DB;

namespace Tests.Part002
{
    /// <summary>The stand-in model of tests/data/elements.xml: a 3D view and its type, a level, a wall type, two boxes.</summary>
    internal static class Model
    {
        internal static Document Open() =>
            new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "elements.xml"));

        internal static Element Get(this Document doc, int id) => doc.GetElement(new ElementId(id));

        /// <summary>Runs the change in a transaction that is committed.</summary>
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
