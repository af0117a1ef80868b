// Stand-in for FenveRex.ExcelReader.EReaderWsheet (maker's library, not shipped): one worksheet, over EPPlus's.
using OfficeOpenXml;

namespace FenveRex.ExcelReader
{
    public class EReaderWsheet
    {
        private readonly ExcelWorksheet worksheet;

        internal EReaderWsheet(ExcelWorksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        /// <summary>The used cells, from the first to the last used row and column (null for an empty sheet).</summary>
        public ExcelAddressBase Dimension
        {
            get { return worksheet.Dimension; }
        }

        /// <summary>The sheet's cells; Cells[row, column] is one cell, both counted from 1.</summary>
        public EReaderRange Cells
        {
            get { return new EReaderRange(worksheet.Cells); }
        }
    }
}
