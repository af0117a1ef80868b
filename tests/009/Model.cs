using System;
using System.IO;
using Autodesk.Revit.DB;

namespace Tests.Part009
{
    /// <summary>The stand-in model of tests/data/geometry.xml: a box, a placed block, two beams, a turned column.</summary>
    internal static class Model
    {
        internal static Document Open() =>
            new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "geometry.xml"));

        internal static Element Get(this Document doc, int id) => doc.GetElement(new ElementId(id));
    }
}
