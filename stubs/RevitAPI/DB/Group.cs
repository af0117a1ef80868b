// Stand-in for Autodesk.Revit.DB.Group: a group of elements.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Group : Element
    {
        internal readonly List<ElementId> MemberIds = new List<ElementId>();

        public IList<ElementId> GetMemberIds()
        {
            return MemberIds.Where(id => Document.GetElement(id) != null).ToList();
        }
    }
}
