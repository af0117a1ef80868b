/*
 * Builds a System.Drawing Font that mirrors a Revit text note type's font name, size and bold,
 * italic and underline parameters. That font can then be passed to GetTextWidth, which measures
 * text through WinForms TextRenderer. GetFont returns null if any parameter read or the Font
 * constructor throws.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace NordeMex.ElementUtils
{
    public static class TextNoteUtils
    {
        public static Font GetFont(Element textNoteType)
        {
            Font font = null;
            try
            {
                string fontName = ParameterUtils.GetParameterValueString(textNoteType, BuiltInParameter.TEXT_FONT);
                double fontSize = ParameterUtils.GetParameterValueAsDoubleNotNullable(textNoteType, BuiltInParameter.TEXT_SIZE);
                // TEXT_SIZE is in Revit's internal feet, so multiplying by 12 gives inches to
                // match GraphicsUnit.Inch. For example, 0.0078125 ft becomes 0.09375 in.
                double fontSizeInches = fontSize * 12.0; //REVIT TEXT FONT TO REAL FONT SIZE

                // A blank name or the name "Revittext" falls back to Arial, so the Font
                // constructor receives a family name.
                if (string.IsNullOrWhiteSpace(fontName) || fontName == "Revittext")
                    fontName = "Arial";

                FontStyle fs = FontStyle.Regular;
                Boolean bold = ParameterUtils.GetParameterValueAsBooleanNotNullable(textNoteType, BuiltInParameter.TEXT_STYLE_BOLD);
                Boolean italic = ParameterUtils.GetParameterValueAsBooleanNotNullable(textNoteType, BuiltInParameter.TEXT_STYLE_ITALIC);
                Boolean underline = ParameterUtils.GetParameterValueAsBooleanNotNullable(textNoteType, BuiltInParameter.TEXT_STYLE_UNDERLINE);
                // Each true flag is ORed into the style, so any mix of bold, italic and underline
                // is kept.
                if (bold) fs = fs | FontStyle.Bold;
                if (italic) fs = fs | FontStyle.Italic;
                if (underline) fs = fs | FontStyle.Underline;


                font = new Font(fontName, Convert.ToSingle(fontSizeInches), fs,
                        GraphicsUnit.Inch);
            }
            catch
            {
            }
            return font;
        }

        /// <summary>
        /// MeasureText returns an integer Size in pixels, widened here to SizeF. Both width and
        /// height are returned, not only the width.
        /// </summary>
        public static SizeF GetTextWidth(Font font, string text)
        {
            return TextRenderer.MeasureText(text, font);
        }
    }
}
