// Stand-in for Autodesk.Revit.DB.ElementBinding: a binding of a parameter to the elements of a set
// of categories.
namespace Autodesk.Revit.DB
{
    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categorySet)
        {
            Categories = categorySet ?? new CategorySet();
        }

        public CategorySet Categories { get; set; }
    }
}
