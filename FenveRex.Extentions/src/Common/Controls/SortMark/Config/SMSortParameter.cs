namespace FenveRex.Extentions.Common.Controls.SortMark.Config
{
    /// <summary>
    /// One sort level of a configuration: the parameter and its direction.
    /// </summary>
    public class SMSortParameter
    {
        public SMParameter Parameter { get; set; }
        public bool Descending { get; set; }

        public override string ToString()
        {
            return (Descending ? "\u2193 " : "\u2191 ") + Parameter;
        }
    }
}
