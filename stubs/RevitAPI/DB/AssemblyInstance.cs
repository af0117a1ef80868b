// Stand-in for Autodesk.Revit.DB.AssemblyInstance: an assembly: a named set of member elements,
// with a transform.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class AssemblyInstance : Element
    {
        private readonly List<ElementId> memberIds = new List<ElementId>();
        private Transform transform = Transform.Identity;

        public string AssemblyTypeName { get; set; }

        // The category whose name the assembly's type is named after.
        public ElementId NamingCategoryId { get; set; } = ElementId.InvalidElementId;

        public ICollection<ElementId> GetMemberIds()
        {
            return memberIds.Where(id => Document.GetElement(id) != null).ToList();
        }

        public void AddMemberIds(ICollection<ElementId> memberIds)
        {
            Document.EnsureModifiable();
            foreach (var id in memberIds)
            {
                if (this.memberIds.Contains(id))
                    continue;
                this.memberIds.Add(id);
                Document.GetElement(id).AssemblyInstanceId = Id;
            }
        }

        public void RemoveMemberIds(ICollection<ElementId> memberIds)
        {
            Document.EnsureModifiable();
            foreach (var id in memberIds)
            {
                if (this.memberIds.Remove(id) && Document.GetElement(id) != null)
                    Document.GetElement(id).AssemblyInstanceId = ElementId.InvalidElementId;
            }
        }

        public bool AllowsAssemblyViewCreation()
        {
            return memberIds.Any(id => Document.GetElement(id) != null);
        }

        public Transform GetTransform()
        {
            return transform;
        }

        public void SetTransform(Transform transform)
        {
            Document.EnsureModifiable();
            this.transform = transform;
        }
    }
}
