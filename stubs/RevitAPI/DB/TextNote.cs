// Stand-in for Autodesk.Revit.DB.TextNote: a text note in a view.
namespace Autodesk.Revit.DB
{
    public class TextNote : Element
    {
        public double Width { get; set; }

        public double Height { get; set; }

        public string Text { get; set; }

        // The note's point is its location's point: moving the note moves it.
        public XYZ Coord
        {
            get { return (Location as LocationPoint)?.Point; }
            set { Location = new LocationPoint(value); }
        }

        public TextNoteType TextNoteType
        {
            get { return Document == null ? null : Document.GetElement(GetTypeId()) as TextNoteType; }
            set { SetTypeId(value == null ? null : value.Id); }
        }
    }
}
