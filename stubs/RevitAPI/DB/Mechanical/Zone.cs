// Stand-in for Autodesk.Revit.DB.Mechanical.Zone: an HVAC zone: a set of spaces. A space is in one
// zone at a time; a space taken out of a zone goes to the default zone of its level, if there is one.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Mechanical
{
    public class Zone : Element
    {
        private readonly List<ElementId> spaceIds = new List<ElementId>();

        public bool IsDefaultZone { get; set; }

        // The zone's spaces that are still in the document.
        public SpaceSet Spaces
        {
            get
            {
                var spaces = new SpaceSet();
                foreach (var id in spaceIds)
                {
                    var space = Document == null ? null : Document.GetElement(id) as Space;
                    if (space != null)
                        spaces.Insert(space);
                }
                return spaces;
            }
        }

        // Each space leaves the zone it was in.
        public bool AddSpaces(SpaceSet spaces)
        {
            Document.EnsureModifiable();
            foreach (Space space in spaces)
            {
                var current = space.Zone;
                if (current != null && current != this)
                    current.spaceIds.Remove(space.Id);
                if (!spaceIds.Contains(space.Id))
                    spaceIds.Add(space.Id);
            }
            return true;
        }

        public bool RemoveSpaces(SpaceSet spaces)
        {
            Document.EnsureModifiable();
            foreach (Space space in spaces)
            {
                if (!spaceIds.Remove(space.Id))
                    continue;
                var defaultZone = Document.Elements.OfType<Zone>().FirstOrDefault(z => z != this && z.IsDefaultZone && z.LevelId == space.LevelId);
                if (defaultZone != null)
                    defaultZone.spaceIds.Add(space.Id);
            }
            return true;
        }

        internal bool HasSpace(ElementId spaceId)
        {
            return spaceIds.Contains(spaceId);
        }
    }
}
