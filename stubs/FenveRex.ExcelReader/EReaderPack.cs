// Stand-in for FenveRex.ExcelReader.EReaderPack (maker's library, not shipped): an opened workbook file,
// over an EPPlus package.
using OfficeOpenXml;

namespace FenveRex.ExcelReader
{
    public class EReaderPack
    {
        internal EReaderPack(ExcelPackage package)
        {
            Workbook = new EReaderWorkbook(package.Workbook);
        }

        public EReaderWorkbook Workbook { get; private set; }
    }
}
