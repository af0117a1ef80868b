using Autodesk.Revit.DB;

namespace FenveRex.Extentions.DrawDataTable
{
    /// <summary>
    /// The text note types of a drawn table: the header row, the body rows and the last (footer) row.
    /// </summary>
    public class TableTextTypes
    {
        public TextNoteType headerType;
        public TextNoteType textType;
        public TextNoteType footerType;
    }
}
