/*
 * Represents one truss member as a CNCElement whose parent is a Revit Truss. It can be built
 * empty, from explicit parts, or as a field-by-field copy of another CNCElement, and
 * TrussMembers.AddCalculatedMember uses that copy form to store calculated members.
 */
namespace NordeMex.ElementExtentions.StorageClasses.CNC
{
    using NordeMex.DebugUtilities;
    using NordeMex.ElementUtils;
    using NordeMex.ElementUtils.StorageClasses;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.DB.Structure;
    
    using NordeMex.ElementExtentions.StorageClasses.CNC.DataClasses;

    public class TrussMember : CNCElement
    {
        public Truss parent;

        /// <summary>
        /// A read falls back to casting ParentElement to Truss while the field is null, giving null
        /// when ParentElement is not a Truss. The setter writes both, so they stay in step.
        /// </summary>
        public Truss Parent
        {
            get
            {
                if (parent == null)
                {
                    parent = ParentElement as Truss;
                }
                return parent;
            }
            set
            {
                parent = value;
                ParentElement = value;
            }
        }

        public TrussMember()
        {

        }

        public TrussMember(Truss parent, FamilyInstance instance,
            CNCElementType memberType, Curve curve, XYZ point, CncCommand cncCommand) : this()
        {
            ParentElement = parent;
            InstanceElement = instance;
            MemberType = memberType;
            CurveOfInstance = curve;
            PointOfInstance = point;
            CncCommandForCode = cncCommand;
        }

        /// <summary>
        /// Makes a shallow copy: reference fields are shared with member. Fields come from member's
        /// runtime type and exclude private fields of its base classes, and member must be of a
        /// type whose fields this object also has.
        /// </summary>
        public TrussMember(CNCElement member)
        {
            var fields = member.GetType().GetFields(System.Reflection.BindingFlags.Public |
                                   System.Reflection.BindingFlags.NonPublic |
                                   System.Reflection.BindingFlags.Instance);
            foreach (var field in fields)
            {
                field.SetValue(this, field.GetValue(member));
            }
        }

    }
}
