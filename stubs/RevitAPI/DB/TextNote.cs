// Stand-in for Autodesk.Revit.DB.TextNote: a text note in a view.
namespace Autodesk.Revit.DB
{
    public class TextNote : Element
    {
    }
}
