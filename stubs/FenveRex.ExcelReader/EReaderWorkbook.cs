// Stand-in for the workbook of FenveRex.ExcelReader (maker's library, not shipped), over an EPPlus workbook.
using OfficeOpenXml;

namespace FenveRex.ExcelReader
{
    public class EReaderWorkbook
    {
        internal EReaderWorkbook(ExcelWorkbook workbook)
        {
            Worksheets = new EReaderWorksheets(workbook.Worksheets);
        }

        public EReaderWorksheets Worksheets { get; private set; }
    }
}
