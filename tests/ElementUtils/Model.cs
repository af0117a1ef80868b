using System;
using System.IO;
using Autodesk.Revit.DB;

namespace Tests.ElementUtils
{
    /// <summary>
    /// A stand-in model of tests/data: by default elements.xml (a 3D view and its type, a level, a wall type, two boxes);
    /// geometry.xml (part 009) has a box, a placed block, two beams, a turned column.
    /// </summary>
    internal static class Model
    {
        internal static Document Open(string file = "elements.xml") =>
            new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", file));

        internal static Element Get(this Document doc, int id) => doc.GetElement(new ElementId(id));

        /// <summary>A line in the plane z = 0.</summary>
        internal static Line L(double x0, double y0, double x1, double y1) => Line.CreateBound(new XYZ(x0, y0, 0), new XYZ(x1, y1, 0));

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
