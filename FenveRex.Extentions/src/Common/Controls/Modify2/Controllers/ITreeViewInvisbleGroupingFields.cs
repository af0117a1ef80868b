/*
 * An internal interface, since it has no access modifier, that exposes a settable list of grouping
 * field names kept out of view.
 */
using System.Collections.Generic;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// For SortFilterController controller
    /// </summary>
    interface ITreeViewInvisbleGroupingFields
    {
        List<string> InvisibleGroupingFields { get; set; }
    }
}
