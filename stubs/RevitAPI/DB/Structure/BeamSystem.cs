// Stand-in for Autodesk.Revit.DB.Structure.BeamSystem: a beam system: a set of beams of one type.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Structure
{
    public class BeamSystem : Element
    {
        internal readonly List<ElementId> BeamIds = new List<ElementId>();

        public FamilySymbol BeamType { get; set; }

        public ICollection<ElementId> GetBeamIds()
        {
            return BeamIds.Where(id => Document.GetElement(id) != null).ToList();
        }
    }
}
