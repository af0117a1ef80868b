using System.Collections.Generic;

namespace FenveRex.Extentions.DrawDataTable
{
    /// <summary>
    /// Sizes of a drawn table on paper, in feet; InitializeTable multiplies them by the view scale.
    /// cellsWidthArray: one width per column; tableHeightArray: one height per row (index 0 the
    /// header, the last the footer); dimensionsWidthArray: the width of the text notes per column.
    /// </summary>
    public class TableDimensions
    {
        public List<double> cellsWidthArray = new List<double>();
        public List<double> tableHeightArray = new List<double>();
        public List<double> dimensionsWidthArray = new List<double>();
        public TableFontParameters fontParameters = new TableFontParameters();
    }

    /// <summary>
    /// Text heights of the header, body and footer rows and the space kept around them, on paper in feet.
    /// </summary>
    public class TableFontParameters
    {
        public double headerSize;
        public double headerPadding;
        public double textSize;
        public double textBorderHeight;
        public double textPadding;
        public double footerSize;
        public double footerBorderHeight;
        public double footerPadding;
    }
}
