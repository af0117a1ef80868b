// Stand-in for Autodesk.Revit.UI.Selection.SelElementSet: the set of selected elements (the older
// Selection.Elements).
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public class SelElementSet : ElementSet
    {
        public static SelElementSet Create()
        {
            return new SelElementSet();
        }

        public void Add(Element element)
        {
            Insert(element);
        }

        public void Remove(Element element)
        {
            Erase(element);
        }
    }
}
