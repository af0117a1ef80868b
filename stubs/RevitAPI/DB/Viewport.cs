// Stand-in for Autodesk.Revit.DB.Viewport (Revit API): a view placed on a sheet.
namespace Autodesk.Revit.DB
{
    public class Viewport : Element
    {
        // Stand-in only: the viewport's box on the sheet, without its label.
        public Outline BoxOutline { get; set; }

        public Outline GetBoxOutline() => BoxOutline;

        public ElementId SheetId { get; private set; } = ElementId.InvalidElementId;

        public ElementId ViewId { get; private set; } = ElementId.InvalidElementId;

        // Stand-in only: where the viewport's centre lies on the sheet.
        public XYZ BoxCenter { get; private set; }

        // A view goes on one sheet only; a sheet or a template never does.
        public static bool CanAddViewToSheet(Document document, ElementId viewSheetId, ElementId viewId)
        {
            var view = document.GetElement(viewId) as View;
            return document.GetElement(viewSheetId) is ViewSheet && view != null && !(view is ViewSheet) && !view.IsTemplate
                && !System.Linq.Enumerable.Any(System.Linq.Enumerable.OfType<Viewport>(document.Elements), v => v.ViewId == viewId);
        }

        public static Viewport Create(Document document, ElementId viewSheetId, ElementId viewId, XYZ point)
        {
            document.EnsureModifiable();
            if (!CanAddViewToSheet(document, viewSheetId, viewId))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The view cannot be added to the sheet.");
            return document.AddElement(new Viewport { SheetId = viewSheetId, ViewId = viewId, OwnerViewId = viewSheetId, BoxCenter = point });
        }
    }
}
