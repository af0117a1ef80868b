// Stand-in for the worksheet list of FenveRex.ExcelReader (maker's library, not shipped), over EPPlus's list.
using OfficeOpenXml;

namespace FenveRex.ExcelReader
{
    public class EReaderWorksheets
    {
        private readonly ExcelWorksheets worksheets;

        internal EReaderWorksheets(ExcelWorksheets worksheets)
        {
            this.worksheets = worksheets;
        }

        /// <summary>The sheet at the given position, counted from 1 as in Excel.</summary>
        public EReaderWsheet this[int position]
        {
            get { return new EReaderWsheet(worksheets[position]); }
        }
    }
}
