// Stand-in for Autodesk.Revit.DB.TextNoteTypeSet: a set of text note types.
namespace Autodesk.Revit.DB
{
    public class TextNoteTypeSet
    {
    }
}
