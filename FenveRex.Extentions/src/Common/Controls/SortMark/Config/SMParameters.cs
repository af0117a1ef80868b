using System.Collections.Generic;

namespace FenveRex.Extentions.Common.Controls.SortMark.Config
{
    /// <summary>
    /// A list of sort parameters in which each parameter (by its ID) appears once.
    /// </summary>
    public class SMParameters : List<SMParameter>
    {
        public void AddIfNotContains(SMParameter parameter)
        {
            if (!Contains(parameter))
            {
                Add(parameter);
            }
        }

        public void AddRangeIfNotContains(IEnumerable<SMParameter> parameters)
        {
            foreach (SMParameter parameter in parameters)
            {
                AddIfNotContains(parameter);
            }
        }

        /// <summary>
        /// Drops the parameters that were not found on the elements.
        /// </summary>
        public void RemoveNotExisting()
        {
            RemoveAll(p => !p.Exists);
        }
    }
}
