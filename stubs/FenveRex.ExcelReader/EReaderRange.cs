// Stand-in for FenveRex.ExcelReader.EReaderRange (maker's library, not shipped): a range of cells, over EPPlus's.
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace FenveRex.ExcelReader
{
    public class EReaderRange
    {
        private readonly ExcelRange range;

        internal EReaderRange(ExcelRange range)
        {
            this.range = range;
        }

        /// <summary>One cell of the sheet, row and column counted from 1.</summary>
        public EReaderRange this[int row, int column]
        {
            get { return new EReaderRange(range[row, column]); }
        }

        /// <summary>The value as Excel shows it, with its number format applied.</summary>
        public string Text
        {
            get { return range.Text; }
        }

        /// <summary>The range's style; Style.Numberformat.Format is its number format code.</summary>
        public ExcelStyle Style
        {
            get { return range.Style; }
        }
    }
}
