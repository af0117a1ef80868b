using Autodesk.Revit.DB;

namespace FenveRex.Extentions.IFC
{
    /// <summary>
    /// Lets only imported elements of the given categories be picked: an element of the category
    /// that is not already a native MEP curve (pipe or duct).
    /// </summary>
    public class IfcFilter : NordeMex.ElementUtils.SelectionFilter.ElementCategoryFilter
    {
        public IfcFilter(BuiltInCategory[] allowedCategories, bool chekForInstance = false)
            : base(allowedCategories, chekForInstance)
        {
        }

        public override bool AllowElement(Element element)
        {
            return base.AllowElement(element) && !(element is MEPCurve);
        }
    }
}
