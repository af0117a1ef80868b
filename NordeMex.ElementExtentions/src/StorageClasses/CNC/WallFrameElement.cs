/*
 * Represents one wall framing member as a CNCElement whose parent is a Revit Wall. It can be built
 * empty or as a shallow field-by-field copy of another CNCElement.
 */
namespace NordeMex.ElementExtentions.StorageClasses.CNC
{
    using NordeMex.DebugUtilities;
    using NordeMex.ElementUtils;
    using NordeMex.ElementUtils.StorageClasses;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;
    using NordeMex.ElementExtentions.StorageClasses.CNC.DataClasses;

    public class WallFrameElement : CNCElement
    {
        public Wall parent;

        public Wall Parent
        {
            get
            {
                // Unlike TrussMember.Parent, this getter never falls back to ParentElement, so it
                // stays null until the setter runs.
                return this.parent;
            }
            set
            {
                this.parent = value;

                ParentElement = value;
            }
        }



        public WallFrameElement()
        {
        }
        
        /// <summary>
        /// Copies the fields of member's runtime type by reflection, so reference fields are shared
        /// rather than copied.
        /// </summary>
        public WallFrameElement(CNCElement member)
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
