// Stand-in only (no such type in the host, Revit): the cuts between elements that the host keeps
// per document, for SolidSolidCutUtils and InstanceVoidCutUtils. A cut whose elements have been
// deleted is dropped.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit.DB
{
    internal static class CutRelations
    {
        internal class Relation
        {
            public int Cut;
            public int Cutting;
            public bool Void;
        }

        private static readonly ConditionalWeakTable<Document, List<Relation>> _cuts = new ConditionalWeakTable<Document, List<Relation>>();

        internal static void Add(Document document, Element cut, Element cutting, bool isVoid)
        {
            var cuts = _cuts.GetOrCreateValue(document);
            if (!cuts.Any(c => c.Cut == cut.Id.IntegerValue && c.Cutting == cutting.Id.IntegerValue && c.Void == isVoid))
                cuts.Add(new Relation { Cut = cut.Id.IntegerValue, Cutting = cutting.Id.IntegerValue, Void = isVoid });
        }

        internal static IEnumerable<Relation> Of(Element element, bool isVoid)
        {
            List<Relation> cuts;
            if (element.Document == null || !_cuts.TryGetValue(element.Document, out cuts))
                return Enumerable.Empty<Relation>();
            return cuts.Where(c => c.Void == isVoid
                && element.Document.GetElement(new ElementId(c.Cut)) != null
                && element.Document.GetElement(new ElementId(c.Cutting)) != null).ToList();
        }
    }
}
