using System.Collections.Generic;

namespace FenveRex.Extentions.Common.Controls.SortMark.Config
{
    /// <summary>
    /// The marks of an integer parameter whose value is an index: value i sorts as Marks[i].
    /// </summary>
    public class SMEnum
    {
        public List<string> Marks { get; set; }

        public SMEnum()
        {
            Marks = new List<string>();
        }
    }
}
