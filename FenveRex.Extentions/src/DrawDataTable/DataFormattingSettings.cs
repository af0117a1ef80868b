namespace FenveRex.Extentions.DrawDataTable
{
    /// <summary>
    /// How one column of the grid is drawn in the table: its header, its width on paper (feet) and
    /// the horizontal alignment of its texts (TextAlignFlags value).
    /// </summary>
    public class DataFormattingSettings
    {
        public string ColumnName;
        public string HeaderText;
        public double Width;
        public int Alignment;
    }
}
