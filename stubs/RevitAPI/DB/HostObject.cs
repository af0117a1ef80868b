// Stand-in for Autodesk.Revit.DB.HostObject: an element that hosts others (walls, floors, roofs,
// ceilings): its inserts are the family instances and openings that name it as their host.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class HostObject : Element
    {
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts)
        {
            var inserts = Document.Elements.OfType<FamilyInstance>().Where(f => f.Host != null && f.Host.Id == Id).Select(f => f.Id).ToList();
            if (addRectOpenings)
                inserts.AddRange(Document.Elements.OfType<Opening>().Where(o => o.Host != null && o.Host.Id == Id).Select(o => o.Id));
            return inserts;
        }
    }
}
