using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.Geometry;

namespace NordeMex.ElementUtils.StorageClasses
{
    /// <summary>
    /// Layout data for one text note: its text, widths, anchor points, alignment, indent, line
    /// count and whether the text was rewrapped.
    /// </summary>
    public class TextNoteData
    {
        #region **********PROPERTIES********************
        /// <summary>
        /// Revit TextNote element
        /// </summary>
        public Autodesk.Revit.DB.TextNote TextNoteElement;
        /// <summary>
        /// Sadrzaj text notea
        /// </summary>
        public string Text = string.Empty;
        /// <summary>
        /// Width
        /// </summary>
        public double Width;
        /// <summary>
        /// A second width value held next to Width and filled separately through the constructor.
        /// </summary>
        public double WidthFor2015;
        /// <summary>
        /// Startna tacka od koje je kreiran element
        /// </summary>
        public XYZ Origin;
        /// <summary>
        /// Tacka markera text notea.
        /// </summary>
        public XYZ CenterOrigin;
        /// <summary>
        /// allignment
        /// </summary>
        public TextAlignFlags AlignFlag = TextAlignFlags.TEF_ALIGN_RIGHT;
        /// <summary>
        /// Distanca od border text notea prilikom alokacije teksta u odnosu na Align flag
        /// </summary>
        public double IntendDistance = 0;
        /// <summary>
        /// Broj linija
        /// </summary>
        public int LinesCount = 1;
        /// <summary>
        /// Da li je naknadno rewrapovan text
        /// </summary>
        public bool Rewraped = true;
        #endregion
        /// <summary>
        /// LinesCount is not set here and keeps its default of 1.
        /// </summary>
        public TextNoteData(TextNote textNote, string text,double width, double widthFor2015, XYZ origin,XYZ centerOrigin, TextAlignFlags alignFlag, double intendDistance, bool rewraped)
        {
            TextNoteElement = textNote;
            Text = text;
            Width = width;
            WidthFor2015 = widthFor2015;
            Origin = origin;
            CenterOrigin = centerOrigin;
            AlignFlag = alignFlag;
            IntendDistance = intendDistance;
            Rewraped = rewraped;
        }

    }
}
