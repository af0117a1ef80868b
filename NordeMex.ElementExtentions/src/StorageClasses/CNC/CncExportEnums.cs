/*
 * None shares Default's value and ExportFileClasic shares File's, so each pair compares equal.
 */
namespace NordeMex.ElementExtentions.StorageClasses.CNC
{
    public enum CncExportFileFormat
    {
        Default,

        TwoTxtFiles,

        TwoCSVFiles,

        OneCSVFile,

        None = Default
    }

    public enum TypeOfCncExport
    {
        File,

        CommentsParameter,

        CalculateScrews,

        ExportFileClasic = File
    }
}
