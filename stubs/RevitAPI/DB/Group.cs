// Stand-in for Autodesk.Revit.DB.Group: a group of elements.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Group : Element
    {
        internal readonly List<ElementId> MemberIds = new List<ElementId>();

        public GroupType GroupType
        {
            get { return Document == null ? null : Document.GetElement(GetTypeId()) as GroupType; }
        }

        // A group is named after its type, once it has one.
        public override string Name
        {
            get { return GroupType != null ? GroupType.Name : base.Name; }
            set { if (GroupType != null) GroupType.Name = value; else base.Name = value; }
        }

        public IList<ElementId> GetMemberIds()
        {
            return MemberIds.Where(id => Document.GetElement(id) != null).ToList();
        }
    }
}
