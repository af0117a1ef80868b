// Stand-in for the host's Autodesk.Revit.DB.ElementType (Revit): the base of element types (wall
// types, family symbols, ...), which WhereElementIsElementType picks out.
namespace Autodesk.Revit.DB
{
    public class ElementType : Element
    {
        public virtual string FamilyName { get; set; }
    }
}
