// Stand-in for Autodesk.Revit.DB.Viewport (Revit API): a view placed on a sheet.
namespace Autodesk.Revit.DB
{
    public class Viewport : Element
    {
        // Stand-in only: the viewport's box on the sheet, without its label.
        public Outline BoxOutline { get; set; }

        public Outline GetBoxOutline() => BoxOutline;
    }
}
