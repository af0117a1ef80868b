// Stand-in for Autodesk.Revit.DB.TextNote: a text note in a view.
namespace Autodesk.Revit.DB
{
    public class TextNote : Element
    {
        public double Width { get; set; }

        public double Height { get; set; }
    }
}
